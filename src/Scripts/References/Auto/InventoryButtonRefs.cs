using DoozyUI;
using UnityEngine;

namespace MelteVan {
    /// <summary>
    /// Exposes the inventory UIButton. OnEnable calls the empty CheckAsserts.
    /// </summary>
    public class InventoryButtonRefs : AutoReferencer<InventoryButtonRefs> {
        public UIButton inventoryButton;
        void OnEnable() {
            CheckAsserts();
        }

        void CheckAsserts() {
        }
    }
}
