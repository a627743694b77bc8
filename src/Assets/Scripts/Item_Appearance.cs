namespace MelteVan {
	using UnityEngine;

	/// <summary>
	/// Item_Appearance shows In-Game sprite logic for potions with Middle and Back sprites only
	/// Item_Appearance uses Item_Data script to handle items logic
	/// </summary>
	[RequireComponent(typeof(Item_Master))]
	[RequireComponent(typeof(Item_Data))]
	public class Item_Appearance : MonoBehaviour
	{
		#region Variables
		
		[SerializeField]
		protected SpriteRenderer topSprite;
		
		[SerializeField]
		protected SpriteRenderer middleSprite;
		
		[SerializeField]
		protected SpriteRenderer backSprite;
				
		private Item_Data itemData;
		
		/// <summary> Hidden reference to parent Item_Master script. </summary>
		private Item_Master itemMaster;
		
		/// <summary> All SpriteRenderers sprites array. </summary>
		private SpriteRenderer[] sprites;
		private ParticleSystem particle;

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
			// Awake runs before OnEnable on the same object, so itemMaster must be cached here or
			// the subscription below would throw.
			SetInitialReferences();
		}
		
		/// <summary>
		/// When enabled, subscribe to coresponding events.
		/// </summary>
		void OnEnable()
		{
			// Listens only while enabled, so a disabled item misses appearance updates and keeps
			// its old sprites when it is enabled again.
			itemMaster.EventUpdatePotionAppearance += UpdatePotionAppearance;
		}
		
		/// <summary>
		/// When disabled, unsubscribe from coresponding events.
		/// </summary>
		void OnDisable()
		{
			itemMaster.EventUpdatePotionAppearance -= UpdatePotionAppearance;
		}
		
		/// <summary>
		/// Sets the initial references.
		/// </summary>
		void SetInitialReferences()
		{
			itemMaster = GetComponent<Item_Master>();
			itemData = GetComponent<Item_Data>();
			// Cached once. Renderers on children that are inactive at this moment are left out, so
			// ShowItem never re-enables them.
			sprites = GetComponentsInChildren<SpriteRenderer>();
			particle = GetComponentInChildren<ParticleSystem>();
		}
		
		// ***************************************
		// Private Methods 
		// ***************************************

		/// <summary>
		/// Update item's sprites and colors after parent's Item_Data script update.
		/// </summary>
		private void UpdatePotionAppearance()
		{
			// Each layer is optional and a null renderer is skipped. An item with no sprite for a
			// layer hides that layer's GameObject instead of keeping the previous item's sprite.
			if (topSprite != null)
			{
				if (itemData.itemStack.item.TopSprite != null)
				{
					topSprite.sprite = itemData.itemStack.item.TopSprite;
					topSprite.gameObject.SetActive(true);
				}
				else topSprite.gameObject.SetActive(false);
			}

			if (middleSprite != null)
			{
				if (itemData.itemStack.item.MiddleSprite != null)
				{
					middleSprite.sprite = itemData.itemStack.item.MiddleSprite;
					// Only the middle layer takes the potion colour. The top and back layers keep
					// their renderer colour.
					middleSprite.color = itemData.itemStack.item.PotionColor;
					middleSprite.gameObject.SetActive(true);
				}
				else middleSprite.gameObject.SetActive(false);
			}
			
			if (backSprite != null)
			{
				if (itemData.itemStack.item.BackSprite != null)
				{
					backSprite.sprite = itemData.itemStack.item.BackSprite;
					backSprite.gameObject.SetActive(true);
				}
				else backSprite.gameObject.SetActive(false);
			}

			// Runs after the layers are set, and re-enables every cached renderer, including any
			// that Item_Destroy hid.
			ShowItem();
		}

		/// <summary>
		/// Shows In-Game item's sprites.
		/// </summary>
		private void ShowItem()
		{
			if (sprites != null)
            {
				foreach (SpriteRenderer sprite in sprites)
                {
					sprite.enabled = true;
                }
            }

			if (particle != null)
            {
				// Passing true also starts child particle systems.
				particle.Play(true);
            }
		}
	}
}
