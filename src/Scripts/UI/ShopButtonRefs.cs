/*
 * Holds a shop button's UI button and notification text for lookup through the AutoReferencer
 * base.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using DoozyUI;

namespace MelteVan
{
	public class ShopButtonRefs : AutoReferencer<ShopButtonRefs>
	{
		public TextMeshProUGUI notificationText;
		public UIButton shopButton;

		void OnEnable ()
		{
			CheckAsserts ();
		}

		void CheckAsserts ()
		{
		}
	}
}
