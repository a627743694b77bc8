namespace MelteVan {
	using UnityEngine;
	using DG.Tweening;
    using UnityEngine.UI;

    /// <summary>
    /// Item_Destroy handles item destroing logic.
    /// </summary>
    [RequireComponent(typeof(Item_Master))]
	public class Item_Destroy : MonoBehaviour
	{
		/// <summary>
		/// When false, DestroyItem only hides the item and the GameObject stays active.
		/// </summary>
		[SerializeField]
		protected bool recycleItem;

        #region Variables
        
		/// <summary> Hidden reference to parent Item_Master script. </summary>
		private Item_Master itemMaster;

		private SpriteRenderer[] sprites;
        private Image[] images;
        private ParticleSystem[] particles;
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
			// Showing the item on enable restores renderers hidden by an earlier DestroyItem, so a
			// recycled object appears again.
			ShowItem(true);
			itemMaster.EventDestroyItem += DestroyItem;
		}

		/// <summary>
		/// When disabled, unsubscribe from coresponding events.
		/// </summary>
		void OnDisable()
        {
			itemMaster.EventDestroyItem -= DestroyItem;
		}

		/// <summary>
		/// Sets the initial references.
		/// </summary>
		void SetInitialReferences() 
		{
			itemMaster = GetComponent<Item_Master>();
			// These arrays are cached once. Children that are inactive now or added later are not
			// toggled by ShowItem.
			sprites = GetComponentsInChildren<SpriteRenderer>();
            images = GetComponentsInChildren<Image>();
            particles = GetComponentsInChildren<ParticleSystem>();
        }
		
		// ***************************************
		// Others
		// ***************************************
		
		/// <summary>
		/// Destroys item.
		/// </summary>
		/// <param name="destroyDelay">Destroy delay.</param>
		private void DestroyItem(float destroyDelay)
        {
			// Hiding happens first, so the item disappears at once, before the recycle call.
			ShowItem(false);

            if (recycleItem)
            {
                gameObject.Recycle(0.5f);
            }
        }
		
		private void ShowItem(bool value)
        {
			if (sprites != null)
            {
				foreach (SpriteRenderer sprite in sprites)
                {
					sprite.enabled = value;
                }
            }

            if (images != null)
            {
                foreach (Image image in images)
                {
                    image.enabled = value;
                }
            }

            if (particles != null)
            {
                if (value)
                {
                    foreach (var particle in particles)
                    {
                        particle.Play();
                    }
                }
                else
                {
                    foreach (var particle in particles)
                    {
                        // StopEmittingAndClear removes live particles immediately, so none linger
                        // after the renderers are hidden.
                        particle.Stop(true, ParticleSystemStopBehavior.StopEmittingAndClear);
                    }
                }
            }
        }		
	}
}
