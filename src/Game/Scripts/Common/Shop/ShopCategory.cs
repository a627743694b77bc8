/*
 * Sets up one shop category button from a category description: its localized label, icon,
 * background color and a click handler that asks Shop_Master to switch to that category.
 */
namespace MelteVan
{
    using UnityEngine;
    using UnityEngine.UI;
    using UnityEngine.Events;
    using I2.Loc;

    public class ShopCategory : MonoBehaviour
    {
        [SerializeField] protected Localize textLocalize;
        [SerializeField] protected Button button;
        [SerializeField] protected Image icon;
        [SerializeField] protected Image backgroundImage;

        private const string termCategory = "Common";

        /// <summary>
        /// Update UI for the Category button
        /// </summary>
        /// <param name="shopCategoriesImage">Category type</param>
        public void UpdateUI(Shop_Categories.ShopCategoriesImage shopCategoriesImage)
        {
            // The term is built from the fixed prefix and the category value. For example, a
            // category X gives the term "Common/X".
            var category = string.Format("{0}/{1}", termCategory, shopCategoriesImage.shopCategory);
            textLocalize.SetTerm(category);
            // Each call adds another listener without removing earlier ones. If UpdateUI runs
            // twice on the same button, one click raises the change event twice.
            button.onClick.AddListener(() => { Shop_Master.Instance.CallEventChangeShopCategory(shopCategoriesImage.shopCategory); });
            icon.sprite = shopCategoriesImage.sprite;
            backgroundImage.color = shopCategoriesImage.buttonColor;
        }
    }
}
