/*
 * Counts ingredient pickups toward a quest. It subscribes to the level manager singleton's
 * item-picked-up event while enabled and increments the sibling Quest_Master once per qualifying
 * item.
 */
using UnityEngine;

namespace MelteVan {
	[RequireComponent(typeof(Quest_Master))]
	public class Quest_PickupItems : MonoBehaviour {
		Quest_Master questMaster;

		private void OnEnable() {
			SetInitialReferences();
			MasterSingleton<LevelManager_Master>.Instance.EventItemPickedUp += ItemPickedUp;
		}

		private void OnDisable() {
			if (MasterSingleton<LevelManager_Master>.Instance != null) {
				MasterSingleton<LevelManager_Master>.Instance.EventItemPickedUp -= ItemPickedUp;
			}
		}

		void SetInitialReferences() {
			questMaster = GetComponent<Quest_Master>();
		}

		void ItemPickedUp(Item item) {
			// Items of any other type are ignored; only ItemTypes.Ingredient adds 1.
			if (item.itemType == ItemTypes.Ingredient) {
				questMaster.CallEventIncrementValue();
			}
		}
	}
}
