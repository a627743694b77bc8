/*
 * Counts crafted potions toward a quest. While enabled, it listens to the alchemy singleton's
 * crafted event and raises the sibling Quest_Master's increment event once per potion, with the
 * default step of 1.
 */
using UnityEngine;

namespace MelteVan {
	[RequireComponent(typeof(Quest_Master))]
	public class Quest_CraftPotions : MonoBehaviour {
		Quest_Master questMaster;
		int potionUsed;

		void OnEnable() {
			SetInitialReferences();
			MasterSingleton<Alchemy_Master>.Instance.EventPotionCrafted += PotionCrafted;
		}

		private void OnDisable() {
			// The singleton can be null during teardown, so unsubscribing is skipped then instead
			// of dereferencing it.
			if (MasterSingleton<Alchemy_Master>.Instance != null) {
				MasterSingleton<Alchemy_Master>.Instance.EventPotionCrafted -= PotionCrafted;
			}
		}

		void PotionCrafted() {
			questMaster.CallEventIncrementValue();
		}

		void SetInitialReferences() {
			questMaster = GetComponent<Quest_Master>();
		}
	}
}
