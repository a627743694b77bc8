/*
 * Shows one item slot of the alchemy window, either an item's layered sprites with a
 * required-versus-owned amount, or nothing when given no item. Awake caches the child Item_Data
 * and Item_Input. UpdateUI writes the item and required amount into Item_Data's stack and then
 * calls UpdateAmountText, which asks the inventory for the owned count. UpdateAmountText reads
 * only the stack that UpdateUI last stored, so it can be run on its own to refresh counts after
 * the inventory changes.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace MelteVan
{
    public class AlchemySlot : AutoReferencer<AlchemySlot>
    {
        public TextMeshProUGUI amountText;
        public Image backImage;
        public Image middleImage;
        public Image topImage;

        private Item_Data itemData;
        private Item_Input itemInput;

        private void OnEnable()
        {
            CheckAsserts();
        }

        private void Awake()
        {
            itemData = GetComponentInChildren<Item_Data>();
            itemInput = GetComponentInChildren<Item_Input>();
        }

        private void CheckAsserts()
        {

        }

        /// <summary>
        /// A null item hides the amount and image containers and disables input, but leaves the
        /// previous stack in Item_Data untouched.
        /// </summary>
        public void UpdateUI(Item item, int amount)
        {
            if (item != null)
            {
                amountText.transform.parent.gameObject.SetActive(true);
                backImage.transform.parent.gameObject.SetActive(true);
                itemInput.enabled = true;

                itemData.itemStack.item = item;
                itemData.itemStack.amount = amount;

                backImage.sprite = itemData.itemStack.item.BackSprite;
                backImage.color = Colors.GetChangedAlpha(backImage.color, 1.0f);

                // Missing middle or top layers are hidden by zero alpha rather than by
                // deactivating them, so an old sprite may stay assigned but invisible.
                if (itemData.itemStack.item.MiddleSprite != null)
                {
                    middleImage.sprite = itemData.itemStack.item.MiddleSprite;
                    middleImage.color = itemData.itemStack.item.PotionColor;
                }
                else
                {
                    middleImage.color = Colors.GetChangedAlpha(Color.white, 0.0f);
                }

                if (itemData.itemStack.item.TopSprite != null)
                {
                    topImage.sprite = itemData.itemStack.item.TopSprite;
                    topImage.color = Color.white;
                }
                else
                {
                    topImage.color = Colors.GetChangedAlpha(Color.white, 0.0f);
                }
                UpdateAmountText();
            }
            else
            {
                amountText.transform.parent.gameObject.SetActive(false);
                backImage.transform.parent.gameObject.SetActive(false);
                itemInput.enabled = false;
            }
        }

        public void UpdateAmountText()
        {
            int itemAmount = MasterSingleton<Inventory_Master>.Instance.GetItemAmount(itemData.itemStack.item);
            // A positive amount shows "required / owned", with the required figure in red when it
            // exceeds the owned count; required 3 and owned 2 gives a red 3 / 2. Zero or a
            // negative amount, such as the -1 passed for the crafted-potion slot, shows only the
            // owned count.
            if (itemData.itemStack.amount > 0)
            {
                amountText.text = string.Format("<color={0}> {1}<color=white> / {2}", itemData.itemStack.amount > itemAmount ? "red" : "white", itemData.itemStack.amount, itemAmount);
            }
            else
            {
                amountText.text = itemAmount.ToString();
            }
        }
    }
}
