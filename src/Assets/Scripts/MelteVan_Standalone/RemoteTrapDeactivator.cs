/*
 * For each object that touches this one through a 2D trigger or collision and carries a
 * Trap_Master, waits deactivationDelay seconds and then asks that trap to deactivate. Each trap
 * object is handled at most once, because it is remembered here and the list is never cleared.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace MelteVan
{
	public class RemoteTrapDeactivator : MonoBehaviour
	{
		public float deactivationDelay;

		private readonly List<GameObject> deactivatedTraps = new List<GameObject>();

		private void OnTriggerEnter2D(Collider2D other)
		{
			DeactivateIfTrap(other.gameObject);
		}

		private void OnCollisionEnter2D(Collision2D collision)
		{
			DeactivateIfTrap(collision.gameObject);
		}

		private void DeactivateIfTrap(GameObject trapObject)
		{
			if (deactivatedTraps.Contains(trapObject))
			{
				return;
			}

			Trap_Master deactivableTrapMaster = trapObject.GetComponent<Trap_Master>();
			if (deactivableTrapMaster == null)
			{
				return;
			}

			// The object is recorded before the delay starts, so repeated contacts during the wait
			// do not queue a second deactivation.
			deactivatedTraps.Add(trapObject);
			StartCoroutine(DeactivateTrap(deactivableTrapMaster));
		}

		private IEnumerator DeactivateTrap(Trap_Master trapMaster)
		{
			yield return new WaitForSeconds(deactivationDelay);

			trapMaster.CallEventDeactivateTrap();
		}
	}
}
