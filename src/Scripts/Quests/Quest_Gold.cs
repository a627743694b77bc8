/*
 * Feeds gold pickups into a quest. While enabled, each EventGoldPickedUp from the level manager
 * singleton is passed to the sibling Quest_Master's increment event.
 */
using UnityEngine;

namespace MelteVan {
	[RequireComponent(typeof(Quest_Master))]
	public class Quest_Gold : MonoBehaviour {
		Quest_Master questMaster;

		private void OnEnable() {
			SetInitialReferences();
			MasterSingleton<LevelManager_Master>.Instance.EventGoldPickedUp += GoldPickedUp;
		}

		private void OnDisable() {
			if (MasterSingleton<LevelManager_Master>.Instance != null) {
				MasterSingleton<LevelManager_Master>.Instance.EventGoldPickedUp -= GoldPickedUp;
			}
		}

		private void SetInitialReferences() {
			questMaster = GetComponent<Quest_Master>();
		}

		private void GoldPickedUp(int amount) {
			// The picked-up amount is forwarded instead of the default step, so a pickup of 5
			// increments by 5 rather than 1.
			questMaster.CallEventIncrementValue(amount);
		}
	}
}
