namespace MelteVan {
	using UnityEngine;

	/// <summary>
	/// Item_FreedomPotion handles Freedom potion additional logic.
	/// </summary>
	[RequireComponent(typeof(Item_Master))]
	[RequireComponent(typeof(Item_Data))]
	public class Item_FreedomPotion : MonoBehaviour
	{
		#region Variables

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
		}
		
		/// <summary>
		/// When enabled, subscribe to coresponding events.
		/// </summary>
		void OnEnable()
		{
			// Listens only while enabled. This component is added by Item_Data.SetItem for items
			// whose script type is this class.
			itemMaster.EventUseItem += UseItem;
		}
		
		/// <summary>
		/// When disabled, unsubscribe from coresponding events.
		/// </summary>
		void OnDisable()
		{
			itemMaster.EventUseItem -= UseItem;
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
		// Others
		// ***************************************

		///<summary>
		///Item logic for this script.
		///</summary>
		void UseItem()
		{
			// Each use creates a separate StunProtection buff that carries this item's Item_Data.
			PlayerBuff playerBuff = new PlayerBuff(BuffTypes.StunProtection, itemData);
            // Player_Master.Instance is not null-checked, so a player must exist whenever the item
            // is used.
            Player_Master.Instance.CallEventAddPlayerBuff(playerBuff);
		}
	}
}
