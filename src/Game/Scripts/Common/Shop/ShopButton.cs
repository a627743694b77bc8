namespace MelteVan
{
    using UnityEngine;
    using UnityEngine.UI;
    using UnityEngine.Events;
    using DoozyUI;
    using TMPro;
    using System;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// One tile in the shop. It is filled either from a ShopItem (category panel) or from an Item
    /// (items panel), and cleared with RemoveListeners before it is reused.
    /// </summary>
    public class ShopButton : MonoBehaviour
    {
        public RectTransform rectTransform;
        public RectTransform notForSale;
        public Image itemImageBack;
        public Image itemImageMiddle;
        public Image itemImageTop;
        public TextMeshProUGUI titleText;
        public TextMeshProUGUI priceText;
        public TextMeshProUGUI notForSaleText;
        public Image lockImage;
        public UIButton uiButton;
        public Button button;

        /// <summary>
        /// Sound to play when player can't buy item because he don't have enough money
        /// </summary>
        public string noMoneySound;

        [HideInInspector]
        public ShopItem shopItem;

        private UnityAction buttonAction;

        //===============================================================

        #region Unity functions

        void Start()
        {
            CheckAsserts();
        }

        private void OnEnable()
        {
            if (Shop_Master.Instance == null)
                return;

            Shop_Master.Instance.EventUpdatePriceColor += UpdatePriceColor;
            // Starts the locked-state loop that repeats every second; see UpdateLockedState.
            UpdateLockedState();
        }

        void OnDisable()
        {
            if (Shop_Master.Instance == null)
                return;

            Shop_Master.Instance.EventUpdatePriceColor -= UpdatePriceColor;
        }

        #endregion

        /// <summary>
        /// Checking if all references are setted
        /// </summary>
        private void CheckAsserts()
        {
            // nothing to check
        }

        /// <summary>
        /// Update button UIs for Shop Panel Categories
        /// </summary>
        /// <param name="aShopItem">Shop item</param>
        public void UpdateUI(ShopItem aShopItem)
        {
            shopItem = aShopItem;
            // Items with a positive id take the Item path. That path keeps this shopItem and
            // overwrites its type, price, currency and notForSale from the item.
            if (aShopItem.item.id > 0)
            {
                UpdateUI(aShopItem.item);
                return;
            }

            // update price UI
            UpdatePriceText();
            UpdateNotForSale();

            // update item name
            string textFormat = "\u001c{0}<br><size=40><sprite={1}> {2}</size>";
            var text = (I2.Loc.LocalizedString) aShopItem.nameTerm;
            // Format arguments: {0} is the localized name, {1} the text sprite index and {2} the
            // amount. Without showAmountInTitle only the name is shown.
            var buttonText = shopItem.showAmountInTitle
                ? string.Format(textFormat, text, shopItem.textSpriteIndex, shopItem.amount)
                : text.ToString();
            titleText.text = buttonText;
            titleText.color = Color.white;

            // update items image (which was setted in the Shop)
            itemImageBack.sprite = aShopItem.sprite;
            itemImageBack.gameObject.SetActive(true);
            itemImageBack.color = Colors.GetChangedAlpha(Color.white, 1);

            // hide unnessesary images
            itemImageMiddle.color = Colors.GetChangedAlpha(Color.white, 0);
            itemImageTop.color = Colors.GetChangedAlpha(Color.white, 0);

            // set button action
            buttonAction = ShowDescriptionWindow;
            // Each UpdateUI call adds a listener. RemoveListeners removes only the one stored in
            // buttonAction.
            uiButton.OnClick.AddListener(buttonAction);
        }

        /// <summary>
        /// Update button UIs for Shop Panel Items
        /// </summary>
        /// <param name="item"></param>
        public void UpdateUI(Item item)
        {
            if (shopItem == null)
                shopItem = new ShopItem();
            shopItem.item = item;
            shopItem.itemType = item.itemType;
            shopItem.price = item.price;
            shopItem.currency = item.currency;

            // Example: with a max item level of 5, an item of level 6 is marked not for sale; an
            // item of level 5 stays for sale.
            shopItem.notForSale = item.level > Settings.gameSettings.GetMaxItemLevel();

            // update price UI
            UpdatePriceText();

            // update item images
            UpdateItemImages();

            UpdateNotForSale();

            UpdateLastEquipmentItemText();

            // update item name
            titleText.text = item.TitleText;
            titleText.color = item.TitleColor;

            // set button action
            buttonAction = ShowDescriptionWindow;
            uiButton.OnClick.AddListener(buttonAction);
            // The only remaining item of a slot cannot be clicked.
            uiButton.Interactable = !IsLastEquipmentItem();
        }

        /// <summary>
        /// Toggle UI button in locked state or not.
        /// Locked in this case means, button is not interactable and shows small text over itself
        /// </summary>
        /// <param name="locked">Lock state</param>
        private void ToggleButtonLockedState(bool locked)
        {
            if (locked)
            {
                // don't change anything if button is already locked
                if (notForSale.gameObject.activeSelf)
                    return;

                uiButton.Interactable = false;

                notForSale.gameObject.SetActive(true);
                notForSaleText.text = "Cooldown";
                return;
            }

            notForSale.gameObject.SetActive(false);
            uiButton.Interactable = true;
        }

        /// <summary>
        /// Update uiButton when item level is locked or unlocked.
        /// </summary>
        private void UpdateNotForSale()
        {
            if (shopItem.notForSale)
            {
                notForSale.gameObject.SetActive(true);
            }
            else
                notForSale.gameObject.SetActive(false);
        }

        /// <summary>
        /// Update not for sale image and show it if the item is the last item of it's type. "Last" means only item available.
        /// </summary>
        private void UpdateLastEquipmentItemText()
        {
            if (IsLastEquipmentItem())
                notForSale.gameObject.SetActive(true);
        }

        /// <summary>
        /// Checks if item is the only one left of it's type.
        /// </summary>
        /// <returns>True - only one, False - there are other items.</returns>
        private bool IsLastEquipmentItem()
        {
            // Only equipment counts. For any other type, or when the slot has no items, the result
            // is false.
            if (shopItem.item == null || shopItem.item.itemType != ItemTypes.Equipment)
                return false;
            Item[] items = Inventory_Master.Instance.GetItemsBySlot(shopItem.item.slotType);
            if (items.Length == 0)
                return false;
            // Compares only against the first item returned for the slot, by level.
            return items[0].level == shopItem.item.level;
        }

        /// <summary>
        /// Updates the item images by textures from ShopItem.
        /// </summary>
        private void UpdateItemImages()
        {
            itemImageBack.sprite = shopItem.item.BackSprite;
            itemImageBack.color = Colors.GetChangedAlpha(itemImageBack.color, 1);

            // Layers without a sprite are made fully transparent instead of being deactivated.
            if (shopItem.item.MiddleSprite != null)
            {
                itemImageMiddle.sprite = shopItem.item.MiddleSprite;
                itemImageMiddle.color = shopItem.item.PotionColor;
            }
            else
                itemImageMiddle.color = Colors.GetChangedAlpha(Color.white, 0);

            if (shopItem.item.TopSprite != null)
            {
                itemImageTop.sprite = shopItem.item.TopSprite;
                itemImageTop.color = Color.white;
            }
            else
                itemImageTop.color = Colors.GetChangedAlpha(Color.white, 0);
        }

        /// <summary>
        /// Update price of the product text and show it if the product is for sale.
        /// </summary>
        private void UpdatePriceText()
        {
            switch (shopItem.itemType)
            {
                case ItemTypes.Scroll:
                case ItemTypes.Gold:
                    // Scroll and Gold show sprite 2, while Equipment, Potion and Ingredient show
                    // sprite 1. Other types fall back to PriceString, which asks the store for
                    // real-money items.
                    priceText.text = string.Format("{0}<sprite=2>", shopItem.price);
                    break;
                case ItemTypes.Equipment:
                case ItemTypes.Potion:
                case ItemTypes.Ingredient:
                    priceText.text = string.Format("{0}<sprite=1>", shopItem.price);
                    break;
                default:
                    priceText.text = shopItem.PriceString;
                    break;
            }

            // A price of zero or less hides the whole price container, the text's parent.
            priceText.transform.parent.gameObject.SetActive(shopItem.price > 0);

            UpdatePriceColor();
        }

        /// <summary>
        /// Triggers description window to show.
        /// </summary>
        private void ShowDescriptionWindow()
        {
            // Crystals are bought straight away, with no description window and no analytics
            // event.
            if (shopItem.itemType == ItemTypes.Crystals)
            {
                Shop_Master.Instance.CallEventBuyItem(shopItem);
                return;
            }
            Shop_Master.Instance.CallEventShowItemDescription(shopItem, () =>
            {
                SendAnalyticEvent(shopItem);
                Shop_Master.Instance.CallEventBuyItem(shopItem);
            }, DescriptionButton.Buy);
        }

        /// <summary>
        /// Send which item player has bought
        /// </summary>
        private void SendAnalyticEvent(ShopItem sItem)
        {
            var eventData = new System.Collections.Generic.Dictionary<string, object>
            {
                { "item_type", sItem.itemType },
                { "currency", sItem.currency },
                { "price", sItem.price },
                { "item_slug", sItem.item.slug }
            };
            Analytics_Master.Instance.CallEventSendAnalyticsEvent("item_acquired", eventData);
        }

        /// <summary>
        /// Checking if this is Video reward and it's CD
        /// </summary>
        /// <returns></returns>
        private bool IsRewardedVideoInCooldown()
        {
            return shopItem.isRewardedItem && shopItem.currency == Currencies.RewardedVideo &&
                   !IntegrationManager_Master.RewardedVideoReady;
        }

        /// <summary>
        /// Changes the item price color.
        /// </summary>
        public void UpdatePriceColor()
        {
            // Can fire through EventUpdatePriceColor after RemoveListeners has cleared shopItem.
            if (shopItem == null)
                return;
            switch (shopItem.currency)
            {
                case Currencies.Gold:
                    // Red only when the price is strictly greater than the balance: price 100 with
                    // 100 gold shows green, and price 101 shows red. Not-for-sale items are always
                    // red.
                    priceText.color = shopItem.price > GameState.saveData.goldQuantity || shopItem.notForSale
                        ? Color.red
                        : Colors.green;
                    break;
                case Currencies.Crystal:
                    priceText.color = shopItem.price > GameState.saveData.crystalsQuantity || shopItem.notForSale
                        ? Color.red
                        : Colors.green;
                    break;
                // Other currencies, such as real money or rewarded video, are always green.
                default:
                    priceText.color = Colors.green;
                    break;
            }
        }

        /// <summary>
        /// Removing any listeners from the UIButton
        /// </summary>
        public void RemoveListeners()
        {
            // Clearing shopItem also stops the one-second locked-state loop on its next tick.
            shopItem = null;
            if (buttonAction != null) uiButton.OnClick.RemoveListener(buttonAction);
        }

        private System.Collections.IEnumerator UpdateLockedStateEverySecond()
        {
            yield return new WaitForSecondsRealtime(1);
            UpdateLockedState();
        }

        /// <summary>
        /// Updates UI button locked/unlocked state depending on current state.
        /// </summary>
        private void UpdateLockedState()
        {
            // Coroutines keep running while the component is disabled but its GameObject is
            // active. This check ends the loop in that case.
            if (!enabled)
                return;
            
            if (shopItem == null)
                return;
            if (shopItem.isRewardedItem && shopItem.currency == Currencies.RewardedVideo)
            {
                ToggleButtonLockedState(!IntegrationManager_Master.RewardedVideoReady);
            }

            // The coroutine calls back here after one real-time second, so the loop repeats until
            // the component is disabled or shopItem is null.
            StartCoroutine(UpdateLockedStateEverySecond());
        }
    }


    /// <summary>
    /// Class which represents single item in Shop assets.
    /// Used only in Shop.
    /// </summary>
    [Serializable]
    public class ShopItem
    {
        /// <summary>
        /// Item type group (e.g. Equipment, Potions, etc)
        /// </summary>
        public ItemTypes itemType;

        /// <summary>
        /// Item title locaization term
        /// </summary>
        public string nameTerm;

        /// <summary>
        /// Currency type for item
        /// </summary>
        public Currencies currency;

        /// <summary>
        /// Item price
        /// </summary>
        public int price;

        /// <summary>
        /// Amount of items you will get
        /// </summary>
        public int amount;
        public bool showAmountInTitle = true;

        /// <summary>
        /// Google in-app product id
        /// </summary>
        public string googleProductId;

        public Sprite sprite;

        public int textSpriteIndex;

        public bool notForSale;

        /// <summary>
        /// Item generated by this ShopItem
        /// </summary>
        [HideInInspector]
        public Item item;

        public bool isRewardedItem;

        List<Item> database;

        /// <summary>
        /// Real money currency price string for IAP purchasing
        /// </summary>
        public string PriceString
        {
            get
            {
                if (currency == Currencies.RealMoney)
                {
                    if (Shop_IAP.m_StoreController != null)
                    {
                        // Example: a localizedPrice of 4.5 with code "EUR" gives "4.50 EUR".
                        string priceString = string.Format("{0:#0.00} {1}",
                            Shop_IAP.m_StoreController.products.WithID(googleProductId).metadata.localizedPrice,
                            Shop_IAP.m_StoreController.products.WithID(googleProductId).metadata.isoCurrencyCode);
                        return priceString;
                    }
                    else
                    {
                        Debug.LogWarning("Shop_IAP.m_StoreController not initialized.");
                        // Returned when the store controller is not initialized yet, so callers
                        // always get a string.
                        return "0.00";
                    }
                }

                return price.ToString();
            }
        }

        #region Methods

        /// <summary>
        /// Fetching of item by ID from game database
        /// </summary>
        /// <param name="id">Item product ID</param>
        /// <returns>Looked up item</returns>
        private Item FetchItemByID(int id)
        {
            // Ids of zero or less return a fresh Item without touching the database.
            if (id <= 0)
                return new Item();

            // The parsed list is cached after the first load. Single throws if no item, or more
            // than one item, has the id.
            if (database != null && database.Count > 0)
                return database.Single(i => i.id == id);

            database = new List<Item>();
            var path = Application.streamingAssetsPath + "/items.json";
            string databaseContent = System.IO.File.ReadAllText(path);

            database = JsonHelper.FromJson<Item>(databaseContent).ToList();
            return database.Single(i => i.id == id);
        }

        #endregion
    }
}
