/*
 * Opens the item description panel when the item is clicked outside of gameplay, offering a sell
 * button or a dismiss button, and performs the sale when that button's callback runs. Click events
 * arrive through Item_Master's EventPointerClick. Awake collects the sibling references before
 * OnEnable subscribes, so the handler can rely on them. A sale pays half the price in the item's
 * currency and removes one unit from the item's inventory slot.
 */
namespace MelteVan {
    using UnityEngine;
    using System.Collections.Generic;

    [RequireComponent(typeof(Item_Master))]
    [RequireComponent(typeof(Item_Data))]
    public class Item_Description : MonoBehaviour
    {
        #region Variables

        /// <summary> Reference to Item_Data script. </summary>
        private Item_Data itemData;
        private Item_Master itemMaster;

        #endregion

        // ***************************************
        // Unity API
        // ***************************************

        /// <summary>
        /// Awake this instance.
        /// Handles and connects initial all external references for this class.
        /// </summary>
        void Awake()
        {
            SetInitialReferences();
        }

        /// <summary>
        /// When enabled, subscribe to coresponding events.
        /// </summary>
        void OnEnable()
        {
            itemMaster.EventPointerClick += ShowDescriptionWindow;
        }

        /// <summary>
        /// When disabled, unsubscribe from coresponding events.
        /// </summary>
        void OnDisable()
        {
            itemMaster.EventPointerClick -= ShowDescriptionWindow;
        }

        /// <summary>
        /// Sets the initial references.
        /// </summary>
        void SetInitialReferences()
        {
            itemMaster = GetComponent<Item_Master>();
            itemData = GetComponent<Item_Data>();
        }

        // ***************************************
        // Private Methods
        // ***************************************

        /// <summary>
        /// When clicking on item triggers CallEventShowItemDescription to show DescriptionPanel and pass needed data to it.
        /// </summary>
        void ShowDescriptionWindow()
        {
            // Clicks are ignored while a game is in progress.
            if (GameManager_Master.Instance.gamePlaying) return;
            else
            {
                DescriptionButton descriptionButton;
                if (CanSellItem()) descriptionButton = DescriptionButton.Sell;
                else descriptionButton = DescriptionButton.DissmissButton;

                // SellItem is passed as the callback for the panel's sell button.
                Inventory_Master.Instance.CallEventShowItemDescription(itemData.itemStack.item, SellItem, descriptionButton);
            }
        }

        bool CanSellItem()
        {
            // A slot index of zero or below marks the item as not sellable, and so does an item
            // whose type is Other.
            if (itemData.dragFromSlotIndex <= 0) return false;
            if (itemData.itemStack == null) return false;
            if (itemData.itemStack.item.itemType == ItemTypes.Other) return false;

            return true;
        }

        void SellItem()
        {
            // The sale only happens when the item's parent carries an Inventory_Slot; otherwise
            // nothing is paid or removed.
            var itemSlot = itemData.gameObject.transform.parent.GetComponent<Inventory_Slot>();
            if (itemSlot != null)
            {
                if (itemData.itemStack.item.currency == Currencies.Gold)
                {
                    // Integer division rounds down, so a price of 15 pays 7 gold.
                    Inventory_Master.Instance.CallEventIncreaseGold(itemData.itemStack.item.price/2);
                }
                else if (itemData.itemStack.item.currency == Currencies.Crystal)
                {
                    Inventory_Master.Instance.CallEventIncreaseCrystals(itemData.itemStack.item.price / 2);
                }

                // Exactly one unit is removed from the slot, even if the slot holds a stack.
                Inventory_Master.Instance.CallEventRemoveItemFromSlot(itemSlot.slotData.slotIndex, 1);

                Analytics_Master.Instance.CallEventSendAnalyticsEvent("item_sell", "currency", itemData.itemStack.item.currency);
            }
        }

        void SendAnalyticEvent(Item item)
        {
            Dictionary<string, object> param = new Dictionary<string, object>();
            param.Add("item_type", item.itemType);
            param.Add("currency", item.currency);
            param.Add("item_slug", item.slug);

            Analytics_Master.Instance.CallEventSendAnalyticsEvent("item_sell", param);
        }
    }
}
