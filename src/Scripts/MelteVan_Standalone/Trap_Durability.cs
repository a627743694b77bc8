/*
 * Tracks how much damage a breakable trap can take and shows its wear. On each enable, durability
 * is recomputed from the serialized value, scaled up by the trap's X position, and the loose child
 * bodies and terrain materials are restored to the state captured in Awake. Each reduce-durability
 * event from Trap_Master shakes the child bodies that are still attached, may tear some of them
 * off as falling dynamic bodies, and switches the Ferr2D terrains to increasingly broken
 * materials. At zero or below, shatter particles play and the terrains are hidden.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace MelteVan
{

	public class Trap_Durability : MonoBehaviour
	{
		/// <summary>
		/// The inspector value is copied to originDurability in Awake. After that, this field holds
		/// the current durability and is recomputed on each enable.
		/// </summary>
		public int durability;
		public Ferr2DT_Material[] brokenMaterials;
		public GameObject movableSpritesParent;

		private Trap_Master trapMaster;

		private Ferr2DT_PathTerrain[] ferrTerrains;
		private int originDurability;
		/// <summary>
		/// The scaled starting durability, used as the denominator when working out how much
		/// durability has been lost.
		/// </summary>
		private int maxDurability;
		private ParticleSystem[] shatters;

		private Rigidbody2D[] rigidBodies;
		/// <summary>
		/// Each torn-off leaf gets a random gravity scale in this range, so the leaves fall at
		/// different speeds.
		/// </summary>
		const float minGravityScale = 0.1f;
		const float maxGravityScale = 0.9f;

		private LevelElementsRefs levelElementsRefs;

		private List<Ferr2DT_Material> originMaterials;
		private List<Vector3> childOriginPositions;
		/// <summary>
		/// Index-aligned with childOriginPositions, so ResetTrap can put each body back where it
		/// started.
		/// </summary>
		private Rigidbody2D[] childRigidbodys;

		#region Unity methods

		private void Awake()
		{
			SetInitialReferences();
		}

		private void OnEnable()
		{
			CalculateDurability();
			ResetTrap();
			trapMaster.EventReduceDurability += ReduceDurability;
		}

		private void OnDisable()
		{
			trapMaster.EventReduceDurability -= ReduceDurability;
		}

		#endregion

		#region Custom methods

		private void SetInitialReferences()
		{
			trapMaster = GetComponent<Trap_Master>();
			rigidBodies = movableSpritesParent.GetComponentsInChildren<Rigidbody2D>();
			ferrTerrains = GetComponentsInChildren<Ferr2DT_PathTerrain>();
			shatters = GetComponentsInChildren<ParticleSystem>();
			originDurability = durability;
			levelElementsRefs = SceneReferences.GetReference<LevelElementsRefs>();
			FillChilds();
		}

		/// <summary>
		/// Reduces the durability by value.
		/// </summary>
		/// <param name="value">Value.</param>
		private void ReduceDurability(int value)
		{
			durability -= value;
			// Wear is applied before the zero check. On the final hit TearOffLeaves therefore
			// releases every remaining attached body immediately.
			TakeDamage();
			if (durability <= 0)
			{
				DestroyTrap();
			}
		}

		private void DestroyTrap()
		{
			foreach (ParticleSystem shatter in shatters)
			{
				shatter.Play();
			}

			foreach (Ferr2DT_PathTerrain ferrTerrain in ferrTerrains)
			{
				ferrTerrain.gameObject.SetActive(false);
			}
		}

		private void TakeDamage()
		{
			foreach (Rigidbody2D rigidBody in rigidBodies)
			{
				if (rigidBody == null)
				{
					continue;
				}

				// ResetTrap freezes attached bodies and TearOffLeaf clears their constraints, so a
				// body with no constraints has already been torn off and is skipped.
				if (rigidBody.constraints != RigidbodyConstraints2D.None)
				{
					TearOffLeaves(rigidBody);
					rigidBody.transform.gameObject.transform.DOShakeRotation(0.5f, UnityEngine.Random.Range(5f, 10f), 10, 90, true);
				}
			}

			foreach (Ferr2DT_PathTerrain terrain in ferrTerrains)
			{
				ReplaceBrokenParts(terrain);
			}
		}

		private void ReplaceBrokenParts(Ferr2DT_PathTerrain terrain)
		{
			// The fraction of durability lost, from 0 when intact to 1 at zero.
			float healthPercentage = (1 - ((float)durability / maxDurability));
			float part = 1f / (brokenMaterials.Length + 1);
			// The lost fraction is split into brokenMaterials.Length + 1 equal bands, and the
			// first band keeps the current material. With 2 materials, each band is 1/3. A loss of
			// 0.2 gives index -1, so nothing changes. A loss of 0.5 gives floor(1.5) - 1 = 0, and
			// a loss of 0.7 gives floor(2.1) - 1 = 1.
			int index = Mathf.FloorToInt(healthPercentage / part) - 1;
			if (index >= 0)
			{
				if (brokenMaterials.Length > index)
				{
					if (terrain.TerrainMaterial != brokenMaterials[index])
					{
						terrain.TerrainMaterial = brokenMaterials[index];
					}
				}
			}
		}

		private void TearOffLeaves(Rigidbody2D leafRigidbody)
		{
			if (durability <= 0)
			{
				TearOffLeaf(leafRigidbody);
				return;
			}
			// Despite the name, this is the percentage lost. Once more than 10% is lost, each
			// attached leaf has a 40% chance per hit to be torn off after a random delay of up to
			// one second.
			float durabilityPercent = (1 - ((float)durability / maxDurability)) * 100f;
			if (durabilityPercent > 10f && UnityEngine.Random.Range(0f, 100f) < 40f)
			{
				StartCoroutine(TearOffLeafCoor(leafRigidbody));
			}
		}

		private IEnumerator TearOffLeafCoor(Rigidbody2D leafRigidbody)
		{
			yield return new WaitForSeconds(UnityEngine.Random.Range(0f, 1f));

			TearOffLeaf(leafRigidbody);
		}

		private void TearOffLeaf(Rigidbody2D leafRigidbody)
		{
			// Reparenting under tempParent stops the leaf from moving with the trap. ResetTrap
			// moves it back under movableSpritesParent.
			leafRigidbody.transform.parent = levelElementsRefs.tempParent.transform;
			leafRigidbody.constraints = RigidbodyConstraints2D.None;
			leafRigidbody.simulated = true;
			leafRigidbody.bodyType = RigidbodyType2D.Dynamic;
			leafRigidbody.gravityScale = UnityEngine.Random.Range(minGravityScale, maxGravityScale);
			Animator animator = leafRigidbody.GetComponentInChildren<Animator>();
			if (animator != null)
			{
				animator.SetTrigger(AnimConstants.Game.Activate);
			}
		}

		private IEnumerator HideLeaf(float delay, GameObject leaf)
		{
			yield return new WaitForSeconds(delay);

			leaf.SetActive(false);
		}

		/// <summary>
		/// Calculates the durability depending on the trap's position.
		/// </summary>
		private void CalculateDurability()
		{
			int trapPositionX = Mathf.FloorToInt(transform.position.x);
			// With the trap at x = 300, DiffIncreaseDistance 100 and durabilityIncreaseProc 20,
			// this gives 1 + 3 * 20 / 100 = 1.6. A base of 10 then becomes round(16) = 16.
			float diffPart = 1f + (trapPositionX / Settings.difficultySettings.DiffIncreaseDistance) * Settings.difficultySettings.Traps.durabilityIncreaseProc / 100f;

			durability = Mathf.RoundToInt(originDurability * diffPart);
			// Reset together with durability, so the wear fractions start from zero on every
			// enable.
			maxDurability = durability;
		}

		private void FillChilds()
		{
			childRigidbodys = movableSpritesParent.GetComponentsInChildren<Rigidbody2D>();

			childOriginPositions = new List<Vector3>();
			foreach (Rigidbody2D childRigidbody in childRigidbodys)
			{
				// Captured once in Awake. These are the positions ResetTrap restores on every
				// enable.
				childOriginPositions.Add(childRigidbody.transform.localPosition);
			}

			originMaterials = new List<Ferr2DT_Material>();
			foreach (Ferr2DT_PathTerrain terrain in ferrTerrains)
			{
				originMaterials.Add(terrain.TerrainMaterial);
			}
		}

		private void ResetTrap()
		{
			for (int i = 0; i < childRigidbodys.Length; i++)
			{
				// Returns each body to the frozen, static, unsimulated state that marks it as
				// attached for TakeDamage.
				childRigidbodys[i].constraints = RigidbodyConstraints2D.FreezeAll;
				childRigidbodys[i].simulated = false;
				childRigidbodys[i].bodyType = RigidbodyType2D.Static;

				Animator animator = childRigidbodys[i].GetComponentInChildren<Animator>();
				if (animator != null)
				{
					animator.SetTrigger(AnimConstants.Game.Reset);
				}

				childRigidbodys[i].transform.parent = movableSpritesParent.transform;
				childRigidbodys[i].transform.localPosition = childOriginPositions[i];
				childRigidbodys[i].gameObject.SetActive(true);
			}

			for (int i = 0; i < ferrTerrains.Length; i++)
			{
				// originMaterials is index-aligned with ferrTerrains, which undoes the broken
				// materials and brings back terrains hidden by DestroyTrap.
				ferrTerrains[i].TerrainMaterial = originMaterials[i];
				ferrTerrains[i].gameObject.SetActive(true);
			}
		}
		#endregion
	}
}
