namespace MelteVan {
	using UnityEngine;

	/// <summary>
	/// Item_Collision handles item's box collider.
	/// </summary>
	[RequireComponent(typeof(Item_Master))]
	public class Item_Collision : MonoBehaviour 
	{
		#region Variables
		
		/// <summary> Hidden reference to parent's Item_Master script. </summary>
		private Item_Master itemMaster;
		/// <summary>
		/// Latched on the first player contact, so overlapping colliders or repeated entries raise
		/// the pickup event once.
		/// </summary>
		private bool triggered;
		
		#endregion
		
		// ***************************************
		// Unity API
		// ***************************************
		
		/// <summary>
		/// Awake this instance.
		/// Handles and connects initial all external references for this class.
		/// </summary>
		void Awake ()
		{
			SetInitialReferences();
		}

		private void OnEnable()
        {
			// Cleared on enable so that a re-enabled object can be picked up again.
			triggered = false;
        }
		
		/// <summary>
		/// Sets the initial references.
		/// </summary>
		void SetInitialReferences()
		{
			itemMaster = GetComponent<Item_Master>();
		}
		
		// ***************************************
		// Private Methods
		// ***************************************

		/// <summary>
		/// Handles item's collision and trigger logic. If value is set to true, triggers CallEventPickUpItem event.
		/// </summary>
		void OnTriggerEnter2D(Collider2D other)
		{
            if (triggered) return;

            // With no player instance the contact is ignored without latching, so a later contact
            // still counts.
            if (Player_Master.Instance == null) return;
            // The player is matched by tag only, so any collider that carries the same tag also
            // triggers pickup.
            if (other.CompareTag(Player_Master.Instance.gameObject.tag))
			{
                //make sure to trigger event only once
                triggered = true;

				if (itemMaster != null)
				{
					itemMaster.CallEventPickUpItem();
				}
			}
		}
	}
}
