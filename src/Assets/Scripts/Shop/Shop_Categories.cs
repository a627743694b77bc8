/*
 * Runs the main shop window: it builds the category tabs, tracks the active category, empties the
 * content grid and toggles the scroll arrows. ShowMainShop hooks two listeners onto the shop
 * UIElement, spawns the category tabs, records navigation history and shows the window. When the
 * in-animations start, the Items category is requested through the shop master, so whichever
 * components handle that category event fill the content. When the out-animations finish, both
 * listeners are removed and the content is cleared, so the listeners do not pile up across
 * repeated openings.
 */
using UnityEngine;
using UnityEngine.Events;
using System;
using System.Collections.Generic;

using DoozyUI;

namespace MelteVan {
	public class Shop_Categories: MonoBehaviour {

		/// <summary>
		/// Holds the last requested category; a request for the category already stored returns
		/// early.
		/// </summary>
		private ShopCategories activeShopCategory;

		private ShopWindowRefs shopWindowRefs;
		private UIElement shopUIElement;

		[Serializable]
		public struct ShopCategoriesImage {
			public ShopCategories shopCategory;
			public Sprite sprite;
			public Color buttonColor;
		}

		/// <summary>
		/// One category tab is spawned per entry, in array order.
		/// </summary>
		public ShopCategoriesImage[] shopCategoriesImages;

		void OnEnable ()
		{
			SetInitialReferences ();

			CheckAsserts ();

			MasterSingleton<Shop_Master>.Instance.EventChangeShopCategory += ChangeCategory;
			MasterSingleton<Shop_Master>.Instance.EventClearCategoryContent += ClearCategoryContent;
			MasterSingleton<Shop_Master>.Instance.EventShowMainShop += ShowMainShop;
		}

		void OnDisable ()
		{
			if (MasterSingleton<Shop_Master>.Instance != null) {
				MasterSingleton<Shop_Master>.Instance.EventChangeShopCategory -= ChangeCategory;
				MasterSingleton<Shop_Master>.Instance.EventClearCategoryContent -= ClearCategoryContent;
				MasterSingleton<Shop_Master>.Instance.EventShowMainShop -= ShowMainShop;
			}
		}

		void SetInitialReferences ()
		{
			shopWindowRefs = SceneReferences.GetReference<ShopWindowRefs> ();
			shopUIElement = shopWindowRefs.GetComponent<UIElement> ();
		}

		void CheckAsserts ()
		{
		}

		void Start ()
		{
			AddListeners ();
		}

		void AddListeners ()
		{
			// Receives the scroll rect's normalized position on every scroll so the arrow
			// visibility can follow it.
			shopWindowRefs.categoryContentScroll.onValueChanged.AddListener (value => onValueChanged (value));
			var leftButton = shopWindowRefs.buttonScrollLeft;
			// The arrow buttons are optional here; a missing one simply gets no click listener.
			if (leftButton != null) {
				leftButton.OnClick.AddListener (() => ScrollLeft ());
			}
			var rightButton = shopWindowRefs.buttonScrollRight;
			if (rightButton != null) {
				rightButton.OnClick.AddListener (() => ScrollRight ());
			}
		}

		void ShowMainShop ()
		{
			// Added on every show and removed in HandleShopWindowClosed, so each opening registers
			// exactly one pair.
			shopUIElement.OnInAnimationsStart.AddListener (ShowDefaultCategory);
			shopUIElement.OnOutAnimationsFinish.AddListener (HandleShopWindowClosed);

			FillCategories ();
			StaticFunctions.AddNavigationHistory (shopUIElement);
			UIManager.ShowUiElement (shopUIElement.elementName, shopUIElement.elementCategory);
		}

		public void ChangeCategory (ShopCategories shopCategory)
		{
			if (activeShopCategory == shopCategory)
				return;
			activeShopCategory = shopCategory;
		}

		public void ShowDefaultCategory ()
		{
			MasterSingleton<Shop_Master>.Instance.CallEventChangeShopCategory (ShopCategories.Items);
		}


		void FillCategories ()
		{
			GameObject prefab = MasterSingleton<PrefabContainer>.Instance.GetPrefab (PrefabNames.ShopCategoryElement);

			// Existing tabs are recycled first so that reopening the shop does not duplicate them.
			ClearCategories ();

			foreach (ShopCategoriesImage shopCategoryImage in shopCategoriesImages) {
				GameObject shopCategory = prefab.Spawn (shopWindowRefs.shopCategoriesGrid.transform);
				shopCategory.transform.localScale = prefab.transform.localScale;
				shopCategory.GetComponent<ShopCategory> ().UpdateUI (shopCategoryImage);
			}
		}

		void ClearCategories ()
		{
			shopWindowRefs.shopCategoriesGrid.transform.RecycleChildren ();
		}

		void HandleShopWindowClosed ()
		{
			shopUIElement.OnInAnimationsStart.RemoveListener (ShowDefaultCategory);
			shopUIElement.OnOutAnimationsFinish.RemoveListener (HandleShopWindowClosed);
			ClearCategoryContent ();
		}

		public void ClearCategoryContent ()
		{
			List<GameObject> childs = new List<GameObject> ();
			// Children are collected into a list first and recycled afterwards, so the loop over
			// the transform finishes before any child is recycled; each child is expected to carry
			// a ShopButton.
			foreach (Transform child in shopWindowRefs.shopContentGrid.gameObject.transform) {
				child.GetComponent<ShopButton> ().RemoveListeners ();
				childs.Add (child.gameObject);
			}

			childs.ForEach (child => child.Recycle ());
		}


		public void ScrollLeft ()
		{
			StaticFunctions.ScrollRectMoveLeft (shopWindowRefs.categoryContentScroll);
		}

		public void ScrollRight ()
		{
			StaticFunctions.ScrollRectMoveRight (shopWindowRefs.categoryContentScroll);
		}

		void onValueChanged (Vector2 value)
		{	
			// When the content fits inside the scroll area, both arrows are hidden regardless of
			// the scroll position.
			if (IsContentFits ()) {//if content fits in containers no showing arrow buttons
				shopWindowRefs.buttonScrollLeft.gameObject.SetActive (false);
				shopWindowRefs.buttonScrollRight.gameObject.SetActive (false);
				return;
			}

			// A 5% margin at each end decides the arrows: at x = 0.02 only the right arrow shows,
			// at 0.5 both show, and at 0.97 only the left arrow shows.
			if (value.x >= 0.05f)
				shopWindowRefs.buttonScrollLeft.gameObject.SetActive (true);
			else
				shopWindowRefs.buttonScrollLeft.gameObject.SetActive (false);

			if (value.x <= 0.95f) {
				shopWindowRefs.buttonScrollRight.gameObject.SetActive (true);
			} else {
				shopWindowRefs.buttonScrollRight.gameObject.SetActive (false);
            }
		}

		/// <summary>
		/// Compares sizeDelta widths, which equal the real widths only when the rects' anchors are
		/// not stretched.
		/// </summary>
		bool IsContentFits ()
		{
			float contentWidth = shopWindowRefs.shopContentGrid.transform.GetComponent<RectTransform> ().sizeDelta.x;
			float categoryContentWidth = shopWindowRefs.categoryContentScroll.transform.GetComponent<RectTransform> ().sizeDelta.x;
			return categoryContentWidth > contentWidth;
        }
	}
}
