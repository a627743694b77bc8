/*
 * Fills and opens the item description window whenever the inventory master asks to show an item.
 * Each request rewrites the whole window: button listeners are cleared, the close button is
 * styled, and an optional sell button is wired to the caller's action. Text fields are switched
 * between the plain description for non-equipment and the feature and bonus lines for equipment.
 * The window element is recorded in navigation history and then shown through the UI manager.
 * References are resolved in Start, after the event subscription made in OnEnable.
 */
using DoozyUI;
using I2.Loc;
using UnityEngine;

namespace MelteVan
{
    /// <summary>
    /// Show and hide item description window
    /// </summary>
    public class Inventory_ItemDesctiption : MonoBehaviour
    {
        //The UI description refrences
        private ItemDescrWindowRefs itemDescrWindowRefs;

        //Ui Element refrence
        private UIElement itemDescrUIElement;

        private void OnEnable()
        {
            MasterSingleton<Inventory_Master>.Instance.EventShowItemDescription += ShowDescriptionWindow;
        }

        private void OnDisable()
        {
            if (MasterSingleton<Inventory_Master>.Instance == null)
            {
                return;
            }

            MasterSingleton<Inventory_Master>.Instance.EventShowItemDescription -= ShowDescriptionWindow;
        }

        private void Start()
        {
            SetInitialReferences();
        }

        private void SetInitialReferences()
        {
            itemDescrWindowRefs = SceneReferences.GetReference<ItemDescrWindowRefs>();

            itemDescrUIElement = itemDescrWindowRefs.GetComponent<UIElement>();
        }

        /// <summary>
        /// Updates all the labels based on the respective item data
        /// </summary>
        private void ShowDescriptionWindow(Item item, UnityEngine.Events.UnityAction buttonEvent, DescriptionButton descriptionButton)
        {
            //Remove button listener
            itemDescrWindowRefs.button1.onClick.RemoveAllListeners();
            // Clearing both buttons first stops listeners from earlier items piling up, since the
            // same window is reused for every item.
            itemDescrWindowRefs.button2.onClick.RemoveAllListeners();

            //Button close
            itemDescrWindowRefs.button2Top.color = Colors.green;
            // The second button is always labelled Close; no listener is added to it here.
            itemDescrWindowRefs.button2Text.text = ScriptLocalization.Buttons.Close;
            itemDescrWindowRefs.uiButton2.onClickSound = "ButtonClick";

            //Button sell
            if (descriptionButton == DescriptionButton.Sell && item.price > 0)
            {
                itemDescrWindowRefs.button1Top.color = Colors.orange;
                itemDescrWindowRefs.button1Text.text = ScriptLocalization.Buttons.Sell;
                // The caller supplies the sell action; this class only attaches it.
                itemDescrWindowRefs.button1.onClick.AddListener(buttonEvent);
                itemDescrWindowRefs.uiButton1.onClickSound =
                    item.currency == Currencies.Gold ? "BuyGold" : "CrystalsSound";
            }

            // Shown only when selling was requested and the item has a price, which matches the
            // branch above that wires the listener.
            itemDescrWindowRefs.button1.gameObject.SetActive(descriptionButton == DescriptionButton.Sell && item.price > 0);

            itemDescrWindowRefs.titleText.text = item.TitleText;
            itemDescrWindowRefs.titleText.color = item.TitleColor;
            itemDescrWindowRefs.levelText.text = item.LevelText;
            // The level line is visible only for equipment.
            itemDescrWindowRefs.levelText.gameObject.SetActive(item.itemType == ItemTypes.Equipment);

            if (item.itemType != ItemTypes.Equipment)
            {
                itemDescrWindowRefs.descriptionText.text = item.DescriptionText;
                itemDescrWindowRefs.descriptionText.gameObject.SetActive(true);
                itemDescrWindowRefs.feature1Text.gameObject.SetActive(false);
                itemDescrWindowRefs.feature2Text.gameObject.SetActive(false);
                itemDescrWindowRefs.bonusText.gameObject.SetActive(false);
            }
            else
            {
                itemDescrWindowRefs.descriptionText.gameObject.SetActive(false);
                itemDescrWindowRefs.feature1Text.gameObject.SetActive(true);
                itemDescrWindowRefs.feature2Text.gameObject.SetActive(true);
                itemDescrWindowRefs.bonusText.gameObject.SetActive(true);

                itemDescrWindowRefs.feature1Text.text = item.Feature1Text;
                itemDescrWindowRefs.feature2Text.text = item.Feature2Text;
                itemDescrWindowRefs.bonusText.text = item.BonusText;
            }

            itemDescrWindowRefs.itemImages.UpdateImages(item);

            itemDescrWindowRefs.priceText.color = Colors.orange;
            // Half the price is displayed using integer division, so a price of 15 shows 7.
            itemDescrWindowRefs.priceText.text = (item.price / 2).ToString();
            itemDescrWindowRefs.coinImage.sprite = item.CurrencySprite;

            // The price row is hidden for equipment and for free items, even when the sell button
            // is visible.
            bool isShowPrice = item.price > 0 && item.itemType != ItemTypes.Equipment;
            itemDescrWindowRefs.coinImage.gameObject.SetActive(isShowPrice);
            itemDescrWindowRefs.priceText.transform.parent.gameObject.SetActive(isShowPrice);

            // Recorded in history before the element is shown.
            StaticFunctions.AddNavigationHistory(itemDescrUIElement);

            UIManager.ShowUiElement(itemDescrUIElement.elementName, itemDescrUIElement.elementCategory, false);
        }
    }
}
