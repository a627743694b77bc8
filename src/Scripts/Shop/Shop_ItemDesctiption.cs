/*
 * Fills in and shows the item description window when Shop_Master raises EventShowItemDescription.
 * The window takes its texts and images from the ShopItem and shows the price with an icon for its
 * currency. The second button is wired either to open the gold or crystal shop, when the item is
 * unaffordable or not for sale, or to run the action passed in by the caller. Window references
 * are resolved in Start but the subscription is made in OnEnable, so the event must not fire
 * before Start has run.
 */
using DG.Tweening;
using DoozyUI;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

namespace MelteVan {
    public class Shop_ItemDesctiption : MonoBehaviour
    {
        ItemDescrWindowRefs itemDescrWindowRefs;

        void OnEnable()
        {
            MasterSingleton<Shop_Master>.Instance.EventShowItemDescription += ShowDescriptionWindow;
        }

        void OnDisable()
        {
            if (MasterSingleton<Shop_Master>.Instance == null)
                return;

            MasterSingleton<Shop_Master>.Instance.EventShowItemDescription -= ShowDescriptionWindow;
        }

        void Start()
        {
            SetInitialReferences();
        }

        void SetInitialReferences()
        {
            itemDescrWindowRefs = SceneReferences.GetReference<ItemDescrWindowRefs>();
            itemDescrUIElement = itemDescrWindowRefs.GetComponent<UIElement>();
        }

        private UIElement itemDescrUIElement;
        /// <summary>
        /// Only button2 is used: button1 is hidden, both buttons lose their old listeners, and
        /// button2 gets its text, sound, colour and one new listener.
        /// </summary>
        void ShowDescriptionWindow(ShopItem shopItem, UnityAction buttonEvent, DescriptionButton descriptionButton){
            itemDescrWindowRefs.button1.gameObject.SetActive(false);
            itemDescrWindowRefs.button2.gameObject.SetActive(true);
            UpdateTexts(shopItem);
            itemDescrWindowRefs.itemImages.UpdateImages(shopItem);

            bool showPrice = true;
            // The price row starts visible; the currency chain below shows the matching icon,
            // hides only the icon for real money, and hides the whole row for any other currency.
            itemDescrWindowRefs.priceText.transform.parent.gameObject.SetActive(showPrice);
            itemDescrWindowRefs.coinImage.gameObject.SetActive(showPrice);
            itemDescrWindowRefs.priceText.color = Colors.green;
            itemDescrWindowRefs.priceText.text = shopItem.PriceString;

            if (shopItem.currency == Currencies.Gold)
                itemDescrWindowRefs.coinImage.sprite = Settings.spriteLibrary.coinImage;
            else if (shopItem.currency == Currencies.Crystal)
                itemDescrWindowRefs.coinImage.sprite = Settings.spriteLibrary.crystalImage;
            else if (shopItem.currency == Currencies.RealMoney)
                itemDescrWindowRefs.coinImage.gameObject.SetActive(false);
            else
            {
                itemDescrWindowRefs.priceText.transform.parent.gameObject.SetActive(false);
                itemDescrWindowRefs.coinImage.gameObject.SetActive(false);
            }

			// The balance is picked by item type, not by the currency field. Scrolls and gold are
			// measured against crystals, and equipment, potions and ingredients against gold. The
			// value -1 (crystals and unlisted types) skips the affordability test below.
			int coins = -1;
			switch (shopItem.itemType) {
			case ItemTypes.Scroll:
			case ItemTypes.Gold:
				coins = GameState.saveData.crystalsQuantity;
				break;
			case ItemTypes.Equipment:
			case ItemTypes.Potion:
			case ItemTypes.Ingredient:
				coins = GameState.saveData.goldQuantity;
				break;
			case ItemTypes.Crystals:
				break;
			}
            
            // Listeners from the previously shown item would otherwise stay attached and fire on
            // the next click.
            itemDescrWindowRefs.button1.onClick.RemoveAllListeners();
            itemDescrWindowRefs.button2.onClick.RemoveAllListeners();

            // This sets the default label; the unaffordable branch below may replace it with a
            // buy-currency label.
            UpdateButton2Text(shopItem, descriptionButton);

            itemDescrWindowRefs.uiButton2.onClickSound = "ButtonClick";
            itemDescrWindowRefs.button2Top.color = Colors.green;

            // For example, equipment priced 120 with 100 gold gives 120 > 100 and 100 > -1, so the
            // button opens the gold shop. Free purchases make only the price test false, while
            // notForSale always takes this branch.
            if ((shopItem.price > coins && coins > -1 && !Settings.gameSettings.freePurchases) || shopItem.notForSale){
                
                itemDescrWindowRefs.button2Top.color = Colors.green;
                itemDescrWindowRefs.button2.onClick.AddListener(()=> ShowShop(shopItem));

                // For currencies other than gold or crystals, the label from UpdateButton2Text
                // stays and ShowShop raises nothing.
                if (shopItem.currency == Currencies.Gold)
                    itemDescrWindowRefs.button2Text.text = I2.Loc.ScriptLocalization.Buttons.BuyGold;
                else if (shopItem.currency == Currencies.Crystal)
                    itemDescrWindowRefs.button2Text.text = I2.Loc.ScriptLocalization.Buttons.BuyCrystals;
            }
            else
            {
                // Gold and crystal purchases get their own click sound; every other currency keeps
                // "ButtonClick".
                if (shopItem.currency == Currencies.Gold)
                    itemDescrWindowRefs.uiButton2.onClickSound = "BuyGold";
                else if (shopItem.currency == Currencies.Crystal)
                    itemDescrWindowRefs.uiButton2.onClickSound = "CrystalsSound";

                itemDescrWindowRefs.button2.onClick.AddListener(buttonEvent);
            }

            StaticFunctions.AddNavigationHistory(itemDescrUIElement);
            UIManager.ShowUiElement(itemDescrUIElement.elementName, itemDescrUIElement.elementCategory, false);
        }

        void ShowShop(ShopItem shopItem)
        {
            // The shop-show event is raised one frame after the click rather than inside the click
            // handler.
            StartCoroutine(ShowShopInTheNextFrame(shopItem));
        }

        IEnumerator ShowShopInTheNextFrame(ShopItem shopItem)
        {
            yield return null;
            //go to the shop window
            if (shopItem.currency == Currencies.Gold)
                MasterSingleton<Shop_Master>.Instance.CallEventShowGoldShop();
            else if (shopItem.currency == Currencies.Crystal)
                MasterSingleton<Shop_Master>.Instance.CallEventShowCrystalsShop();
        }

        /// <summary>
        /// Starts with Close. For a rewarded item, an Ok button gives Close (the inner test for Buy
        /// cannot be true there). Otherwise a rewarded item gets the view-ads label for
        /// RewardedVideo and the offerwall label for any other currency. A non-rewarded item always
        /// gets Buy.
        /// </summary>
        private void UpdateButton2Text(ShopItem shopItem, DescriptionButton descriptionButton)
        {
            itemDescrWindowRefs.button2Text.text = I2.Loc.ScriptLocalization.Buttons.Close;

            if (shopItem.isRewardedItem)
            {
                if (descriptionButton == DescriptionButton.Ok)
                {
                    itemDescrWindowRefs.button2Text.text = descriptionButton == DescriptionButton.Buy ?
                        I2.Loc.ScriptLocalization.Buttons.ButtonViewAds : I2.Loc.ScriptLocalization.Buttons.Close;
                    return;
                }

                itemDescrWindowRefs.button2Text.text = shopItem.currency == Currencies.RewardedVideo ?
                    I2.Loc.ScriptLocalization.Buttons.ButtonViewAds : I2.Loc.ScriptLocalization.Buttons.ButtonOfferwall;
            }
            else
            {
                itemDescrWindowRefs.button2Text.text = I2.Loc.ScriptLocalization.Buttons.Buy;
            }
        }

        /// <summary>
        /// Uses one of two layouts. An attached item with id &gt; -1 shows its own title, level and
        /// texts: equipment shows features and bonus, and other types show the description.
        /// Anything else shows the name term, an optional amount line, and hides the images.
        /// </summary>
        private void UpdateTexts(ShopItem shopItem)
        {
            if (shopItem.item != null && shopItem.item.id > -1){
                itemDescrWindowRefs.titleText.text = shopItem.item.TitleText;
                itemDescrWindowRefs.titleText.color = shopItem.item.TitleColor;
                itemDescrWindowRefs.levelText.text = shopItem.item.LevelText;
				itemDescrWindowRefs.levelText.gameObject.SetActive(shopItem.item.itemType == ItemTypes.Equipment);

				if (shopItem.item.itemType != ItemTypes.Equipment)
                {
                    itemDescrWindowRefs.descriptionText.text = shopItem.item.DescriptionText;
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
                    itemDescrWindowRefs.feature1Text.text = shopItem.item.Feature1Text;
                    itemDescrWindowRefs.feature2Text.text = shopItem.item.Feature2Text;
                    itemDescrWindowRefs.bonusText.text = shopItem.item.BonusText;
                }
            }
            else
            {
                // The term is wrapped in an I2 LocalizedString, whose ToString gives the text for
                // that term.
                I2.Loc.LocalizedString nameTerm = shopItem.nameTerm;
                itemDescrWindowRefs.titleText.text = nameTerm.ToString();
                //show amount
                string spriteDescriptionFormat = "<align=\"center\"><size=75><sprite={0}> {1}";
                // With textSpriteIndex 2 and amount 500 this yields the TextMeshPro markup
                // "<align="center"><size=75><sprite=2> 500"; otherwise the description is empty.
                var description = shopItem.showAmountInTitle == true
                    ? string.Format(spriteDescriptionFormat, shopItem.textSpriteIndex, shopItem.amount)
                    : string.Empty;

                itemDescrWindowRefs.descriptionText.text = description;
                itemDescrWindowRefs.levelText.text = string.Empty;
                itemDescrWindowRefs.bonusText.text = string.Empty;
                itemDescrWindowRefs.titleText.text = nameTerm.ToString();

                itemDescrWindowRefs.itemImages.HideImages();

                itemDescrWindowRefs.feature1Text.text = string.Empty;
                itemDescrWindowRefs.feature2Text.text = string.Empty;
            }
        }
    }
}
