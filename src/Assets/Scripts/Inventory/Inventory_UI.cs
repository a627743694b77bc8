/*
 * Draws the inventory grid from the slot data in Inventory_Items and handles drag-and-drop between
 * slots. While enabled it listens to Inventory_Master events. The inventory-initialized event
 * builds the slot list: fixed character slots come from the window references and the rest are
 * spawned from a prefab. The shown and update events rebuild the item visuals, and the drop event
 * moves or swaps stacks in both the data and the visuals. The slots list stays index-aligned with
 * inventoryItems.slots.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;

namespace MelteVan
{
    public class Inventory_UI : MonoBehaviour
    {
        [HideInInspector] public GameObject inventoryObject;
        [HideInInspector] public List<Inventory_Slot> slots;
        GameObject slotPanel;
        Inventory_Items inventoryItems;
        InventoryWindowRefs inventoryWindowRefs;

        private void OnEnable()
        {
            // Subscribing needs Inventory_Master.Instance to exist when this component is enabled.
            Inventory_Master.Instance.EventHighlightSlots        += HighlightSlots;
            Inventory_Master.Instance.EventRemoveHighlightSlots += RemoveHighlightSlots;
            Inventory_Master.Instance.EventInventoryWindowShown += UpdateInventoryUI;
            Inventory_Master.Instance.EventUpdateInventoryUI    += UpdateInventoryUI;
            Inventory_Master.Instance.EventInventoryInitialized += SpawnSlots;
            Inventory_Master.Instance.EventOnDropItemInSlot += OnDropItemInSlot;
        }

        private void OnDisable()
        {
            // Skips unsubscribing when the master no longer exists.
            if (Inventory_Master.Instance == null)
                return;
        
            Inventory_Master.Instance.EventHighlightSlots        -= HighlightSlots;
            Inventory_Master.Instance.EventRemoveHighlightSlots -= RemoveHighlightSlots;
            Inventory_Master.Instance.EventInventoryWindowShown -= UpdateInventoryUI;
            Inventory_Master.Instance.EventUpdateInventoryUI    -= UpdateInventoryUI;
            Inventory_Master.Instance.EventInventoryInitialized -= SpawnSlots;
            Inventory_Master.Instance.EventOnDropItemInSlot -= OnDropItemInSlot;
        }

        void SetInitialReferences()
        {
            inventoryWindowRefs = SceneReferences.GetReference<InventoryWindowRefs>();
            if (inventoryWindowRefs != null)
            {
                slotPanel = inventoryWindowRefs.slotPanel.gameObject;
            }
            // inventoryObject is taken from the slot panel's parent, so the window references must
            // be found for this to resolve.
            inventoryObject = slotPanel.transform.parent.gameObject;
            // Slot data comes from the Inventory_Items component on the master's GameObject.
            inventoryItems = Inventory_Master.Instance.GetComponent<Inventory_Items>();
        }
    
        private void CheckAsserts()
        { }

        private void Awake()
        {
            SetInitialReferences();
            CheckAsserts();
        }

        /*==========================|    U P D A T E   I N V E N T O R Y | U I    |==========================*/

        void UpdateInventoryUI()
        {
            // Rebuilds every slot from the data rather than diffing. It recycles any existing item
            // visual and spawns a fresh one for each non-empty stack.
            for (int i = 0; i < slots.Count; i++)
            {
                // Re-reads the slot data object each time, so replaced data objects are picked up.
                slots[i].slotData = inventoryItems.slots[i];

                if (slots[i].itemData != null)
                {
                    slots[i].itemData.gameObject.Recycle();
                    slots[i].itemData = null;
                }
                
                if (inventoryItems.slots[i].itemStack != null)
                    AddItemIntoSlot(inventoryItems.slots[i].itemStack, i);
                
            }
        }

        /// <summary>
        /// Stretches the item's rect across its slot parent, with anchors from 0 to 1. With
        /// stretched anchors, sizeDelta is added to the parent's size, so the item ends up as the
        /// slot's size plus the prefab's sizeDelta.
        /// </summary>
        void ReScaleImage(GameObject imageObject)
        {
            var parentRect = MasterSingleton<PrefabContainer>.Instance.GetPrefab(PrefabNames.InventoryItem).GetComponent<RectTransform>();
            var rect = imageObject.GetComponent<RectTransform>();
            rect.anchorMin = Vector2.zero;
            rect.anchorMax = Vector2.one;
            rect.sizeDelta = parentRect.sizeDelta;
        }

        /*==========================|    A D D   S L O T S   I N   I N V E N T O R Y    |==========================*/

        void SpawnSlots() //When start. create slots visually.
        {
            // The first CharacterSlotCount entries reuse the pre-placed character slots in index
            // order. For example, with 4 character slots and 20 data slots, indexes 0 to 3 are
            // reused and 4 to 19 are spawned.
            slots = new List<Inventory_Slot>();
            for (int i = 0; i < Inventory_Items.CharacterSlotCount; i++)
            {
                slots.Add(inventoryWindowRefs.slots[i]);
            }
        
            for (int i = Inventory_Items.CharacterSlotCount; i < inventoryItems.slots.Count; i++)
            {
                SpawnSlot(i);
            }

            UpdateInventoryUI();
            // Clears any highlight still shown on the slots.
            RemoveHighlightSlots();
        }

        void SpawnSlot(int slotIndex)
        {
            GameObject slot = MasterSingleton<PrefabContainer>.Instance.GetPrefab(PrefabNames.InventorySlot).Spawn(slotPanel.transform);
            // Slots are appended in ascending order, so the new slot sits at index slotIndex.
            slots.Add(slot.GetComponent<Inventory_Slot>());
            slots[slotIndex].transform.localScale = Vector3.one;
            slots[slotIndex].slotData = inventoryItems.slots[slotIndex];
        }

        /*==========================|    A D D   I T E M   I N T O   S L O T    |==========================*/

        private void AddItemIntoSlot(ItemStack itemStack, int slotIndex)
        {
            var inventoryItem = MasterSingleton<PrefabContainer>.Instance.GetPrefab(PrefabNames.InventoryItem);
            // Scale and size are copied from the prefab after spawning under the slot.
            GameObject itemObj = inventoryItem.Spawn(slots[slotIndex].transform, Vector2.zero);
            itemObj.transform.localScale = inventoryItem.transform.localScale;
            itemObj.GetComponent<RectTransform>().sizeDelta = inventoryItem.GetComponent<RectTransform>().sizeDelta;
            var inventoryItemRefs = itemObj.GetComponent<InventoryItemRefs>();
            var itemData   = inventoryItemRefs.itemData;
            slots[slotIndex].itemData = itemData;
            itemData.itemStack  = itemStack;
            // Stores the visual in the slot before setting its text, because UpdateAmountText
            // reads the visual through the slot.
            UpdateAmountText(itemData.itemStack, slotIndex);

            inventoryItemRefs.backImage.sprite = itemStack.item.BackSprite;
            // Layers with no sprite get alpha 0 so they stay invisible. The middle layer is tinted
            // with PotionColor when it has a sprite.
            inventoryItemRefs.backImage.color = Color.white.GetChangedAlpha(inventoryItemRefs.backImage.sprite != null ? 1 : 0);
            
            inventoryItemRefs.middleImage.sprite = itemStack.item.MiddleSprite;
            inventoryItemRefs.middleImage.color = inventoryItemRefs.middleImage.sprite != null ? itemStack.item.PotionColor : Color.white.GetChangedAlpha(0);

            inventoryItemRefs.topImage.sprite = itemStack.item.TopSprite;
            inventoryItemRefs.topImage.color = Color.white.GetChangedAlpha(inventoryItemRefs.topImage.sprite != null ? 1 : 0);
            
            itemObj.name = itemStack.item.slug;
        }

        void UpdateAmountText(ItemStack itemStack, int slotIndex)
        {
            if (itemStack == null || slots[slotIndex].itemData.amountText == null)
                return;

            // Only counts above one are shown: amount 1 shows empty text and amount 5 shows "5".
            slots[slotIndex].itemData.amountText.text = itemStack.amount > 1 ? itemStack.amount.ToString() : "";
        }

        /*==========================|    O N   D R O P   I T E M   I N   S L O T    |==========================*/

        private void OnDropItemInSlot(Inventory_Slot inventorySlot, Item_Data itemData)
        {
            if (itemData == null)
                return;
        
            // A rejected drop snaps the item back and returns before the item-changed event fires.
            if (!CanDropIntoSlot(inventorySlot, itemData))
            {
                PlaceItemIntoOldSlot(itemData);
                return;
            }
        
            // Empty target: the stack and its visual move to the target, and the source slot is
            // cleared in both the data and the visual list.
            if (inventoryItems.slots[inventorySlot.slotData.slotIndex].itemStack == null)
            {
                inventoryItems.slots[inventorySlot.slotData.slotIndex].itemStack = itemData.itemStack;
                inventoryItems.slots[itemData.dragFromSlotIndex].itemStack    = null;
                slots[inventorySlot.slotData.slotIndex].itemData              = itemData;
                slots[itemData.dragFromSlotIndex].itemData                    = null;
                itemData.transform.SetParent(slots[inventorySlot.slotData.slotIndex].transform);
                ReScaleImage(itemData.gameObject);
                itemData.transform.position = slots[inventorySlot.slotData.slotIndex].transform.position;
            }
            else if (inventorySlot.itemData.itemStack.item.slotType == slots[itemData.dragFromSlotIndex].slotData.slotType || slots[itemData.dragFromSlotIndex].slotData.slotType == SlotTypes.Inventory)
            {
                inventoryItems.slots[itemData.dragFromSlotIndex].itemStack    = inventorySlot.itemData.itemStack;
                inventoryItems.slots[inventorySlot.slotData.slotIndex].itemStack = itemData.itemStack;

                // Keeps the target's visual before that slot entry is overwritten, so it can be
                // moved to the source slot.
                var item = slots[inventorySlot.slotData.slotIndex].itemData.gameObject;
                slots[itemData.dragFromSlotIndex].itemData = slots[inventorySlot.slotData.slotIndex].itemData;
                item.transform.SetParent(slots[itemData.dragFromSlotIndex].transform);
                ReScaleImage(item.gameObject);
                item.transform.position = slots[itemData.dragFromSlotIndex].transform.position;
            
                slots[inventorySlot.slotData.slotIndex].itemData              = itemData;
                itemData.transform.SetParent(slots[inventorySlot.slotData.slotIndex].transform);
                ReScaleImage(itemData.gameObject);
                itemData.transform.position = slots[inventorySlot.slotData.slotIndex].transform.position;
            }
            else
            {
                PlaceItemIntoOldSlot(itemData);
            }
        
            // Fires after every drop that passed CanDropIntoSlot, including one that ends with the
            // item returned to its origin.
            Inventory_Master.Instance.CallEventInventoryItemChanged();
        }

        bool CanDropIntoSlot(Inventory_Slot slot, Item_Data itemData)
        {
            // Refuses a drop onto the slot the drag started from. Otherwise it accepts a slot
            // whose type matches the item's, or any Inventory slot.
            return slot.slotData.slotIndex != itemData.dragFromSlotIndex && (slot.slotData.slotType == itemData.itemStack.item.slotType ||
                                                                             slot.slotData.slotType == SlotTypes.Inventory);
        }

        void PlaceItemIntoOldSlot(Item_Data itemData)
        {
            // Restores the parent and position only, without calling ReScaleImage.
            itemData.transform.SetParent(slots[itemData.dragFromSlotIndex].transform);
            itemData.transform.position = slots[itemData.dragFromSlotIndex].transform.position;
        }

        void HighlightSlots(Item item)
        {
            foreach (var slot in slots)
            {
                // Lights only the slots whose type equals the item's slot type. Inventory slots
                // use their own first child as the highlight; other slots use their parent's first
                // child.
                if (slot.slotData.slotType == item.slotType)
                {
                    if (slot.slotData.slotType == SlotTypes.Inventory)
                        slot.transform.GetChild(0).gameObject.SetActive(true);
                    else
                        slot.transform.parent.GetChild(0).gameObject.SetActive(true);
                }
            }
        }
    
        /// <summary>
        /// Turns off the highlight of every slot, using the same child rule as HighlightSlots.
        /// </summary>
        void RemoveHighlightSlots()
        {
            foreach (var slot in slots)
            {
                if (slot.slotData.slotType == SlotTypes.Inventory)
                    slot.transform.GetChild(0).gameObject.SetActive(false);
                else
                    slot.transform.parent.GetChild(0).gameObject.SetActive(false);
            }
        }
    }
}
