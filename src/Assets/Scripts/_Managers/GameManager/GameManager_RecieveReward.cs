/*
 * Applies a reward raised by the add-reward event according to its type. Gold, crystals and
 * courage are increased by the reward amount, items add the reward's random item ID to the
 * inventory, and any other type does nothing.
 */
using UnityEngine;

namespace MelteVan {
    public class GameManager_RecieveReward : MonoBehaviour {

        private void OnEnable() {
            MasterSingleton<GameManager_Master>.Instance.EventAddReward += PickUpReward;
        }

        private void OnDisable() {
            if (MasterSingleton<GameManager_Master>.Instance == null) {
                return;
            }

            MasterSingleton<GameManager_Master>.Instance.EventAddReward -= PickUpReward;
        }

        /// <summary>
        /// The callback parameter is part of the event signature and is not called here.
        /// </summary>
        private void PickUpReward(Reward reward, UnityEngine.Events.UnityAction callback) {
            switch (reward.rewardType) {
                case RewardTypes.Gold:
                    MasterSingleton<Inventory_Master>.Instance.CallEventIncreaseGold(reward.amount);
                    break;
                case RewardTypes.Crystals:
                    MasterSingleton<Inventory_Master>.Instance.CallEventIncreaseCrystals(reward.amount);
                    break;
                case RewardTypes.Items:
                    MasterSingleton<Inventory_Master>.Instance.AddItemToInventory(reward.randomItemID);
                    break;
                case RewardTypes.Courage:
                    MasterSingleton<GameManager_Master>.Instance.CallEventAddExtraCourage(reward.amount);
                    break;
                default:
                    break;
            }
        }
    }
}
