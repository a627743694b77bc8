/*
 * Runs a fire-wall trap that, once activated, can alternate between a burning phase and an idle
 * phase. While burning, it plays child particles and a sound and stretches its BoxCollider2D to an
 * active height. The show and hide coroutines start each other and store the latest one in
 * trapCoroutine, which deactivation stops. Damage is requested from Trap_Master only when the
 * player is inside and the wall is burning. That check runs both when the player enters and when
 * the wall ignites. Player entry and exit arrive as Trap_Master events.
 */
using DG.Tweening;
using System.Collections;
using UnityEngine;

namespace MelteVan
{
	public class Trap_FireWall : MonoBehaviour
	{
		[SerializeField]
		protected float idlePeriod;
		/// <summary>
		/// Length of each burning phase in seconds. It is also copied into every child particle
		/// system's duration.
		/// </summary>
		[SerializeField]
		protected float activatiedTime;
		[SerializeField]
		protected float activeColliderOffsetY;
		[SerializeField]
		protected float activeColliderSizeY;
		[SerializeField]
		protected float activationDuration;

		private Trap_Master trapMaster;
		private ParticleSystem[] particleSystems;

		private bool playerInsideTrap;
		private bool activated;

		private Coroutine trapCoroutine;

		/// <summary>
		/// Captured in Awake from the collider as authored, so DeactivateCollider can restore the
		/// idle shape.
		/// </summary>
		private float idleColliderSizeY;
		private float idleColliderOffsetY;
		private BoxCollider2D boxCollider2D;

		#region Unity methods

		private void Awake()
		{
			SetInitialReferences();
			SetupTrap();
		}

		private void OnEnable()
		{
			trapMaster.EventActivateTrap += TrapActivate;
			trapMaster.EventDeactivateTrap += TrapDeactivate;
			trapMaster.EventEnterTrap += TrapTriggered;
			trapMaster.EventExitTrap += ExitTrap;
		}

		private void OnDisable()
		{
			trapMaster.EventActivateTrap -= TrapActivate;
			trapMaster.EventDeactivateTrap -= TrapDeactivate;
			trapMaster.EventEnterTrap -= TrapTriggered;
			trapMaster.EventExitTrap -= ExitTrap;

		}

		#endregion

		#region Custom methods

		private void SetInitialReferences()
		{
			trapMaster = GetComponent<Trap_Master>();
			boxCollider2D = GetComponent<BoxCollider2D>();
			particleSystems = GetComponentsInChildren<ParticleSystem>();
			idleColliderSizeY = boxCollider2D.size.y;
			idleColliderOffsetY = boxCollider2D.offset.y;
		}

		private void SetupTrap()
		{
			foreach (ParticleSystem particleSystem in particleSystems)
			{
				ParticleSystem.MainModule main = particleSystem.main;
				main.duration = activatiedTime;
			}
		}

		private void TrapActivate()
		{
			// The first ignition happens with no delay.
			trapCoroutine = StartCoroutine(ShowFirewall(0f));
		}
		
		private void TrapDeactivate()
		{
			if (trapCoroutine != null)
			{
				StopCoroutine(trapCoroutine);
			}
			foreach (ParticleSystem partSyst in particleSystems)
			{
				partSyst.Stop();
			}
			activated = false;
		}

		private IEnumerator ShowFirewall(float delay)
		{
			yield return new WaitForSeconds(delay);
			// The wall cycles only when both times are positive. For example, with activatiedTime
			// 2 and idlePeriod 3 it burns for 2 seconds, rests for 3, and repeats. Otherwise it
			// ignites once and keeps burning.
			if (activatiedTime > 0f && idlePeriod > 0f)
			{
				if (trapCoroutine != null)
				{
					StopCoroutine(trapCoroutine);
				}
				trapCoroutine = StartCoroutine(HideFirewall());
			}
			trapMaster.CallEventPlayTrapSound(0);
			foreach (ParticleSystem partSyst in particleSystems)
			{
				partSyst.Play();
			}
			ActivateCollider();
		}

		private IEnumerator HideFirewall()
		{
			yield return new WaitForSeconds(activatiedTime);
			if (trapCoroutine != null)
			{
				StopCoroutine(trapCoroutine);
			}
			// The next ignition is scheduled after idlePeriod before this burning phase's effects
			// are stopped.
			trapCoroutine = StartCoroutine(ShowFirewall(idlePeriod));
			trapMaster.CallEventStopTrapSound();
			foreach (ParticleSystem partSyst in particleSystems)
			{
				partSyst.Stop();
			}
			DeactivateCollider();
		}

		private void ActivateCollider()
		{
			activated = true;
			// Checks for a player who was already standing in the wall before it ignited.
			DamagePlayer();
			// Tweens the collider height and offset from their idle to their active values over
			// activationDuration, rewriting only Y on each update and keeping X.
			DOVirtual.Float(idleColliderSizeY, activeColliderSizeY, activationDuration, (float value) =>
			{
				boxCollider2D.size = new Vector2(boxCollider2D.size.x, value);
			});
			DOVirtual.Float(idleColliderOffsetY, activeColliderOffsetY, activationDuration, (float value) =>
			{
				boxCollider2D.offset = new Vector2(boxCollider2D.offset.x, value);
			});
		}

		private void DeactivateCollider()
		{
			activated = false;

			// The shrink back to the idle shape is immediate, not tweened.
			boxCollider2D.size = new Vector2(boxCollider2D.size.x, idleColliderSizeY);
			boxCollider2D.offset = new Vector2(boxCollider2D.offset.x, idleColliderOffsetY);
		}

		private void TrapTriggered(GameObject collisionObject)
		{
			if (!collisionObject.CompareTag(MasterSingleton<Player_Master>.Instance.gameObject.tag))
			{
				return;
			}
			playerInsideTrap = true;

			DamagePlayer();
		}

		private void ExitTrap()
		{
			// Exit events from Trap_Collision arrive only for the player, so this clears the flag
			// set in TrapTriggered.
			playerInsideTrap = false;
		}

		private void DamagePlayer()
		{
			if (playerInsideTrap && activated)
			{
				trapMaster.CallEventDoDamage();
			}
		}

		#endregion
	}
}
