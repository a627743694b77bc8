/*
 * Serializable data for item spawn rules (id, minimum distance, minimum level) and for an item
 * held with a quantity. A stack is either given its item directly or filled by looking an id up in
 * ItemsDatabase.
 */
using System;
using UnityEngine;

namespace MelteVan
{
    [Serializable]
    public class ItemSpawnStack
    {
        public int itemID;
        public int minDistance;
        public int minLevel;
    }

    [Serializable]
    public class ItemStack
    {
        public Item item;
        public int amount;

        /// <summary>
        /// Starts with a new Item instead of null; amount keeps its default of zero.
        /// </summary>
        public ItemStack()
        {
            item = new Item();
        }

        public ItemStack(Item newItem, int newAmount)
        {
            item = newItem;
            amount = newAmount;
        }

        public void SetItem(int itemID, int itemAmount)
        {
            item = ItemsDatabase.FetchItemByID(itemID);
            amount = itemAmount;
        }
    }
}
