/*
 * Counts obelisk uses toward a quest. While enabled, each EventObeliskUsed from the level manager
 * singleton raises the sibling Quest_Master's increment event with the default step of 1.
 */
using UnityEngine;

namespace MelteVan {
	[RequireComponent(typeof(Quest_Master))]
	public class Quest_Obelisk : MonoBehaviour {
		Quest_Master questMaster;

		private void OnEnable() {
			SetInitialReferences();
			MasterSingleton<LevelManager_Master>.Instance.EventObeliskUsed += ObeliskUsed;
		}

		private void OnDisable() {
			if (MasterSingleton<LevelManager_Master>.Instance != null) {
				MasterSingleton<LevelManager_Master>.Instance.EventObeliskUsed -= ObeliskUsed;
			}
		}

		void SetInitialReferences() {
			questMaster = GetComponent<Quest_Master>();
		}

		void ObeliskUsed() {
			questMaster.CallEventIncrementValue();
		}
	}
}
