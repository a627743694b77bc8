/*
 * Acts as the shop's single event hub. Shop components subscribe to its events, and any code
 * raises them through the matching CallEvent methods. Each method raises its event only when there
 * is at least one subscriber. Handlers run at once, in the caller's call stack, in the order they
 * subscribed.
 */
using System;
using UnityEngine.Events;
using MelteVan.Analytics;

namespace MelteVan {
    public class Shop_Master : MasterSingleton<Shop_Master>
    {
        public event Action EventUpdatePriceColor;
        public event Action EventClearCategoryContent;  //delete category content 4
        public event Action EventShopWindowsClosed;     //close all shop windows 5
        public event Action EventShowMainShop;          //show shop 6
        public event Action EventPurchaseSuccess;
        /// <summary>
        /// The Action argument is a callback handed to the opened window; the gold shop listener
        /// runs it after its window closes, and it defaults to null.
        /// </summary>
        public event Action<Action> EventShowCrystalsShop;
        public event Action<Action> EventShowGoldShop;
        public event Action<ShopCategories> EventChangeShopCategory;
        public event Action<ShopItem> EventBuyItem;
        public event Action<ShopItem> EventAnimateBoughtItem;
        /// <summary>
        /// The button action is a UnityAction because the description window adds it directly as a
        /// button onClick listener.
        /// </summary>
        public event Action<ShopItem, UnityAction, DescriptionButton> EventShowItemDescription;
        /// <summary>
        /// Carries a store product id and the callback to run once that purchase succeeds.
        /// </summary>
        public event Action<string, Action> EventBuyProductByID;
        public event Action<string, Action> EventRestorePurchases;

        public void CallEventUpdatePriceColor()
        {
            EventUpdatePriceColor?.Invoke();
        }

        public void CallEventClearCategoryContent()
        {
            EventClearCategoryContent?.Invoke();
        }

        public void CallEventShopWindowsClosed()
        {
            EventShopWindowsClosed?.Invoke();
        }        

        public void CallEventShowMainShop()
        {
            EventShowMainShop?.Invoke();
        }   
        
        public void CallEventPurchaseSuccess()
        {
            EventPurchaseSuccess?.Invoke();
        }

        public void CallEventShowCrystalsShop(Action action = null)
        {
            EventShowCrystalsShop?.Invoke(action);
        }

        public void CallEventShowGoldShop(Action action = null)
        {
            EventShowGoldShop?.Invoke(action);
        }

        public void CallEventChangeShopCategory(ShopCategories shopCategory)
        {
            EventChangeShopCategory?.Invoke(shopCategory);
        }

        public void CallEventBuyItem(ShopItem shopItem)
        {
            EventBuyItem?.Invoke(shopItem);
        }

        public void CallEventAnimateBoughtItem(ShopItem shopItem)
        {
            EventAnimateBoughtItem?.Invoke(shopItem);
        }

        public void CallEventShowItemDescription(ShopItem shopItem, UnityAction buttonEvent, DescriptionButton descriptionButton)
        {
            EventShowItemDescription?.Invoke(shopItem, buttonEvent, descriptionButton);
        }

        public void CallEventBuyProductByID(string productID, Action successCallback)
        {
            EventBuyProductByID?.Invoke(productID, successCallback);
        }
        /// <summary>
        /// Shop_IAP's restore handler ignores the product id and checks only "remove_ads".
        /// </summary>
        public void CallEventRestorePurchases(string productID, Action successCallback)
        {
            EventRestorePurchases?.Invoke(productID, successCallback);
        }
    }
}
