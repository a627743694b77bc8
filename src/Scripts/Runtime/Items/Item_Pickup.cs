/*
 * Picks up a generic item: the item is either used at once or added to the inventory as one unit,
 * the level manager is told about the pickup and its score, and the item is destroyed after its
 * using time.
 */
using UnityEngine;

namespace MelteVan
{
    [RequireComponent(typeof(Item_Master))]
    [RequireComponent(typeof(Item_Data))]
    public class Item_Pickup : MonoBehaviour
    {
        private Item_Data itemData = null;
        private Item_Master itemMaster = null;

        private void Awake()
        {
            SetInitialReferences();
        }

        private void OnEnable()
        {
            itemMaster.EventPickUpItem += PickUpItem;
        }

        private void OnDisable()
        {
            itemMaster.EventPickUpItem -= PickUpItem;
        }

        private void SetInitialReferences()
        {
            itemMaster = GetComponent<Item_Master>();
            itemData = GetComponent<Item_Data>();
        }

        private void PickUpItem()
        {
            // Items flagged useOnPickup go through the master's use event, so use handlers on this
            // object run instead of filling a slot.
            if (itemData.itemStack.item.useOnPickup)
            {
                itemMaster.CallEventUseItem();
            }
            else
            {
                MasterSingleton<Inventory_Master>.Instance.AddItemToInventory(itemData.itemStack.item.id, 1);
            }

            // These notices run in both cases, whether the item was used or stored.
            MasterSingleton<LevelManager_Master>.Instance.CallEventItemPickedUp(itemData.itemStack.item);
            MasterSingleton<LevelManager_Master>.Instance.CallEventIncreaseScore(itemData.itemStack.item.score);

            // The using time is the destroy delay, which leaves a used item alive long enough for
            // any delayed use effects such as a sound.
            itemMaster.CallEventDestroyItem(itemData.itemStack.item.usingTime);
        }
    }
}
