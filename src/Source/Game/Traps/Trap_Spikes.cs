/*
 * Damages the player on every entry into the trap and ignores any object whose tag differs from
 * the player's.
 */
using UnityEngine;

namespace MelteVan
{
	[RequireComponent(typeof(Trap_Master))]
	public class Trap_Spikes : MonoBehaviour
	{
		private Trap_Master trapMaster;

		private void Awake()
		{
			SetInitialReferences();
		}

		private void OnEnable()
		{
			trapMaster.EventEnterTrap += EnterTrap;
		}

		private void OnDisable()
		{
			trapMaster.EventEnterTrap -= EnterTrap;
		}

		private void SetInitialReferences()
		{
			trapMaster = GetComponent<Trap_Master>();
		}

		private void EnterTrap(GameObject collisionObject)
		{
			if (!collisionObject.CompareTag(MasterSingleton<Player_Master>.Instance.gameObject.tag))
			{
				return;
			}

			trapMaster.CallEventDoDamage();
		}
	}
}
