/*
 * Cycles the spike animators between shown and hidden while the trap is active, and damages the
 * player who is inside while the spikes are up. Two coroutines hand off through trapCoroutine: the
 * show step starts a hide step after activatedTime (1 s), and the hide step starts a show step
 * after activationPeriod (2 s), so one cycle lasts 3 s. spikesActivated is flipped by the
 * animation event rather than by the coroutines, so damage follows the animation and not the
 * timer.
 */
using System.Collections;
using UnityEngine;

namespace MelteVan
{
	public class Trap_SpikeHoles : MonoBehaviour
	{
		private Trap_Master trapMaster;

		private Animator[] spikesAnimators;
		/// <summary>
		/// Set by the enter event and cleared by the exit event; only the player sets it.
		/// </summary>
		private bool playerInsideTrap;
		private bool spikesActivated;
		private const float activationPeriod = 2;
		private const float activatedTime = 1;
		private Coroutine trapCoroutine;

		private void Awake()
		{
			SetInitialReferences();
		}

		private void OnEnable()
		{
			trapMaster.EventActivateTrap += TrapActivate;
			trapMaster.EventDeactivateTrap += TrapDeactivate;
			trapMaster.EventEnterTrap += TrapTriggered;
			trapMaster.EventExitTrap += ExitTrap;
			trapMaster.EventAnimationEvent1Fired += ChangeColliderState;
		}

		private void OnDisable()
		{
			trapMaster.EventActivateTrap -= TrapActivate;
			trapMaster.EventDeactivateTrap -= TrapDeactivate;
			trapMaster.EventEnterTrap -= TrapTriggered;
			trapMaster.EventExitTrap -= ExitTrap;
			trapMaster.EventAnimationEvent1Fired -= ChangeColliderState;
		}

		private void SetInitialReferences()
		{
			trapMaster = GetComponent<Trap_Master>();
			spikesAnimators = GetComponentsInChildren<Animator>();
		}

		private void TrapActivate()
		{
			foreach (Animator animator in spikesAnimators)
			{
				animator.enabled = true;
			}

			trapCoroutine = StartCoroutine(ShowSpikes(0));
		}

		private void TrapDeactivate()
		{
			if (trapCoroutine != null)
			{
				StopCoroutine(trapCoroutine);
			}

			foreach (Animator animator in spikesAnimators)
			{
				animator.enabled = false;
			}

			// Resets to the retracted state so the toggle in ChangeColliderState starts from the
			// right side on the next activation.
			spikesActivated = false;
		}

		private IEnumerator ShowSpikes(float delay)
		{
			yield return new WaitForSeconds(delay);
			// Each step stores the next step in trapCoroutine before touching the animators, so
			// TrapDeactivate can stop whichever step is pending.
			if (trapCoroutine != null)
			{
				StopCoroutine(trapCoroutine);
			}

			trapCoroutine = StartCoroutine(HideSpikes());
			trapMaster.CallEventPlayTrapSound(1);
			foreach (Animator animator in spikesAnimators)
			{
				// The show step sets State 1 and the hide step sets State 2.
				animator.SetInteger(Animator.StringToHash("State"), 1);
			}
		}

		private IEnumerator HideSpikes()
		{
			yield return new WaitForSeconds(activatedTime);
			if (trapCoroutine != null)
			{
				StopCoroutine(trapCoroutine);
			}

			trapCoroutine = StartCoroutine(ShowSpikes(activationPeriod));
			trapMaster.CallEventPlayTrapSound(0);
			foreach (Animator animator in spikesAnimators)
			{
				animator.SetInteger(Animator.StringToHash("State"), 2);
			}
		}

		private void ChangeColliderState()
		{
			// Flips once per animation event, so it relies on one event as the spikes rise and one
			// as they drop. A player already standing inside is hit at the moment the spikes come
			// up.
			spikesActivated = !spikesActivated;
			DamagePlayer();
		}

		private void TrapTriggered(GameObject collisionObject)
		{
			if (!collisionObject.CompareTag(MasterSingleton<Player_Master>.Instance.gameObject.tag))
			{
				return;
			}

			playerInsideTrap = true;
			// Entering while the spikes are up damages at once; otherwise damage waits for the
			// next toggle.
			DamagePlayer();
		}

		private void ExitTrap()
		{
			playerInsideTrap = false;
		}

		private void DamagePlayer()
		{
			if (playerInsideTrap && spikesActivated)
			{
				trapMaster.CallEventDoDamage();
			}
		}
	}
}
