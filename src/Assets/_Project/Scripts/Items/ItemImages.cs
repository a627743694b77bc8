/*
 * Draws an item or shop entry with three stacked UI images: back, middle and top. Each layer is
 * shown only when it has a sprite, and the middle layer is tinted with the item's potion color. A
 * shop entry with no real item shows only its own sprite, untinted, in the middle layer.
 */
using UnityEngine;
using UnityEngine.UI;

namespace MelteVan
{
    public class ItemImages : MonoBehaviour
    {
        [SerializeField] protected Image backImage;
        [SerializeField] protected Image middleImage;
        [SerializeField] protected Image topImage;

        public void UpdateImages(Item item)
        {
            if (item == null)
            {
                backImage.gameObject.SetActive(false);
                middleImage.gameObject.SetActive(false);
                topImage.gameObject.SetActive(false);

                return;
            }

            backImage.sprite = item.BackSprite;
            backImage.gameObject.SetActive(backImage.sprite != null);

            middleImage.sprite = item.MiddleSprite;
            middleImage.color = item.PotionColor;
            middleImage.gameObject.SetActive(middleImage.sprite != null);

            topImage.sprite = item.TopSprite;
            topImage.gameObject.SetActive(topImage.sprite != null);
        }

        public void UpdateImages(ShopItem shopItem)
        {
            // An id of zero or less counts as no item, so the shop entry's own sprite is used
            // instead.
            if (shopItem.item != null && shopItem.item.id > 0)
            {
                UpdateImages(shopItem.item);
                return;
            }

            backImage.gameObject.SetActive(false);
            topImage.gameObject.SetActive(false);

            middleImage.sprite = shopItem.sprite;
            // White clears any potion tint left on this image by an earlier item.
            middleImage.color = Color.white;
            middleImage.gameObject.SetActive(true);
        }

        public void HideImages()
        {
            backImage.gameObject.SetActive(false);
            middleImage.gameObject.SetActive(false);
            topImage.gameObject.SetActive(false);
        }
    }
}
