/*
 * Holds the player's item slots and keeps them mirrored in the save data. The slot list starts
 * with five character slots (head, body, shield, sword and foot at indices 0 to 4), followed by
 * bag slots, and each slot's slotIndex equals its list position, which every index-based lookup
 * relies on. Initialization runs once, triggered by an inventory master event, by save data
 * finishing loading, or by a scene load after the save is loaded; it builds the slots, restores
 * saved contents, announces the inventory and grants starting items. Adds, removals and clears
 * change the list, rewrite the saved ID and quantity arrays, and raise inventory master events so
 * listeners redraw.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace MelteVan
{
    /// <summary>
    /// This script manage and update Inventory
    /// </summary>

    public class Inventory_Items : MonoBehaviour
    {
        /// <summary>
        /// Item IDs granted one unit each until the welcome reward flag is set.
        /// </summary>
        [SerializeField] protected int[] startingItems = null;

        /// <summary>
        /// Refrence from all Slots
        /// </summary>
        [HideInInspector] public List<InventorySlotData> slots;

        /// <summary>
        /// Number of character slots at the start of the list; loops over the bag begin at this
        /// index.
        /// </summary>
        public const int CharacterSlotCount = 5;
        /// <summary>
        /// Minimum number of bag slots; together with the character slots, the first 40 indices are
        /// never removed.
        /// </summary>
        private const int minSlotCount = 35;
        /// <summary>
        /// Set by LoadInventoryData; it blocks repeat initialization, silences UI events while
        /// loading, and gates GetBonusHealth.
        /// </summary>
        private bool inventoryInitialized;

        private void OnEnable()
        {
            MasterSingleton<Inventory_Master>.Instance.EventInventoryItemChanged += SaveInventoryData;
            MasterSingleton<Inventory_Master>.Instance.EventRemoveItemFromSlot += RemoveItem;
            MasterSingleton<Inventory_Master>.Instance.EventRemoveItem += RemoveItemByID;

            MasterSingleton<Inventory_Master>.Instance.EventClearInventory += ClearInventory;

            MasterSingleton<Inventory_Master>.Instance.EventInitializeInventory += InitializeInventory;

            // Several triggers may fire, but the inventoryInitialized flag makes every call after
            // the first do nothing.
            Singleton<SocialManager_Master>.Instance.EventDataLoaded += InitializeInventory;

            SceneManager.sceneLoaded += InitializeInventoryAfterLoadScene;

            MasterSingleton<GameManager_Master>.Instance.EventShowWelcomeReward += ShowWelcomeReward;
        }

        private void OnDisable()
        {
            SceneManager.sceneLoaded -= InitializeInventoryAfterLoadScene;

            if (MasterSingleton<GameManager_Master>.Instance != null)
            {
                MasterSingleton<GameManager_Master>.Instance.EventShowWelcomeReward -= ShowWelcomeReward;
            }

            if (Singleton<SocialManager_Master>.Instance != null)
            {
                Singleton<SocialManager_Master>.Instance.EventDataLoaded -= InitializeInventory;
            }

            if (MasterSingleton<Inventory_Master>.Instance == null)
            {
                return;
            }

            MasterSingleton<Inventory_Master>.Instance.EventInventoryItemChanged -= SaveInventoryData;
            MasterSingleton<Inventory_Master>.Instance.EventRemoveItemFromSlot -= RemoveItem;
            MasterSingleton<Inventory_Master>.Instance.EventRemoveItem -= RemoveItemByID;

            MasterSingleton<Inventory_Master>.Instance.EventClearInventory -= ClearInventory;

            MasterSingleton<Inventory_Master>.Instance.EventInitializeInventory -= InitializeInventory;
        }

        private void InitializeInventoryAfterLoadScene(Scene scene, LoadSceneMode mode)
        {
            // Builds the inventory only when save data is already loaded; otherwise the
            // data-loaded event does it later.
            if (SocialManager_Master.saveLoaded)
            {
                InitializeInventory();
            }
        }

        private void InitializeInventory()
        {
            if (inventoryInitialized)
                return;

            // Slots must exist before loading, because saved entries are placed by slot position.
            CreateSlots();

            LoadInventoryData();

            MasterSingleton<Inventory_Master>.Instance.CallEventInventoryInitialized();
            // Raised once here because per-item events were suppressed while loading.
            MasterSingleton<Inventory_Master>.Instance.CallEventInventoryItemChanged();

            // Runs after initialization, so adding items raises the normal UI events.
            AddStartItemsToInventory();
        }

        private void ShowWelcomeReward()
        {
            // The inventory is cleared even when the reward was already received, in which case no
            // items are added back.
            ClearInventory();
            AddStartItemsToInventory();
        }

        private void AddStartItemsToInventory()
        {
            if (GameState.saveData.welcomeRewardReceived)
            {
                return;
            }

            foreach (var item in startingItems)
            {
                MasterSingleton<Inventory_Master>.Instance.AddItemToInventory(item, 1);
            }

            // Set after granting, so any later call, including one from ShowWelcomeReward, adds
            // nothing.
            GameState.saveData.welcomeRewardReceived = true;
        }

        #region Inventory Slots
        /// <summary>
        /// Create inventory slots, characters slots first.
        /// </summary>
        private void CreateSlots()
        {
            // inventorySlotsCount counts bag slots only; raising it to 35 gives at least 40 slots
            // in total.
            if (GameState.saveData.inventorySlotsCount < minSlotCount) GameState.saveData.inventorySlotsCount = minSlotCount;

            slots = new List<InventorySlotData>();

            CreateCharacterSlots();

            // Bag slots take indices 5 to inventorySlotsCount + 4, so 35 bag slots cover indices 5
            // to 39.
            for (int i = CharacterSlotCount; i < GameState.saveData.inventorySlotsCount + CharacterSlotCount; i++)
            {
                //Slot types inventory
                slots.Add(new InventorySlotData(i, SlotTypes.Inventory));
            }
        }

        private void CreateCharacterSlots()
        {
            //Slots types
            slots.Add(new InventorySlotData(0, SlotTypes.Head));
            // The list order defines each index's slot type and must run 0 to 4, matching
            // CharacterSlotCount.
            slots.Add(new InventorySlotData(1, SlotTypes.Body));
            slots.Add(new InventorySlotData(2, SlotTypes.Shield));
            slots.Add(new InventorySlotData(3, SlotTypes.Sword));
            slots.Add(new InventorySlotData(4, SlotTypes.Foot));
        }

        private InventorySlotData AddNewSlot()
        {
            // The saved count grows with the list, so the next CreateSlots rebuilds the same
            // number of slots.
            GameState.saveData.inventorySlotsCount++;
            // slots.Count is the next free index, which keeps slotIndex equal to list position.
            var newSlot = new InventorySlotData(slots.Count, SlotTypes.Inventory);
            slots.Add(newSlot);

            return newSlot;
        }

        private void TryRemoveSlot(int slotIndex)
        {
            // Indices below 40 (character slots plus the minimum bag) are kept.
            if (slotIndex < CharacterSlotCount + minSlotCount)
            {
                return;
            }

            // Only the last slot is removed, keeping indices contiguous. With 42 slots, emptying
            // index 41 removes it and leaves 41 slots, while emptying index 40 keeps it.
            if (slotIndex == slots.Count - 1)
            {
                slots.RemoveAt(slotIndex);
                GameState.saveData.inventorySlotsCount--;
            }
        }

        private void RemoveItem(int slotIndex, int amount)
        {
            var itemStack = slots[slotIndex].itemStack;
            bool removeItem = true;

            if (itemStack == null)
            {
                Log.Error("Slot {0} is empty? can't remove item", slotIndex);
                return;
            }

            // For stackable items, we need to recalculate new amount
            if (itemStack.item.stackable)
            {
                // A stack of 5 reduced by 2 keeps 3; reduced by 5 or more, it is emptied.
                itemStack.amount -= amount;
                if (itemStack.amount > 0)
                {
                    removeItem = false;
                }
            }

            // Non-stackable items are removed whatever amount was requested.
            if (removeItem)
            {
                DeleteItemFromSlot(slotIndex);
                TryRemoveSlot(slotIndex);
            }

            // Saves and notifies even when the stack survived.
            SaveInventoryData();
            MasterSingleton<Inventory_Master>.Instance.CallEventInventoryItemChanged();
            MasterSingleton<Inventory_Master>.Instance.CallEventUpdateInventoryUI();
        }

        private void DeleteItemFromSlot(int slotIndex)
        {
            slots[slotIndex].itemStack = null;
        }

        private void RemoveItemByID(int itemID, int amount)
        {
            int slotIndex = GetSlotIndexByItemID(itemID);
            if (slotIndex == -1)
            {
                Log.Error("Item with id {0}, not found in inventory. Can't Remove.", itemID);
                return;
            }

            RemoveItem(slotIndex, amount);
        }

        private int GetSlotIndexByItemID(int itemID)
        {
            // Character slots are skipped, so equipped items are never found by ID here; the first
            // matching bag slot wins.
            for (int i = CharacterSlotCount; i < slots.Count; i++)
            {
                var itemStack = slots[i].itemStack;
                if (itemStack != null && itemStack.item.id == itemID)
                {
                    return slots[i].slotIndex;
                }
            }

            return -1;
        }
        #endregion

        #region Inventory Item
        /// <returns> Returns added Item</returns>
        public Item AddItem(int id, int amount = 1)
        {
            // A stackable item already in the bag is merged into the first bag stack with the same
            // ID; that path returns early and raises only the UI update event.
            Item itemToAdd = ItemsDatabase.FetchItemByID(id);

            // Handle stackable items
            if (itemToAdd.stackable && CheckIfItemIsInInventory(itemToAdd))
            {
                var slotWithItem = slots.FirstOrDefault(s => s.slotIndex >= CharacterSlotCount && s.itemStack != null && s.itemStack.item.id == itemToAdd.id);

                if (slotWithItem != null)
                {
                    slotWithItem.itemStack.amount += amount;
                    SaveInventoryData();
                    MasterSingleton<Inventory_Master>.Instance.CallEventUpdateInventoryUI();
                    return itemToAdd;
                }
            }

            // Equipment always goes onto the character, and the requested amount is ignored.
            if (itemToAdd.itemType == ItemTypes.Equipment)
            {
                AddItemOnCharacter(itemToAdd);
            }
            else
            {
                // Falls back to appending a new bag slot when none is empty, so adding never runs
                // out of space.
                var slot = slots.FirstOrDefault(s => s.slotIndex >= CharacterSlotCount && s.itemStack == null) ?? AddNewSlot();

                AddItemIntoEmptySlot(itemToAdd, slot.slotIndex, amount);
            }

            // Saved after every add path.
            SaveInventoryData();
            return itemToAdd;
        }

        /// <summary>
        /// Equaip items
        /// </summary>
        private void AddItemOnCharacter(Item item)
        {
            // Matches by slot type among the five character slots.
            InventorySlotData slot = slots.FirstOrDefault(s => s.slotIndex < CharacterSlotCount && s.slotType == item.slotType);

            if (slot == null)
            {
                Debug.LogError("Slot for item " + item.slug + " not found.");
                return;
            }

            if (slot.itemStack != null)
            {
                // The equipped item is removed through RemoveItem, which saves and raises events,
                // so it is discarded rather than moved to the bag; TryRemoveSlot leaves character
                // slots in place.
                RemoveItem(slot.slotIndex, 1);
            }

            AddItemIntoEmptySlot(item, slot.slotIndex, 1);
        }

        private void AddItemIntoEmptySlot(Item item, int slotIndex, int amount)
        {
            // Overwrites any stack already in the slot; callers either pick an empty slot or clear
            // it first.
            slots[slotIndex].itemStack = new ItemStack(item, amount);

            if (inventoryInitialized)
            {
                MasterSingleton<Inventory_Master>.Instance.CallEventUpdateInventoryUI();
                MasterSingleton<Inventory_Master>.Instance.CallEventInventoryItemChanged();
            }
        }
        #endregion

        #region Helper Methods
        private bool CheckIfItemIsInInventory(Item item)
        {
            // Compares by Item reference rather than by ID, and only over bag slots.
            for (int i = CharacterSlotCount; i < slots.Count; i++)
            {
                if (slots[i].itemStack != null && slots[i].itemStack.item == item)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Get Item Health from inventory
        /// </summary>
        /// <returns></returns>
        public int GetBonusHealth()
        {
            // Returns 0 before loading, when the slots may not exist yet.
            if (!inventoryInitialized)
            {
                return 0;
            }

            int bonusHealth = 0;
            // Only equipped items contribute health.
            for (int i = 0; i < CharacterSlotCount; i++)
            {
                if (slots[i].itemStack != null)
                {
                    bonusHealth += slots[i].itemStack.item.health;
                }
            }
            return bonusHealth;
        }
        #endregion

        #region Data Serialization
        /// <summary>
        /// Load inventory from save data
        /// </summary>
        void LoadInventoryData()
        {
            // The saved arrays hold one entry per slot position, as written by SaveInventoryData;
            // -1 marks an empty slot, and each item goes back into the same index.
            for (int i = 0; i < GameState.saveData.itemIDs.Length; i++)
            {
                if (GameState.saveData.itemIDs[i] != -1)
                {
                    Item item = ItemsDatabase.FetchItemByID(GameState.saveData.itemIDs[i]);
                    AddItemIntoEmptySlot(item, i, GameState.saveData.quantity[i]);
                }
            }

            // Set only after all saved items are placed, so AddItemIntoEmptySlot stays silent
            // while loading.
            inventoryInitialized = true;
        }

        /// <summary>
        /// Save to save data
        /// </summary>
        void SaveInventoryData()
        {
            // Both arrays are rebuilt at the current slot count on every save, so removing
            // trailing slots shrinks them.
            GameState.saveData.itemIDs = new int[slots.Count];
            GameState.saveData.quantity = new int[slots.Count];

            // Iterate over the slots list
            for (int i = 0; i < slots.Count; i++)
            {
                // Set the itemID to the id of the item in the slot. If slot is not occupied, set it to -1
                GameState.saveData.itemIDs[i] = slots[i].itemStack != null ? slots[i].itemStack.item.id : -1;

                // Set the itemAmount to the amount of the items in the slot. If the slot is not occupied, set it to 0
                GameState.saveData.quantity[i] = slots[i].itemStack != null ? slots[i].itemStack.amount : 0;
            }
        }
        #endregion

        #region Items Slots
        public Item[] GetItemsOnCharacter()
        {
            var items = new List<Item>();

            for (int i = 0; i < CharacterSlotCount; i++)
            {
                if (slots[i].itemStack != null)
                {
                    items.Add(slots[i].itemStack.item);
                }
            }
            return items.ToArray();
        }

        public Item[] GetItemsByTypes(ItemTypes[] itemType)
        {
            var items = new List<Item>();

            for (int i = CharacterSlotCount; i < slots.Count; i++)
            {
                if (slots[i].itemStack != null)
                {
                    // An item is added once for each matching entry in itemType, so passing the
                    // same type twice returns each item twice.
                    items.AddRange(itemType.Where(t => slots[i].itemStack.item.itemType == t)
                        .Select(t => slots[i].itemStack.item));
                }
            }
            return items.ToArray();
        }

        public Item[] GetItemsBySlot(SlotTypes slotType)
        {
            // Unlike the other queries, this one also searches the character slots.
            return slots.Where(t => t.itemStack?.item != null && t.itemStack.item.slotType == slotType)
                .Select(t => t.itemStack.item)
                .ToArray();
        }
        #endregion

        #region Count
        public int GetItemAmount(int itemID)
        {
            int amount = 0;

            // Sums every bag stack with the given ID; equipped items are not counted.
            for (int i = CharacterSlotCount; i < slots.Count; i++)
            {
                if (slots[i].itemStack != null && slots[i].itemStack.item.id == itemID)
                {
                    amount += slots[i].itemStack.amount;
                }
            }

            return amount;
        }
        #endregion
        private void ClearInventory()
        {
            // Empties character slots as well as bag slots but keeps the slot count; only the UI
            // update event is raised.
            foreach (InventorySlotData slot in slots)
            {
                DeleteItemFromSlot(slot.slotIndex);
            }

            SaveInventoryData();
            MasterSingleton<Inventory_Master>.Instance.CallEventUpdateInventoryUI();
        }
    }
}
