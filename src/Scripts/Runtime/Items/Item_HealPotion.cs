/*
 * Heals the player when its item is used, scaling the item's stored value by the player's
 * potion-strength feature.
 */
using UnityEngine;

namespace MelteVan
{
    [RequireComponent(typeof(Item_Master))]
    [RequireComponent(typeof(Item_Data))]
    public class Item_HealPotion : MonoBehaviour
    {
        private Item_Master itemMaster = null;
        private Item_Data itemData = null;

        private void Awake()
        {
            SetInitialReferences();
        }

        private void OnEnable()
        {
            itemMaster.EventUseItem += UseItem;
        }

        private void OnDisable()
        {
            itemMaster.EventUseItem -= UseItem;
        }

        private void SetInitialReferences()
        {
            itemMaster = GetComponent<Item_Master>();
            itemData = GetComponent<Item_Data>();
        }

        private void UseItem()
        {
            var potionStrength = MasterSingleton<Player_Master>.Instance.CallEventGetItemFeatureValue(ItemFeatureTypes.PotionStrength);
            // The heal is the item value times the strength multiplier, rounded to an int; a value
            // of 20 with strength 1.5 heals 30.
            MasterSingleton<Player_Master>.Instance.CallEventHealthIncrease(Mathf.RoundToInt(itemData.itemStack.item.value * potionStrength));
        }
    }
}
