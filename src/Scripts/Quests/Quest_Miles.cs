/*
 * Reports distance to a quest when a level fails. On EventLevelFailed it hands the mileage
 * component's miles to the sibling Quest_Master through the set event, not the increment event.
 */
using UnityEngine;

namespace MelteVan {
	[RequireComponent(typeof(Quest_Master))]
	public class Quest_Miles : MonoBehaviour {
		Quest_Master questMaster;
		LevelManager_Mileage levelManagerMileage;

		void OnEnable() {
			SetInitialReferences();
			MasterSingleton<LevelManager_Master>.Instance.EventLevelFailed += UpdateMiles;
		}

		void OnDisable() {
			if (MasterSingleton<LevelManager_Master>.Instance != null) {
				MasterSingleton<LevelManager_Master>.Instance.EventLevelFailed -= UpdateMiles;
			}
		}

		void SetInitialReferences() {
			questMaster = GetComponent<Quest_Master>();
			// The mileage component sits on the level manager singleton's object and is looked up
			// once on enable; UpdateMiles reuses this cached reference.
			levelManagerMileage = MasterSingleton<LevelManager_Master>.Instance.GetComponent<LevelManager_Mileage>();
		}

		void UpdateMiles() {
			questMaster.CallEventSetValue(levelManagerMileage.miles);
		}
	}
}
