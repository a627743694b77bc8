/*
 * Runs a falling stalactite. On activation it picks a fall delay from the activation method and
 * the current difficulty, shakes and tints the sprite, then makes the body dynamic so it drops.
 * The next thing it touches decides the end. The player is stunned and damaged, while objects on
 * layers 8, 9 or 12 only break it; either way the collider is disabled, the body frozen and break
 * effects played. Each enable restores position, sprite and colour and picks a new random scale,
 * so the object can be reused.
 */
using System;
using System.Collections;
using DG.Tweening;
using UnityEngine;

namespace MelteVan
{
	[RequireComponent(typeof(Trap_Master))]
	[RequireComponent(typeof(Trap_Activator))]
	[RequireComponent(typeof(Trap_Collision))]
	public class Trap_Stalactite : MonoBehaviour
	{
		/// <summary>
		/// Base range, read from difficulty settings once in Awake; GetCurrentFallDelayRange
		/// shrinks it as the player advances.
		/// </summary>
		private float fallDelayRange;
		[SerializeField] protected Color activatedColor;
		[SerializeField] protected float scaleSpread;
		[SerializeField] private ParticleSystem destroyParticle;
		[SerializeField] private ParticleSystem dustParticle;

		private Rigidbody2D rigidbody2d;
		private Trap_Master trapMaster;
		private Trap_Activator trapActivator;
		private SpriteRenderer spriteRenderer;
		private float realFallDelay;
		private PolygonCollider2D polygonCollider2D;
		private Trap_Collision trapCollision;
		private const float activationDelay = 0.8f;
		private const float scaleStrength = 0.2f;
		private const float rotateStrength = 5;
		private const float stalactiteGravityScale = 3;
		private const float stalactiteMass = 50f;
		private bool activated;
		private Animator animator;
		private Vector3 originPosition;
		private Sprite originSprite;
		private Color originColor;

		private void Awake()
		{
			SetInitialReferences();
		}

		private void OnEnable()
		{
			if (Settings.gameSettings.disableStalactites)
			{
				// Deactivating here runs OnDisable, which removes handlers that were never added;
				// removing an absent delegate has no effect in C#.
				gameObject.SetActive(false);
				return;
			}

			ResetTrap();
			trapMaster.EventEnterTrap += ActivateTrap;
			trapMaster.EventActivateTrap += ActivateFall;
		}

		private void OnDisable()
		{
			trapMaster.EventEnterTrap -= ActivateTrap;
			trapMaster.EventActivateTrap -= ActivateFall;
		}

		private void SetInitialReferences()
		{
			trapMaster = GetComponent<Trap_Master>();
			trapActivator = GetComponent<Trap_Activator>();
			rigidbody2d = GetComponent<Rigidbody2D>();
			spriteRenderer = GetComponent<SpriteRenderer>();
			polygonCollider2D = GetComponent<PolygonCollider2D>();
			trapCollision = GetComponent<Trap_Collision>();
			fallDelayRange = Settings.difficultySettings.Traps.stalactiteFallDelayRange;
			animator = GetComponentInChildren<Animator>();
			originPosition = transform.localPosition;
			originSprite = spriteRenderer.sprite;
			originColor = spriteRenderer.color;
		}

		private void ResetTrap()
		{
			polygonCollider2D.enabled = false;
			trapCollision.enabled = false;
			rigidbody2d.simulated = false;
			rigidbody2d.bodyType = RigidbodyType2D.Static;
			transform.localPosition = originPosition;
			spriteRenderer.sprite = originSprite;
			spriteRenderer.color = originColor;
			// Example: with scaleSpread 0.2 the factor falls between 0.8 and 1.2. It goes on the
			// parent, which leaves this transform free for the punch tweens.
			var scaleMp = UnityEngine.Random.Range(1 - scaleSpread, 1 + scaleSpread);
			transform.parent.transform.localScale = new Vector3(scaleMp, scaleMp, 1f);
			if (dustParticle != null)
			{
				dustParticle.gameObject.SetActive(false);
			}
		}

		private void ActivateFall()
		{
			float fallDelay = GetStalactiteFallDelayByActivationMethod();
			StartCoroutine(ActivateStalactite(fallDelay));
		}

		private float GetStalactiteFallDelayByActivationMethod()
		{
			float fallDelay;
			float currentFallDelayRange = GetCurrentFallDelayRange();
			switch(trapActivator.activationMethod)
			{
				case TrapActivationMethod.DragonGrow:
					realFallDelay = 1;
					fallDelay = UnityEngine.Random.Range(realFallDelay, currentFallDelayRange / 2);
					break;
				case TrapActivationMethod.RemoteActivator:
					realFallDelay = currentFallDelayRange / 2;
					fallDelay = scaleStrength;
					break;
				case TrapActivationMethod.BecameVisible:
					// Estimates how long the player takes to reach the stalactite at current
					// speed, falling back to 8 when speed is not positive. Example: 16 units at
					// speed 8 with range 0.5 gives 2 s, and the delay is picked between 1.5 and
					// 2.5.
					float dist = Mathf.Abs(transform.position.x - MasterSingleton<Player_Master>.Instance.transform.position.x);
					float speed = MasterSingleton<Player_Master>.Instance.Speed > 0 ? MasterSingleton<Player_Master>.Instance.Speed : 8f;
					realFallDelay = dist / speed;
					fallDelay = UnityEngine.Random.Range(realFallDelay - currentFallDelayRange, realFallDelay + currentFallDelayRange);
					break;
				default:
					throw new ArgumentOutOfRangeException();
			}
			return fallDelay;
		}

		private float GetCurrentFallDelayRange()
		{
			// The share of the range removed grows with the player's x position. Example: x 200,
			// DiffIncreaseDistance 100 and 10 percent give 0.2, so a base range of 1 becomes 0.8.
			var diffIncreasePercent = Mathf.FloorToInt(MasterSingleton<Player_Master>.Instance.transform.position.x) / Settings.difficultySettings.DiffIncreaseDistance *
				Settings.difficultySettings.Traps.stalactiteFallRangeDecreaseProc / 100f;
			var currentFallDelayRange = fallDelayRange - fallDelayRange * diffIncreasePercent;
			// Floored at 0.1 so the range never reaches zero or goes negative far into a level.
			if (currentFallDelayRange <= 0.1f)
			{
				currentFallDelayRange = 0.1f;
			}

			return currentFallDelayRange;
		}

		private IEnumerator ActivateStalactite(float delay)
		{
			float activationTime = delay;
			// The shake starts activationDelay (0.8 s) before the fall. With delay 2 it waits 1.2
			// s, shakes, and falls 0.8 s later. With delay 0.5 it shakes at once and falls after
			// 0.5 s, so the total is the delay either way.
			if (activationDelay < delay)
			{
				yield return new WaitForSeconds(delay - activationDelay);
				activationTime = activationDelay;
			}

			ActivateStalactite();
			trapMaster.CallEventPlayTrapSound(0);
			StartCoroutine(BeginFall(activationTime));
		}

		private IEnumerator BeginFall(float delay)
		{
			if (rigidbody2d == null)
			{
				yield break;
			}

			yield return new WaitForSeconds(delay);
			// Collider and trap collision stay off until now, so a hanging stalactite cannot hit
			// anything.
			polygonCollider2D.enabled = true;
			trapCollision.enabled = true;
			rigidbody2d.simulated = true;
			rigidbody2d.bodyType = RigidbodyType2D.Dynamic;
			rigidbody2d.gravityScale = stalactiteGravityScale;
			rigidbody2d.mass = stalactiteMass;
			PlayDustParticle();
		}

		private void PlayDustParticle()
		{
			if (dustParticle == null)
			{
				return;
			}

			dustParticle.gameObject.SetActive(true);
			dustParticle.Play();
		}

		private void ActivateStalactite()
		{
			float delayTime = 1.6f;
			// Random vibrato and elasticity vary the shake between stalactites. Both punches last
			// 1.6 s, so they can overlap the fall when activationTime is shorter.
			var vibrato = UnityEngine.Random.Range(3, 10);
			var elasticity = UnityEngine.Random.Range(0.3f, 1);
			spriteRenderer.DOColor(activatedColor, delayTime).OnComplete(() => { });
			var punch = new Vector3(scaleStrength, scaleStrength);
			transform.DOPunchScale(punch, delayTime, vibrato, elasticity);
			var rotate = new Vector3(0, 0, rotateStrength);
			transform.DOPunchRotation(rotate, delayTime, vibrato, elasticity);
		}

		private void ActivateTrap(GameObject enteredObject)
		{
			if (enteredObject.CompareTag(MasterSingleton<Player_Master>.Instance.gameObject.tag))
			{
                // The collider is turned off and the body made static before the effects, so the
                // stalactite stops and cannot raise another entry while it breaks.
                polygonCollider2D.enabled = false;
                rigidbody2d.bodyType = RigidbodyType2D.Static;
                DestroyTrap();
                MasterSingleton<Player_Master>.Instance.CallEventStun(transform.localScale.x);
				trapMaster.CallEventDoDamage();
				UpdateAchievements();
			}
			else if (enteredObject.layer == 8 || enteredObject.layer == 12 || enteredObject.layer == 9)
			{
                polygonCollider2D.enabled = false;
                rigidbody2d.bodyType = RigidbodyType2D.Static;
				DestroyTrap();
			}
		}

		private void DestroyTrap()
		{
			StartCoroutine(StopDustParticle());
			PlayDestroyAnimation();
			PlayDestroyParticle();
		}

		private IEnumerator StopDustParticle()
		{
			// Stops new emission after half a second; particles already emitted play out.
			yield return new WaitForSeconds(0.5f);
			if (dustParticle != null)
			{
				dustParticle.Stop(true, ParticleSystemStopBehavior.StopEmitting);
			}
		}

		private void PlayDestroyAnimation()
		{
			animator.enabled = true;
			animator.SetTrigger(AnimConstants.Game.Destroy);
		}

		private void PlayDestroyParticle()
		{
			// Break particles and sound play only on screen; the break animation always plays.
			if (!transform.IsObjectInsideCameraView())
			{
				return;
			}

			destroyParticle.Play();
			trapMaster.CallEventPlayRandomTrapSound(new []{1, 2});
		}

		private void UpdateAchievements()
		{
			MasterSingleton<Achievements_Master>.Instance.CallEventIncrementAchievement("Stone Head", 1);	
		}
	}
}
