/*
 * Forwards two animation-event callbacks, which an Animator calls on this object by method name,
 * to the Trap_Master on this object or one of its parents.
 */
using UnityEngine;

namespace MelteVan
{
	public class Trap_AnimationEvent : MonoBehaviour
	{
		private Trap_Master trapMaster;

		#region Unity methods

		private void Awake()
		{
			SetInitialReferences();
			CheckAsserts();
		}

		private void CheckAsserts()
		{
		}

		#endregion

		#region Custom methods

		public void TrapAnimationEvent1Fired()
		{
			trapMaster.CallEventAnimationEvent1Fired();
		}

		public void TrapAnimationEvent2Fired()
		{
			trapMaster.CallEventAnimationEvent2Fired();
		}

		private void SetInitialReferences()
		{
			trapMaster = GetComponentInParent<Trap_Master>();
		}

		#endregion
	}
}
