/*
 * Handles consumables in the shop. It fills the content grid with scroll buttons when the
 * Consumables category is chosen, and it processes buy events for scrolls and potions. A purchase
 * plays the pickup sound, deducts gold or crystals unless free purchases are enabled, adds the
 * item to the inventory, then raises the price-colour refresh and the bought-item animation
 * events. Once the inventory is initialized, equipment prices are recomputed from per-slot pricing
 * settings.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Purchasing;

namespace MelteVan
{
	public class Shop_Consumables: MonoBehaviour
	{
		public float shopButtonWidth = 200;
		private ShopWindowRefs shopWindowRefs;

		void OnEnable ()
		{
			SetInitialReferences ();

			MasterSingleton<Shop_Master>.Instance.EventBuyItem += BuyBonus;
			MasterSingleton<Shop_Master>.Instance.EventChangeShopCategory += FillCategoryContent;
			MasterSingleton<Inventory_Master>.Instance.EventInventoryInitialized += UpdateEquipmentsPrice;
		}

		void OnDisable ()
		{
			if (MasterSingleton<Shop_Master>.Instance == null)
				return;

			MasterSingleton<Shop_Master>.Instance.EventBuyItem -= BuyBonus;
			MasterSingleton<Shop_Master>.Instance.EventChangeShopCategory -= FillCategoryContent;
			MasterSingleton<Inventory_Master>.Instance.EventInventoryInitialized -= UpdateEquipmentsPrice;
		}

		void SetInitialReferences ()
		{
			shopWindowRefs = SceneReferences.GetReference<ShopWindowRefs> ();
		}
	
		void BuyBonus (ShopItem shopItem)
		{
			// Several shop components receive the same buy event, so each one filters by item
			// type; this one handles only scrolls and potions.
			if (shopItem.itemType != ItemTypes.Scroll && shopItem.itemType != ItemTypes.Potion) {
				return;
			}

			// Items with an id of zero or below are ignored.
			if (shopItem.item.id <= 0)
				return;

			Singleton<SoundManager>.Instance.PlaySingle (shopItem.item.pickUpSound);

			if (!Settings.gameSettings.freePurchases) {
				if (shopItem.currency == Currencies.Gold)
					MasterSingleton<Inventory_Master>.Instance.CallEventDeductGold (shopItem.item.price);
				else
					MasterSingleton<Inventory_Master>.Instance.CallEventDeductCrystals (shopItem.item.price);
			}
			MasterSingleton<Inventory_Master>.Instance.AddItemToInventory (shopItem.item.id);
			
			// After the balance changes, the buttons refresh their price colours to match the new
			// balance.
			MasterSingleton<Shop_Master>.Instance.CallEventUpdatePriceColor ();		
			MasterSingleton<Shop_Master>.Instance.CallEventAnimateBoughtItem (shopItem);
		}

		public void FillCategoryContent (ShopCategories shopCategory)
		{
			if (shopCategory != ShopCategories.Consumables)
				return;
			
			// The existing buttons are cleared through the shop master's clear event rather than
			// directly.
			MasterSingleton<Shop_Master>.Instance.CallEventClearCategoryContent ();

			GameObject prefab = MasterSingleton<PrefabContainer>.Instance.GetPrefab (PrefabNames.ShopButton);

			List<ItemTypes> types = new List<ItemTypes> ();
			// Only scrolls are listed in this category.
			types.Add (ItemTypes.Scroll);

			foreach (Item item in ItemsDatabase.FetchItems (types.ToArray ())) {
				GameObject itemButton = prefab.Spawn (shopWindowRefs.shopContentGrid.transform);
				itemButton.transform.localScale = Vector3.one;
				itemButton.name = "Button Buy " + item.slug;

				ShopButton button = itemButton.GetComponent<ShopButton> ();
				// Width comes from shopButtonWidth; the height delta is set to 0.
				button.rectTransform.sizeDelta = new Vector2 (shopButtonWidth, 0);
				button.UpdateUI (item);
				button.UpdatePriceColor ();
			}

			// Resets the scroll view to its left edge after refilling.
			shopWindowRefs.categoryContentScroll.horizontalNormalizedPosition = 0;
		}

		void UpdateEquipmentsPrice ()
		{
			Item[] equipments = ItemsDatabase.FetchItems (ItemTypes.Equipment);
			foreach (Item item in equipments) {
				//get pricing for item by slot
				var priceSettings = Settings.storeProducts.storeEquipmentPricing.FirstOrDefault (p => p.slotType == item.slotType);
				// Equipment without pricing for its slot type keeps its old price and logs an
				// error.
				if (priceSettings == null) {
					Debug.LogError ("Pricing for item" + item.slug + " not found");
					continue;
				}
				// Price rises by 2 × priceGrow per level above 1; for example, basePrice 100,
				// priceGrow 10 and level 3 give 100 + 10 × 4 = 140.
				item.price = priceSettings.basePrice + priceSettings.priceGrow * ((item.level - 1) * 2);
			}
		}
	}
}
