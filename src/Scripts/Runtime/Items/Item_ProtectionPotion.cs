/*
 * Adds a damage-protection buff to the player when its item is used.
 */
using UnityEngine;

namespace MelteVan
{
    [RequireComponent(typeof(Item_Master))]
    [RequireComponent(typeof(Item_Data))]
    public class Item_ProtectionPotion : MonoBehaviour
    {
        private Item_Data itemData = null;
        private Item_Master itemMaster = null;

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
            // Unlike the other potions, this buff is built from the item's using time alone rather
            // than from the whole item data.
            var playerBuff = new PlayerBuff(BuffTypes.DamageProtection, itemData.itemStack.item.usingTime);
            MasterSingleton<Player_Master>.Instance.CallEventAddPlayerBuff(playerBuff);
        }
    }
}
