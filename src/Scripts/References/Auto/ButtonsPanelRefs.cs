using DoozyUI;
using UnityEngine;

namespace MelteVan {
    /// <summary>
    /// Groups the bottom panel's buttons. The inventory, shop and alchemy buttons come as their own
    /// reference components, and the quest button as a plain UIButton.
    /// </summary>
    public class ButtonsPanelRefs : AutoReferencer<ButtonsPanelRefs>
    {
        public InventoryButtonRefs inventoryButton;
        public ShopButtonRefs shopButton;
        public AlchemyButtonRefs alchemyButton;
        public UIButton questButton;

        void OnEnable()
        {
            CheckAsserts();
        }

        void CheckAsserts()
        {
        }

    }
}
