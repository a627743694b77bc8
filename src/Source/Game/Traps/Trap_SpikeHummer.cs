/*
 * Swings a hinged spike hammer and knocks back a player it hits. The hammer body stays static
 * until the activate event makes it dynamic. LateUpdate plays a swing sound whenever the
 * horizontal velocity passes 1 in the opposite direction. A hit damages at most once per
 * damageTimeout. It then launches the player with the hammer's horizontal velocity times 1.3 and
 * an upward 14, and stuns them until they land if that push is weak or leftward.
 */
using System;
using System.Collections;
using UnityEngine;

namespace MelteVan
{
	public class Trap_SpikeHummer : MonoBehaviour
	{
		[SerializeField] protected Rigidbody2D hummerRigidbody2d;
		
		private Trap_Master trapMaster;
		private Player_Controller playerController;
		private Animator animator;
		private Vector3 originPosition;
		private bool movingRight;
		/// <summary>
		/// Starts at DateTime.MinValue, so the first hit is never throttled.
		/// </summary>
		private DateTime lastDamageTime;
		private const float damageTimeout = 0.5f;

		private void Awake()
		{
			SetInitialReferences();
		}

		private void OnEnable()
		{
			ResetTrap();
			trapMaster.EventEnterTrap += TrapTriggered;
			trapMaster.EventActivateTrap += ActivateTrap;
		}

		private void OnDisable()
		{
			trapMaster.EventEnterTrap -= TrapTriggered;
			trapMaster.EventActivateTrap -= ActivateTrap;
		}

		private void SetInitialReferences()
		{
			trapMaster = GetComponent<Trap_Master>();
			// Captured once so ResetTrap can put the hammer back on every enable.
			originPosition = hummerRigidbody2d.transform.localPosition;
			playerController = MasterSingleton<Player_Master>.Instance.GetComponent<Player_Controller>();
			animator = GetComponent<Animator>();
		}

		private void ResetTrap()
		{
			hummerRigidbody2d.bodyType = RigidbodyType2D.Static;
			hummerRigidbody2d.transform.localPosition = originPosition;
			movingRight = true;
			// Sets the sign of each hinge's minimum limit from the horizontal flip: positive at
			// normal scale, negative when mirrored. This makes the swing follow the trap's facing;
			// the maximum is kept.
			foreach (HingeJoint2D joint in GetComponentsInChildren<HingeJoint2D>())
			{
				if (transform.localScale.x > 0)
				{
					joint.limits = new JointAngleLimits2D {min = Mathf.Abs(joint.limits.min), max = joint.limits.max};
				}
				else
				{
					joint.limits = new JointAngleLimits2D {min = Mathf.Abs(joint.limits.min) * -1, max = joint.limits.max};
				}
			}
		}

		private void ActivateTrap()
		{
			hummerRigidbody2d.bodyType = RigidbodyType2D.Dynamic;
			hummerRigidbody2d.simulated = true;
			trapMaster.CallEventPlayTrapSound(0);
		}

		private void TrapTriggered(GameObject collisionObject)
		{
			if (!collisionObject.CompareTag(MasterSingleton<Player_Master>.Instance.gameObject.tag))
			{
				return;
			}

			// Wall-clock throttle: with 0.5 s, a contact 0.3 s after a hit is ignored, so one
			// swing cannot deal damage several times.
			if ((DateTime.Now - lastDamageTime).TotalSeconds < damageTimeout)
			{
				return;
			}

			lastDamageTime = DateTime.Now;
			trapMaster.CallEventPlayTrapSound(2);
			trapMaster.CallEventDoDamage();
			PushPlayer();
		}

		private void PushPlayer()
		{
			playerController.velocity = GetHummerVelocity();
			playerController.playerInJump = true;
			playerController.springEffect = true;
			playerController.stopped = false;
			if (animator != null)
			{
				animator.SetInteger(Animator.StringToHash("State"), 1);
			}

			// Example: a hammer x velocity of 0.5 gives a push of 0.65, which stuns; 2 gives 2.6,
			// which does not. Any leftward push stuns.
			if (playerController.velocity.x <= 1)
			{
				playerController.stunned = true;
				StartCoroutine(RemoveStun());
			}
		}

		private Vector3 GetHummerVelocity()
		{
			const float jumpForce = 14;
			return new Vector3(hummerRigidbody2d.velocity.x * 1.3f, jumpForce, 0);
		}

		private IEnumerator RemoveStun()
		{
			yield return new WaitUntil(() => !playerController.playerInJump);
			playerController.stunned = false;
		}

		private void LateUpdate()
		{
			// The ±1 thresholds leave a dead band, so small jitter near the end of a swing does
			// not replay the sound.
			if (movingRight && hummerRigidbody2d.velocity.x < -1)
			{
				movingRight = false;
				trapMaster.CallEventPlayTrapSound(1);
			}
			else if (!movingRight && hummerRigidbody2d.velocity.x > 1)
			{
				movingRight = true;
				trapMaster.CallEventPlayTrapSound(1);
			}
		}
	}
}
