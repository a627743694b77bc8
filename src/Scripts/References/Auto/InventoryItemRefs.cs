using UnityEngine;
using UnityEngine.UI;

namespace MelteVan {
    /// <summary>
    /// Pairs an inventory entry's Item_Data with its back, middle and top images; it defines no
    /// methods.
    /// </summary>
    public class InventoryItemRefs : AutoReferencer<InventoryItemRefs>
    {
        public Item_Data itemData;
        public Image backImage;
        public Image middleImage;
        public Image topImage;

    }
}
