/*
 * Holds the shop window's grids, scroll rect, arrow buttons and window element, which
 * Shop_Categories, Shop_Consumables and Shop_Animate fetch through SceneReferences.GetReference.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using DoozyUI;

namespace MelteVan
{
	public class ShopWindowRefs : AutoReferencer<ShopWindowRefs>
	{
		public GridLayoutGroup shopCategoriesGrid;
		public HorizontalLayoutGroup shopContentGrid;
		public RectTransform shopContentGridTransform;
		public UIButton buttonScrollLeft;
		public UIButton buttonScrollRight;
		public ScrollRect categoryContentScroll;
		public UIElement shopWindow;

		void OnEnable ()
		{
			CheckAsserts ();
		}

		void CheckAsserts ()
		{
		}
	}
}
