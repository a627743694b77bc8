/*
 * Decides when the trap's Trap_Master raises its activate event, always after activationDelay
 * seconds, according to activationMethod: on enable (BlockActivate), on Start (LevelStart), when
 * the object becomes visible, or when the dragon grows with the trap inside its grow radius. A
 * remote activate request also goes through ActivateTrap. ActivateTrap works only once until
 * OnDisable clears the flag. A deactivate event or a failed level stops the pending delayed
 * activation, and disabling raises the deactivate event for the other trap components.
 */
using System.Collections;
using UnityEngine;

namespace MelteVan
{
	[RequireComponent(typeof(Trap_Master))]
	public class Trap_Activator : MonoBehaviour
	{
		public TrapActivationMethod activationMethod;

		public float activationDelay;
		private Trap_Master trapMaster;

		private Coroutine activateCoroutine;
		private float growRadius;
		private bool activated;

		#region Unity funcs

		/// <summary>
		/// Awake runs before OnEnable, so trapMaster is already set when OnEnable subscribes to its
		/// events.
		/// </summary>
		private void Awake()
		{
			SetInitialReferences();
		}

		private void OnEnable()
		{
			trapMaster.EventRemoteActivateTrap += ActivateTrap;
			trapMaster.EventDeactivateTrap += BreakActivateTrap;
			MasterSingleton<LevelManager_Master>.Instance.EventLevelFailed += BreakActivateTrap;

			if(MasterSingleton<Dragon_Master>.Instance != null)
			{
				MasterSingleton<Dragon_Master>.Instance.EventGrow += DragonGrow;
			}

			if(activationMethod == TrapActivationMethod.BlockActivate)
			{
				activateCoroutine = StartCoroutine(ActivateTrapCoor());
			}
		}

		private void OnDisable()
		{
			activated = false;
			trapMaster.EventRemoteActivateTrap -= ActivateTrap;
			trapMaster.EventDeactivateTrap -= BreakActivateTrap;
			// Raising deactivate here lets the sibling components on the same Trap_Master stop
			// their effects when this object is disabled.
			trapMaster.CallEventDeactivateTrap();
			if (MasterSingleton<LevelManager_Master>.Instance != null)
			{
				MasterSingleton<LevelManager_Master>.Instance.EventLevelFailed -= BreakActivateTrap;
			}
			if (MasterSingleton<Dragon_Master>.Instance != null)
			{
				MasterSingleton<Dragon_Master>.Instance.EventGrow -= DragonGrow;
			}
		}

		private void Start()
		{
			SetInitialReferences();
			if (activationMethod == TrapActivationMethod.LevelStart)
			{
				activateCoroutine = StartCoroutine(ActivateTrapCoor());
			}
		}

		#endregion

		#region Custom funcs

		private void SetInitialReferences()
		{
			trapMaster = GetComponent<Trap_Master>();

			if (MasterSingleton<Dragon_Master>.Instance != null)
			{
				growRadius = MasterSingleton<Dragon_Master>.Instance.GetComponent<Dragon_Grow>().growRadus;
			}
		}

		private void ActivateTrap()
		{
			if (activated)
			{
				return;
			}

			activated = true;
			// Replaces any pending activation, such as the one a BlockActivate trap started in
			// OnEnable, so only one delayed activate call stays scheduled.
			if (activateCoroutine != null)
			{
				StopCoroutine(activateCoroutine);
			}
			activateCoroutine = StartCoroutine(ActivateTrapCoor());
		}

		private void BreakActivateTrap()
		{
			if(activateCoroutine != null)
			{
				StopCoroutine(activateCoroutine);
			}
		}

		private void DragonGrow()
		{
			if (activationMethod == TrapActivationMethod.DragonGrow && IsInsideGrowRadius())
			{
				ActivateTrap();
			}
		}

		private bool IsInsideGrowRadius()
		{
			// The comparison is strict. With growRadius 5, a trap exactly 5 units from the dragon
			// is not activated.
			return Vector3.Distance(MasterSingleton<Dragon_Master>.Instance.transform.position, transform.position) < growRadius;
		}

		private void OnBecameVisible()
		{
			// The enabled check keeps a disabled component from activating the trap when it
			// becomes visible.
			if (!enabled)
			{
				return;
			}

			if (activationMethod == TrapActivationMethod.BecameVisible)
			{
				ActivateTrap();
			}
		}

		private IEnumerator ActivateTrapCoor()
		{
			yield return new WaitForSeconds(activationDelay);

			trapMaster.CallEventActivateTrap();
		}

		#endregion
	}
}
