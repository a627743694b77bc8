using UnityEngine;
using UnityEngine.UI;

namespace MelteVan {
	/// <summary>
	/// Item_AppearanceUI shows Inventory UI for potions with Middle and Back sprites only
	/// Item_Appearance uses Item_Data script to handle items logic
	/// </summary>
	[RequireComponent(typeof(Item_Master))]
	[RequireComponent(typeof(Item_Data))]
	public class Item_AppearanceUI : MonoBehaviour
	{
		#region Variables
		
		[SerializeField]
		protected Image bottleTop;
		
		[SerializeField]
		protected Image bottlePotion;
		
		[SerializeField]
		protected Image bottleBack;
		
		private Item_Data itemData;
		
		/// <summary> Hidden reference to parent Item_Master script. </summary>
		private Item_Master itemMaster;

		#endregion
		
		// ***************************************
		// Unity API
		// ***************************************
		
		/// <summary>
		/// Awake this instance.
		/// Handles and connects initial all external references for this class.
		/// </summary>
		void Awake()
		{
			SetInitialReferences();

			// Subscribed in Awake and removed in OnDestroy, unlike the in-game version. A disabled
			// inventory icon still updates and is current when shown again.
			itemMaster.EventUpdatePotionAppearance += UpdatePotionAppearance;
		}

		/// <summary>
		/// Raised when the object is destroyed.
		/// Unsubscribe from all events.
		/// </summary>
		void OnDestroy()
		{
			itemMaster.EventUpdatePotionAppearance -= UpdatePotionAppearance;
		}

		void Start()
		{
			// Start runs after Awake, so this needs itemStack.item to be assigned by then, either
			// from a positive itemID in Item_Data or by an earlier SetItem call.
			bottlePotion.color = itemData.itemStack.item.PotionColor;
		}
		
		/// <summary>
		/// Sets the initial references.
		/// </summary>
		void SetInitialReferences()
		{
			itemMaster = GetComponent<Item_Master>();
			itemData = GetComponent<Item_Data>();
		}
		
		// ***************************************
		// Private Methods 
		// ***************************************

		/// <summary>
		/// Update item's sprites and colors after parent's Item_Data script update.
		/// </summary>
		private void UpdatePotionAppearance()
		{
			// The three Image fields are not null-checked, so all of them must be assigned in the
			// Inspector.
			if (itemData.itemStack.item.TopSprite != null)
			{
				bottleTop.sprite = itemData.itemStack.item.TopSprite;
				bottleTop.gameObject.SetActive(true);
			}
			else bottleTop.gameObject.SetActive(false);
			
			if (itemData.itemStack.item.MiddleSprite != null)
			{
				bottlePotion.sprite = itemData.itemStack.item.MiddleSprite;
				// Only the potion layer is tinted. The top and back keep their own colours.
				bottlePotion.color = itemData.itemStack.item.PotionColor;
				bottlePotion.gameObject.SetActive(true);
			}
			else bottlePotion.gameObject.SetActive(false);
			
			if (itemData.itemStack.item.BackSprite != null)
			{
				bottleBack.sprite = itemData.itemStack.item.BackSprite;
				bottleBack.gameObject.SetActive(true);
			}
			else bottleBack.gameObject.SetActive(false);
		}
	}
}
