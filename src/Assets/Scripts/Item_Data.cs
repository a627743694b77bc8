namespace MelteVan {
	using UnityEngine;
	using TMPro;

	/// <summary>
	/// Item_Data handles all items game logic, passes saved data and connects it with other scripts.
	/// </summary>
	public class Item_Data : MonoBehaviour
	{
		#region Variables

		public int itemID;
		
		/// <summary>
		/// Item amount option variable. TextMeshProUGUI to spawn Item's amount in inventory     
		/// </summary>
		[HideInInspector]
		public TextMeshProUGUI amountText;
		
		[HideInInspector]
		/// <summary>
		/// The Item slot from which is being dragged (For Inventory only).
		/// </summary>
		public int dragFromSlotIndex; //what slot is the item start dragging from

		/// <summary>
		/// The itemStack.     
		/// </summary>
		public ItemStack itemStack = new ItemStack();

		/// <summary>
		/// Hidden reference to parent Item_Master script.
		/// </summary>
		private Item_Master itemMaster;
		
		/// <summary>
		/// Item's added script component. Depends on item's ID.
		/// </summary>
		private Component itemComponent;

		/// <summary>
		/// If the item's position must be shown in BattleResult panel.
		/// </summary>
		public bool showBattleText = true;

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
			// An itemID of 0 or below means the item is assigned later through SetItem, and
			// itemStack.item keeps its default until then.
			if (itemID > 0)
			{
				itemStack.item = ItemsDatabase.FetchItemByID(itemID);
			}

			SetInitialReferences();
			// Subscribed in Awake and removed only in OnDestroy, so SetItem works even while this
			// component is disabled.
			itemMaster.EventSetItemID += SetItem;
		}
		
		/// <summary>
		/// Raised when the object is destroyed.
		/// Unsubscribe from EventSetItemID event. 
		/// </summary>
		void OnDestroy()
		{
			itemMaster.EventSetItemID -= SetItem;
		}

		/// <summary>
		/// Sets the initial references.
		/// </summary>
		void SetInitialReferences()
		{
			itemMaster = GetComponent<Item_Master>();
			amountText = GetComponentInChildren<TextMeshProUGUI>();
		}

		/// <summary>
		/// Sets the item logic. When inventory item is being dragged to another spot -- item's ID changes.
		/// </summary>
		/// <param name="id">Identifier.</param>
		public void SetItem(int id)
		{
			itemStack.item = ItemsDatabase.FetchItemByID(id);
			// Appearance listeners run before the behaviour component is swapped, so they see the
			// new item while the old component is still attached.
			itemMaster.CallEventUpdatePotionAppearance();
			
			if (itemComponent != null)
			{
				// Unity defers Destroy to the end of the frame, so the old and new item components
				// exist together for that frame.
				Destroy(itemComponent);
			}

			System.Type itemScriptType = itemStack.item.ItemScriptType;
			// Items with no script type get no behaviour component.
			if (itemScriptType != null)
            {
                itemComponent = gameObject.AddComponent(itemScriptType);
            }
		}
    }
}
