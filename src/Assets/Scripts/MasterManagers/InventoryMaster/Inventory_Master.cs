/*
 * Central hub of the inventory. It exposes query and add methods that forward to the
 * Inventory_Items component on the same GameObject. It also declares a set of events, each raised
 * by a matching CallEvent method, so the slots, the UI and other systems talk through this object
 * instead of referencing each other. Every CallEvent method invokes its event only when it has
 * subscribers. The Inventory_Items reference is fetched in OnEnable, so the forwarders work only
 * after that has run.
 */
using System;

namespace MelteVan
{
    public class Inventory_Master : MasterSingleton<Inventory_Master>
    {
        /// <summary>
        /// Set in OnEnable and used by every forwarding method.
        /// </summary>
        Inventory_Items inventoryItems;

        /*==========================|    E V E N T S    |==========================*/

        public event Action EventInitializeInventory;
        public event Action EventInventoryItemChanged;

        public event Action      EventStopGoldEffects;
        public event Action      EventShowGoldEffect;
        public event Action      EventRemoveHighlightSlots;
        public event Action      EventClearInventory;
        public event Action      EventInventoryWindowShown;
        public event Action      EventInventoryInitialized;
        public event Action      EventUpdateInventoryUI;
        /// <summary>
        /// The int argument of the gold and crystal events is the quantity to add or deduct.
        /// </summary>
        public event Action<int> EventIncreaseGold;
        public event Action<int> EventDeductGold;
        public event Action      EventGoldBalanceChanged;
        public event Action<int> EventIncreaseCrystals;
        public event Action<int> EventDeductCrystals;
        public event Action      EventCrystalsBalanceChanged;
        /// <summary>
        /// Carries an item id with an amount; EventRemoveItemFromSlot carries a slot index with an
        /// amount instead.
        /// </summary>
        public event Action<int, int> EventRemoveItem;
        public event Action<int, int> EventRemoveItemFromSlot;
        public event Action<float> EventStartGoldEffects;

        public event Action<Item, UnityEngine.Events.UnityAction, DescriptionButton> EventShowItemDescription;
        public event Action<Item> EventHighlightSlots;
        /// <summary>
        /// Raised by Inventory_Slot.OnDrop and handled by Inventory_UI, which moves or swaps the
        /// stacks.
        /// </summary>
        public event Action<Inventory_Slot, Item_Data> EventOnDropItemInSlot;

        /// <summary>
        /// Recomputed from Inventory_Items on each access; the result is not cached.
        /// </summary>
        public Item[] ItemsOnCharacter => inventoryItems.GetItemsOnCharacter();

        public int BonusHealth => inventoryItems.GetBonusHealth();

        /*==================| I N I T |==================*/

        protected override void OnEnable()
        {
            // Runs the base singleton's OnEnable before this object fetches its own reference.
            base.OnEnable();
            SetInitialReferences();
            CheckAsserts();
        }

        void SetInitialReferences()
        {
            inventoryItems = GetComponent<Inventory_Items>();
        }

        private void CheckAsserts()
        { }

        public Item[] GetItemsBySlot(SlotTypes slotType)
        {
            return inventoryItems.GetItemsBySlot(slotType);
        }
    
        public Item[] GetItemsByType(ItemTypes itemType)
        {
            // Wraps the single type in an array so it can use the multi-type query.
            return inventoryItems.GetItemsByTypes(new []{itemType});
        }

        public Item[] GetItemsByTypes(ItemTypes[] itemTypes)
        {
            return inventoryItems.GetItemsByTypes(itemTypes);
        }

        /// <summary>
        /// Returns whatever Inventory_Items.AddItem returns; amount defaults to 1.
        /// </summary>
        public Item AddItemToInventory(int id, int amount = 1)
        {
            return inventoryItems.AddItem(id, amount);
        }

        public int GetItemAmount(Item item)
        {
            // Looks up the amount by the item's id, so item must not be null.
            return inventoryItems.GetItemAmount(item.id);
        }

        public int GetItemAmount(int itemID)
        {
            return inventoryItems.GetItemAmount(itemID);
        }

        /*===================================|    E V E N T S    |===================================*/

        public void CallEventInitializeInventory()
        {
            // The null-conditional call skips invoking when nothing is subscribed, instead of
            // throwing.
            EventInitializeInventory?.Invoke();
        }

        public void CallEventIncreaseGold(int quantity)
        {
            EventIncreaseGold?.Invoke(quantity);
        }

        public void CallEventDeductGold(int quantity)
        {
            EventDeductGold?.Invoke(quantity);
        }

        public void CallEventGoldBalanceChanged()
        {
            EventGoldBalanceChanged?.Invoke();
        }
    
        public void CallEventIncreaseCrystals(int quantity)
        {
            EventIncreaseCrystals?.Invoke(quantity);
        }

        public void CallEventDeductCrystals(int quantity)
        {
            EventDeductCrystals?.Invoke(quantity);
        }

        public void CallEventCrystalsBalanceChanged()
        {
            EventCrystalsBalanceChanged?.Invoke();
        }

        public void CallEventInventoryItemChanged()
        {
            // Inventory_UI raises this after each drop it handles.
            EventInventoryItemChanged?.Invoke();
        }

        /// <summary>
        /// Removes by item id; the amount defaults to 1.
        /// </summary>
        public void CallEventRemoveItem(int itemID, int amount = 1)
        {
            EventRemoveItem?.Invoke(itemID, amount);
        }
    
        /// <summary>
        /// Removes by slot position rather than by item id.
        /// </summary>
        public void CallEventRemoveItemFromSlot(int slotIndex, int amount = 1)
        {
            EventRemoveItemFromSlot?.Invoke(slotIndex, amount);
        }

        public void CallEventStartGoldEffects(float duration)
        {
            EventStartGoldEffects?.Invoke(duration);
        }

        public void CallEventStopGoldEffects()
        {
            EventStopGoldEffects?.Invoke();
        }

        public void CallEventShowGoldEffect()
        {
            EventShowGoldEffect?.Invoke();
        }

        public void CallEventRemoveHighlightSlots()
        {
            EventRemoveHighlightSlots?.Invoke();
        }
    
        public void CallEventClearInventory()
        {
            EventClearInventory?.Invoke();
        }

        public void CallEventInventoryWindowShown()
        {
            EventInventoryWindowShown?.Invoke();
        }

        public void CallEventInventoryInitialized()
        {
            // Inventory_UI builds its slot list in response to this event.
            EventInventoryInitialized?.Invoke();
        }

        public void CallEventUpdateInventoryUI()
        {
            // Inventory_UI rebuilds all item visuals in response to this event.
            EventUpdateInventoryUI?.Invoke();
        }

        /// <summary>
        /// Passes the button action and the button through to whichever listener shows the
        /// description.
        /// </summary>
        public void CallEventShowItemDescription(Item item, UnityEngine.Events.UnityAction buttonEvent, DescriptionButton descriptionButton)
        {
            EventShowItemDescription?.Invoke(item, buttonEvent, descriptionButton);
        }

        public void CallEventHighlightSlots(Item item)
        {
            // Inventory_UI lights the slots that accept this item.
            EventHighlightSlots?.Invoke(item);
        }

        public void CallEventOnDropItemInSlot(Inventory_Slot inventorySlot, Item_Data itemData)
        {
            EventOnDropItemInSlot?.Invoke(inventorySlot, itemData);
        }
    }
}
