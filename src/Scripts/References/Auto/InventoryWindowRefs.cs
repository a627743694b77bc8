using System.Collections.Generic;
using DoozyUI;
using UnityEngine;

namespace MelteVan {
    /// <summary>
    /// Holds the inventory window element, the grid of slots, the nested inventory bar references
    /// and the list of Inventory_Slot entries.
    /// </summary>
    public class InventoryWindowRefs : AutoReferencer<InventoryWindowRefs> {
        public UIElement inventoryWindow;
        public UnityEngine.UI.GridLayoutGroup slotPanel;
        public InventoryBarRefs inventoryBar;
        public List<Inventory_Slot> slots;

        void OnEnable() {
            CheckAsserts();
        }

        void CheckAsserts() {
        }
    }
}
