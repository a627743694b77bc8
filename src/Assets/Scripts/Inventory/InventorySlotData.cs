/*
 * Serializable data for one inventory slot: its index, the kind of item it accepts, and the stack
 * it holds.
 */
using System;

namespace MelteVan
{
    [Serializable]
    public class InventorySlotData
    {
        public int       slotIndex;
        public SlotTypes slotType        = SlotTypes.Inventory;
        /// <summary>
        /// Null means the slot is empty; the inventory UI checks this.
        /// </summary>
        public ItemStack itemStack;

        public InventorySlotData(int index, SlotTypes type)
        {
            slotIndex = index;
            slotType  = type;
        }
    }
}
