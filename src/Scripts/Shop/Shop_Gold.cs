/*
 * Shows gold packs for sale and sells them for crystals, in two places: a standalone resource shop
 * window and the main shop's content grid when the Gold category is chosen. OnEnable resolves the
 * scene window references and subscribes to Shop_Master's buy, category-change and show-gold-shop
 * events; OnDisable removes those subscriptions. Opening the resource window attaches a single
 * listener to the window's out-animation-finish event. When the window finishes closing, that
 * listener detaches itself, clears the spawned buttons and then runs the caller's callback.
 * Opening the window again replaces any pending listener, so callbacks from earlier opens never
 * pile up.
 */
using BayatGames.SaveGameFree;
using System;
using System.Collections.Generic;
using DoozyUI;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace MelteVan {
    public class Shop_Gold : MonoBehaviour
    {
        /// <summary>
        /// Only packs not flagged notForSale get a button, in array order, in both the resource
        /// window and the main shop grid.
        /// </summary>
        public ShopItem[] goldPacks;

        ResourceShopWindowRefs resourceShopWindowRefs;
        ShopWindowRefs shopWindowRefs;

        /// <summary>
        /// Clears the resource window grid first, so repeated calls rebuild the list instead of
        /// appending to it.
        /// </summary>
        public void FillGridContent()
        {
            ClearCategoryContent();
            GameObject buttonPrefab = MasterSingleton<PrefabContainer>.Instance.GetPrefab(PrefabNames.ShopButton);

            foreach (ShopItem item in goldPacks)
            {
                if (!item.notForSale)
                {
                    var button = buttonPrefab.Spawn(resourceShopWindowRefs.buttonsGrid.transform);
                    button.transform.localScale = Vector3.one;
                    // The button name uses the part of the term after the first '/', so
                    // "Shop/Small" gives "ButtonBuy Small"; a term without '/' makes the index out
                    // of range and throws.
                    button.name = "ButtonBuy " + item.nameTerm.Split('/')[1];
                    button.GetComponent<ShopButton>().UpdateUI(item);
                }
            }
        }

        void OnEnable()
        {
            // References are resolved before subscribing because the handlers below read
            // resourceShopWindowRefs and resourceShopUIElement as soon as the events fire.
            SetInitialReferences();
            MasterSingleton<Shop_Master>.Instance.EventBuyItem += BuyGold;
            MasterSingleton<Shop_Master>.Instance.EventChangeShopCategory += FillCategoryContent;
            MasterSingleton<Shop_Master>.Instance.EventShowGoldShop += ShowGoldShopWindow;
        }

        void OnDisable()
        {
            // Shop_Master may already be gone during teardown; there is then nothing to
            // unsubscribe from.
            if (MasterSingleton<Shop_Master>.Instance == null)
                return;
            
            MasterSingleton<Shop_Master>.Instance.EventBuyItem -= BuyGold;
            MasterSingleton<Shop_Master>.Instance.EventChangeShopCategory -= FillCategoryContent;
            MasterSingleton<Shop_Master>.Instance.EventShowGoldShop -= ShowGoldShopWindow;
        }

	    void SetInitialReferences()
        {
            resourceShopWindowRefs = SceneReferences.GetReference<ResourceShopWindowRefs>();
            shopWindowRefs = SceneReferences.GetReference<ShopWindowRefs>();
            resourceShopUIElement = resourceShopWindowRefs.GetComponent<UIElement>();
        }

        private UIElement resourceShopUIElement;
        private UnityAction afterCloseAction;
        /// <summary>
        /// Sets the title and fills the grid, attaches the close listener and then shows the
        /// window; buttonEvent is held by the listener and runs only after the window's out
        /// animations finish.
        /// </summary>
        public void ShowGoldShopWindow(Action buttonEvent)
        {
            resourceShopWindowRefs.windowTitleText.text = I2.Loc.ScriptLocalization.Shop.NeedGold;
            FillGridContent();
            
            // Dropping the previous listener means that only the callback from the latest open
            // runs on close.
            if (afterCloseAction != null)
                resourceShopUIElement.OnOutAnimationsFinish.RemoveListener(afterCloseAction);
            afterCloseAction = () => { AfterCloseEvent(buttonEvent); };
            resourceShopUIElement.OnOutAnimationsFinish.AddListener(afterCloseAction);
            StaticFunctions.AddNavigationHistory(resourceShopUIElement);
            UIManager.ShowUiElement(resourceShopUIElement.elementName, resourceShopUIElement.elementCategory);
        }

        /// <summary>
        /// This one-shot listener removes itself and clears the field, so the next
        /// ShowGoldShopWindow starts with no listener attached.
        /// </summary>
        void AfterCloseEvent(Action buttonEvent)
        {
            resourceShopUIElement.OnOutAnimationsFinish.RemoveListener(afterCloseAction);
            afterCloseAction = null;
            
            // The buttons are cleared before the callback runs, so the callback sees an empty
            // grid.
            ClearCategoryContent();
            buttonEvent?.Invoke();
        }

        void ClearCategoryContent()
        {
            // Buttons are gathered first and recycled after the loop, keeping the child list
            // unchanged while it is enumerated.
            List<GameObject> recycleChildren = new List<GameObject>();

            foreach (Transform child in resourceShopWindowRefs.buttonsGrid.gameObject.transform)
            {
                // Every child of the grid is expected to carry a ShopButton; its listeners are
                // removed before the object is recycled.
                child.GetComponent<ShopButton>().RemoveListeners();
                recycleChildren.Add(child.gameObject);
            }

            recycleChildren.ForEach(child => child.Recycle());
        }

        /// <summary>
        /// EventBuyItem is raised for every item type, so this handler returns unless the item is
        /// gold. With 40 crystals and a price of 50, nothing happens unless freePurchases is set.
        /// </summary>
        void BuyGold(ShopItem shopItem)
        {
            if (shopItem.itemType != ItemTypes.Gold)
                return;

            if (GameState.saveData.crystalsQuantity >= shopItem.price || Settings.gameSettings.freePurchases)
            {
                // Gold is added first; crystals are deducted only when purchases are not free, and
                // then every price label is asked to recolour against the new balances.
                MasterSingleton<Inventory_Master>.Instance.CallEventIncreaseGold(shopItem.amount);
                
                if (!Settings.gameSettings.freePurchases)
                    MasterSingleton<Inventory_Master>.Instance.CallEventDeductCrystals(shopItem.price);

                MasterSingleton<Shop_Master>.Instance.CallEventUpdatePriceColor();
            }
        }

        /// <summary>
        /// Fills the main shop grid, not the resource window. It first asks every listener to clear
        /// the category content, then spawns unsold packs with their price colours updated.
        /// </summary>
        public void FillCategoryContent(ShopCategories shopCategory)
        {
            if (shopCategory != ShopCategories.Gold)
                return;

            MasterSingleton<Shop_Master>.Instance.CallEventClearCategoryContent();
            GameObject buttonPrefab = MasterSingleton<PrefabContainer>.Instance.GetPrefab(PrefabNames.ShopButton);

            foreach (ShopItem item in goldPacks)
            {
                if (item.notForSale)
                    continue;
                var button = buttonPrefab.Spawn(shopWindowRefs.shopContentGrid.transform);
                button.transform.localScale = Vector3.one;
                button.name = "ButtonBuy" + item.nameTerm.Split('/')[1];
                ShopButton shopButton = button.GetComponent<ShopButton>();
                shopButton.UpdateUI(item);
                shopButton.UpdatePriceColor();
            }
        }
    }
}
