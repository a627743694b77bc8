namespace MelteVan {
    using UnityEngine;
	using DG.Tweening;
    using UnityEngine.UI;

    /// <summary>
    /// Item_DestroyScroll handles Scroll item destroing logic.
    /// </summary>
    [RequireComponent(typeof(Item_Master))]
	public class Item_DestroyScroll : MonoBehaviour
	{
		#region Variables
		
		/// <summary> Hidden reference to parent Item_Master script. </summary>
		private Item_Master itemMaster;

		private Item_Data itemData;

		private InfoPanelRefs infoPanel;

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
			itemMaster.EventDestroyScroll += DestroyScroll;
		}

		/// <summary>
		/// When disabled, unsubscribe from coresponding events.
		/// </summary>
		void OnDisable()
        {
			itemMaster.EventDestroyScroll -= DestroyScroll;
		}

		/// <summary>
		/// Sets the initial references.
		/// </summary>
		void SetInitialReferences()
        {
			itemMaster = GetComponent<Item_Master>();
			itemData = GetComponent<Item_Data>();

			// Resolved once in Awake, so the panel references must already exist when this object
			// wakes.
			infoPanel = SceneReferences.GetReference<InfoPanelRefs>();
		}
		
		// ***************************************
		// Others
		// ***************************************
		
		/// <summary>
		/// Destroys the active scroll.
		/// </summary>
		private void DestroyScroll()
        {
            // An item id of 0 or below is treated as having no scroll, and nothing animates.
            if (itemData.itemStack.item.id <= 0) return;

			// Acts on infoPanel.activeScroll, not on this GameObject.
			DisableScripts();
			// Drains each image's fill to 0 over one second. fillAmount only shows on Images set
			// to the Filled type.
			foreach (Image img in infoPanel.activeScroll.GetComponentsInChildren<Image>())
				img.DOFillAmount(0, 1);
			
			// SetRelative moves the flame up by 0.6 from where it is rather than to y 0.6, so
			// repeated calls keep raising it.
			infoPanel.scrollFlame.transform.DOMoveY(0.6f, 1f).SetRelative();
			infoPanel.scrollFlame.Play(true);
		}
		
		private void DisableScripts()
		{
			// Every script on the active scroll is disabled except Item_Master, which stays
			// enabled.
			foreach (MonoBehaviour script in infoPanel.activeScroll.GetComponents<MonoBehaviour>())
			{
				if (script.GetType() != typeof(Item_Master))
					script.enabled = false;
			}
		}
	}
}
