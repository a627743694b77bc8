using DoozyUI;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace MelteVan {
    /// <summary>
    /// Holds the resource shop window element, its title label and the grid that lays out its
    /// buttons.
    /// </summary>
    public class ResourceShopWindowRefs : AutoReferencer<ResourceShopWindowRefs> {
        public GridLayoutGroup buttonsGrid;
        public TextMeshProUGUI windowTitleText;
        public UIElement resourceShopWindow;

        void OnEnable() {
            CheckAsserts();
        }

        void CheckAsserts() {
        }
    }
}
