/*
 * Runs the crystal shop inside the shared resource shop window. The show event sets the title,
 * rebuilds the grid from crystalPacks and registers a single close callback. That callback clears
 * the grid, saves data, invokes the caller's action and raises the shop-windows-closed event. The
 * window itself is shown after the end of the frame. Buy events for crystal items go to a rewarded
 * video, the offerwall or a store purchase by product id, and crystals are credited inside the
 * callbacks.
 */
using UnityEngine;
using I2.Loc;

using DoozyUI;
using UnityEngine.Events;
using System.Collections;

namespace MelteVan
{

	public class Shop_Crystals: MonoBehaviour
	{
		public ShopItem[] crystalPacks;

		private ResourceShopWindowRefs resourceShopWindowRefs;
		private UIElement resourceShopUIElement;
		/// <summary>
		/// Keeps the close listener so it can be removed before a new one replaces it; otherwise
		/// each show would add another listener.
		/// </summary>
		private UnityAction afterCloseAction;

		void OnEnable ()
		{
			SetInitialReferences ();

			MasterSingleton<Shop_Master>.Instance.EventBuyItem += BuyCrystals;
			MasterSingleton<Shop_Master>.Instance.EventShowCrystalsShop += ShowCrystalsShopWindow;
			
		}

		void OnDisable ()
		{
			if (MasterSingleton<Shop_Master>.Instance == null)
				return;
			MasterSingleton<Shop_Master>.Instance.EventBuyItem -= BuyCrystals;
			MasterSingleton<Shop_Master>.Instance.EventShowCrystalsShop -= ShowCrystalsShopWindow;
		}

		void SetInitialReferences ()
		{
			resourceShopWindowRefs = SceneReferences.GetReference<ResourceShopWindowRefs> ();
			resourceShopUIElement = resourceShopWindowRefs.resourceShopWindow;
		}

		void ShowCrystalsShopWindow (System.Action buttonEvent)
		{
			resourceShopWindowRefs.windowTitleText.text = ScriptLocalization.Shop.Crystals;
			FillGridContent ();

			if (afterCloseAction != null)
				resourceShopUIElement.OnOutAnimationsFinish.RemoveListener (afterCloseAction);
			afterCloseAction = () => AfterCloseEvent (buttonEvent);
			resourceShopUIElement.OnOutAnimationsFinish.AddListener (afterCloseAction);
			StartCoroutine (ShowResourceWindow ());
		}

		IEnumerator ShowResourceWindow ()
		{
			// The window is shown and recorded in navigation history only after the frame in which
			// the grid was spawned ends.
			yield return new WaitForEndOfFrame ();
			StaticFunctions.AddNavigationHistory (resourceShopUIElement);
			UIManager.ShowUiElement (resourceShopUIElement.elementName, resourceShopUIElement.elementCategory);
		}

		void AfterCloseEvent (System.Action buttonEvent)
		{
			// Removes itself, so the close actions run once per show.
			resourceShopUIElement.OnOutAnimationsFinish.RemoveListener (afterCloseAction);
			ClearCategoryContent ();
			Singleton<SocialManager_Master>.Instance.CallEventSaveData ();
			if (buttonEvent != null)
				buttonEvent.Invoke ();
			MasterSingleton<Shop_Master>.Instance.CallEventShopWindowsClosed ();
		}

		void BuyCrystals (ShopItem shopItem)
		{

			if (shopItem.itemType != ItemTypes.Crystals)
				return;

			Debug.Log ($"Crystals shopItem.isRewardedItem {shopItem.isRewardedItem}");
			if (shopItem.isRewardedItem) {
				switch (shopItem.currency)
				{
				case Currencies.RewardedVideo:
					// The reward amount passed back is ignored; the pack's own amount is credited.
					Singleton<IntegrationManager_Master>.Instance.CallEventShowRewardedVideo((rewardAmount) =>
					{
						MasterSingleton<Inventory_Master>.Instance.CallEventIncreaseCrystals(shopItem.amount);
					});
					break;
                    case Currencies.OfferWall:
                        // The offerwall is only opened here; no crystal credit is attached to it
                        // in this method.
                        Singleton<IntegrationManager_Master>.Instance.CallEventShowOfferwall();
                        break;
                }
			} else {
				// Crystals are credited only when the shop master invokes this callback for the
				// product id.
				MasterSingleton<Shop_Master>.Instance.CallEventBuyProductByID (shopItem.googleProductId, () =>
				{
					MasterSingleton<Inventory_Master>.Instance.CallEventIncreaseCrystals(shopItem.amount);
				});
			}
		}

		public void FillGridContent ()
		{
			ClearCategoryContent ();

			GameObject prefab = MasterSingleton<PrefabContainer>.Instance.GetPrefab (PrefabNames.ShopButton);

			foreach (ShopItem crystalPack in crystalPacks) {
				GameObject itemButton = prefab.Spawn (resourceShopWindowRefs.buttonsGrid.transform);
				itemButton.transform.localScale = Vector3.one;
				// Uses the part of nameTerm after the first '/', so "Shop/SmallPack" becomes
				// "ButtonBuySmallPack"; a term without '/' throws IndexOutOfRangeException.
				itemButton.name = "ButtonBuy" + crystalPack.nameTerm.Split ('/') [1];
				itemButton.GetComponent<ShopButton> ().UpdateUI (crystalPack);
			}
		}

		void ClearCategoryContent ()
		{
			System.Collections.Generic.List<GameObject> childs = new System.Collections.Generic.List<GameObject> ();
			// Collects the children before recycling them, as Shop_Categories does; each child
			// must have a ShopButton.
			foreach (Transform child in resourceShopWindowRefs.buttonsGrid.gameObject.transform) {
				child.GetComponent<ShopButton> ().RemoveListeners ();
				childs.Add (child.gameObject);
			}

			childs.ForEach (child => child.Recycle ());
		}
	}
}
