/*
 * Runs the equipment part of the shop. For each slot it lists the item one level above what the
 * character holds, buys it for gold, and raises the shop notification when gold can buy an
 * upgrade. The notification check runs on scene load and on every gold balance change. The Items
 * category is filled on a category change and rebuilt after each purchase, so the next level
 * appears.
 */
using System.Linq;
using UnityEngine;

namespace MelteVan
{
    public class Shop_Items : MonoBehaviour
    {
        ShopWindowRefs shopWindowRefs;
        /// <summary>
        /// Width applied to every spawned item button; its height delta is set to 0.
        /// </summary>
        public float shopButtonWidth = 100f;

        void OnEnable()
        {
            SetInitialReferences();
            
            MasterSingleton<GameManager_Master>.Instance.EventSceneLoaded += CheckNewItemsToBuy;
            MasterSingleton<Shop_Master>.Instance.EventBuyItem += BuyItem;
            MasterSingleton<Shop_Master>.Instance.EventChangeShopCategory += FillCategoryContent;
            MasterSingleton<Inventory_Master>.Instance.EventGoldBalanceChanged += CheckNewItemsToBuy;
        }

        void OnDisable()
        {
            if (MasterSingleton<GameManager_Master>.Instance != null)
                MasterSingleton<GameManager_Master>.Instance.EventSceneLoaded -= CheckNewItemsToBuy;

            if (MasterSingleton<Inventory_Master>.Instance != null)
                MasterSingleton<Inventory_Master>.Instance.EventGoldBalanceChanged -= CheckNewItemsToBuy;

            if (MasterSingleton<Shop_Master>.Instance == null)
                return;
            
            MasterSingleton<Shop_Master>.Instance.EventBuyItem -= BuyItem;
            MasterSingleton<Shop_Master>.Instance.EventChangeShopCategory -= FillCategoryContent;
        }

	    void SetInitialReferences()
        {
            shopWindowRefs = SceneReferences.GetReference<ShopWindowRefs>();
            // Removing before adding keeps a single listener across repeated OnEnable calls; the
            // notification is hidden as the shop window starts closing.
            shopWindowRefs.shopWindow.OnOutAnimationsStart.RemoveListener(MasterSingleton<GameManager_Master>.Instance.CallEventHideShopNotification);
            shopWindowRefs.shopWindow.OnOutAnimationsStart.AddListener(MasterSingleton<GameManager_Master>.Instance.CallEventHideShopNotification);
        }

        /// <summary>
        /// Handles equipment only. It plays the pick-up sound, deducts the item's price unless
        /// purchases are free, adds the item, then recolours prices, animates the bought item and
        /// rebuilds the list.
        /// </summary>
        void BuyItem(ShopItem shopItem)
        {
            if (shopItem.itemType != ItemTypes.Equipment) return;

            Singleton<SoundManager>.Instance.PlaySingle(shopItem.item.pickUpSound);

            if (!Settings.gameSettings.freePurchases)
                MasterSingleton<Inventory_Master>.Instance.CallEventDeductGold(shopItem.item.price);

            MasterSingleton<Inventory_Master>.Instance.AddItemToInventory(shopItem.item.id);
            MasterSingleton<Shop_Master>.Instance.CallEventUpdatePriceColor();
            MasterSingleton<Shop_Master>.Instance.CallEventAnimateBoughtItem(shopItem);
            FillCategoryContent(ShopCategories.Items);
        }

        public void FillCategoryContent(ShopCategories shopCategory)
        {
            if (shopCategory != ShopCategories.Items) return;
            
            // Any listener may be filling its own category into the same grid, so the shared clear
            // event runs first.
            MasterSingleton<Shop_Master>.Instance.CallEventClearCategoryContent();
            GameObject buttonPrefab = MasterSingleton<PrefabContainer>.Instance.GetPrefab(PrefabNames.ShopButton);

            foreach (Item item in GetItemsForSale())
            {
                GameObject button = buttonPrefab.Spawn(shopWindowRefs.shopContentGrid.transform);
                button.transform.localScale = Vector3.one;
                button.name = "Button Buy " + item.slug;
                ShopButton shopButton = button.GetComponent<ShopButton>();
                
                shopButton.rectTransform.sizeDelta = new Vector2(shopButtonWidth, 0f);

                shopButton.UpdateUI(item);
                shopButton.UpdatePriceColor();
            }

            // After rebuilding, the horizontal scroll is reset to its start.
            shopWindowRefs.categoryContentScroll.horizontalNormalizedPosition = 0f;
        }

        Item[] GetItemsForSale()
        {
            var itemsForSale = ItemsDatabase.FetchItems(ItemTypes.Equipment);
            // Keeps items whose level equals the next level for their slot, then sorts by slot
            // type. The next level is searched over all equipment, not only that slot's, in the
            // order FetchItems returns.
            itemsForSale = itemsForSale.Where(item => item.level == GetNextItemLevel(item, itemsForSale)).OrderBy(item => item.slotType).ToArray();

            return itemsForSale;
        }

        /// <summary>
        /// An empty slot gives level 1. Otherwise the result is the level of the first item above
        /// the first equipped item's level. With level 2 equipped and a level-3 item first in the
        /// list, the result is 3. When nothing is higher, the equipped level is returned, so the
        /// top item stays listed.
        /// </summary>
        private int GetNextItemLevel(Item item, Item[] allItems)
        {
            Item[] itemsOnCharacter = MasterSingleton<Inventory_Master>.Instance.GetItemsBySlot(item.slotType);

            if (itemsOnCharacter.Length == 0)
                return 1;
            else
            {
                var nextItem = allItems.FirstOrDefault(i => i.level > itemsOnCharacter[0].level); //first item with next level

                if (nextItem != null)
                    return nextItem.level;
                else
                    return allItems.FirstOrDefault(i => i.level == itemsOnCharacter[0].level).level;
            }
        }
        
        private void CheckNewItemsToBuy()
        {
            // An item qualifies when its price is no more than current gold and it is better than
            // what the slot holds; a single match is enough to show the notification.
            var itemsCanBuy = ItemsDatabase.FetchItems(ItemTypes.Equipment).Where(item => item.price <= GameState.saveData.goldQuantity).Where(IsItemBetterThanInInventory);

            if (!itemsCanBuy.Any())
                return;
            
            MasterSingleton<GameManager_Master>.Instance.CallEventShowShopNotification();
        }

        /// <summary>
        /// Strictly higher than the best level held in that slot: with levels 2 and 3 held, a
        /// level-3 item gives false, and an empty slot gives true.
        /// </summary>
        private bool IsItemBetterThanInInventory(Item item)
        {
            Item[] itemsInInventory = MasterSingleton<Inventory_Master>.Instance.GetItemsBySlot(item.slotType);

            if (itemsInInventory.Length == 0)
                return true;

            return item.level > itemsInInventory.Max(i => i.level);
        }
    }
}
