/*
 * Marks a place where a block item can appear. On enable its support objects are hidden; once an
 * item is placed, ActivateSpawnPoint hides the marker sprite and shows the support objects
 * instead.
 */
using UnityEngine;

namespace MelteVan
{
    public class BlockItemSpawnPoint : MonoBehaviour
    {
        [SerializeField] protected GameObject[] supportObjects;
    
        private SpriteRenderer spriteRenderer;

        void Awake()
        {
            spriteRenderer = GetComponent<SpriteRenderer>();

            // A TextMeshPro label under the point, if there is one, is destroyed at startup so it
            // never appears in play.
            var text = GetComponentInChildren<TMPro.TextMeshPro>();
            if(text != null)
                Destroy(text.gameObject);
        }

        void OnEnable()
        {
            ToggleSupportedObjects(false);
        }

        public void ClearSpawnPoint()
        {
            // Only the first Item_Master found under the point is destroyed per call.
            var item = GetComponentInChildren<Item_Master>();
            if(item != null)
                Destroy(item.gameObject);
        }
    
        void ToggleSupportedObjects(bool enable)
        {
            for (int i = 0; i < supportObjects.Length; ++i)
                supportObjects[i].SetActive(enable);
        }

        public void ActivateSpawnPoint()
        {
            spriteRenderer.enabled = false;
            ToggleSupportedObjects(true);
        }
    }
}
