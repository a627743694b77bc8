/*
 * Fills one inventory slot in the sell UI from an Item. UpdateUI copies the item's title, colour
 * and up to three layered sprites into the images. It reads the owned count from the inventory
 * singleton and hooks the caller's action to the child DoozyUI button. A click runs that action
 * and then redraws the count text from the stored amount field.
 */
using I2.Loc;
using DoozyUI;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace MelteVan
{
    public class SlotButton : AutoReferencer<SlotButton>
    {
        public Image itemImageBack;
        public Image itemImageMiddle;
        public Image itemImageTop;
        public TextMeshProUGUI itemNameText;
        public TextMeshProUGUI amountText;
        public Localize titleTextLocalize;
        DoozyUI.UIButton uiButton;

        /// <summary>
        /// Set by UpdateUI and used later by GetItemInventoryCount, so UpdateUI must run before any
        /// count lookup.
        /// </summary>
        [HideInInspector] public Item item;
        /// <summary>
        /// Only refreshed from the inventory inside UpdateUI; OnButtonClick redraws this value
        /// without re-reading it, so the action has to change it for the text to update.
        /// </summary>
        [HideInInspector] public int amount;
        
        void Awake()
        {
            SetInitialReferences();
            CheckAsserts();
        }

        void SetInitialReferences()
        {
            uiButton = GetComponentInChildren<DoozyUI.UIButton>();
        }

        void CheckAsserts()
        {
        }

        public void UpdateUI(Item _item, UnityAction action)
        {
            item = _item;
            itemNameText.text = item.TitleText;
            itemNameText.color = item.TitleColor;
            itemImageBack.sprite = item.BackSprite;
            // Keeps the image's RGB but forces full opacity.
            itemImageBack.color = Colors.GetChangedAlpha(itemImageBack.color, 1);
            
            // Missing middle or top sprites are hidden with transparent white rather than by
            // disabling the Image, so layout stays intact.
            if (item.MiddleSprite != null)
            {
                itemImageMiddle.sprite = item.MiddleSprite;
                // The middle layer is tinted with the item's potion colour instead of plain white.
                itemImageMiddle.color = item.PotionColor;
            }
            else
            {
                itemImageMiddle.color = Colors.GetChangedAlpha(Color.white, 0);
            }

            if (item.TopSprite != null)
            {
                itemImageTop.sprite = item.TopSprite;
                itemImageTop.color = Color.white;
            }
            else
            {
                itemImageTop.color = Colors.GetChangedAlpha(Color.white, 0);
            }

            amount = GetItemInventoryCount();
            UpdateAmountText();
            uiButton.OnClick.AddListener(() => OnButtonClick(action));
        }

        public void OnButtonClick(UnityAction action)
        {
            action.Invoke();
            UpdateAmountText();
        }

        public void UpdateAmountText()
        {
            // Uses TextMeshPro rich text, e.g. amount 0 gives "<color=red>0" and amount 3 gives
            // "<color=white>3".
            amountText.text = $"<color={(amount <= 0 ? "red" : "white")}>{amount}";
        }

        int GetItemInventoryCount()
        {
            return MasterSingleton<Inventory_Master>.Instance.GetItemAmount(item);
        }
        
        public void SelectRecipe()
        {
        }

        public void RemoveListeners()
        {
        }
    }
}
