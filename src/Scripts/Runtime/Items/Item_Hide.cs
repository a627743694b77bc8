/*
 * Hides every UI Image under this object when the item master raises its hide event; the images
 * are gathered once in Awake.
 */
using UnityEngine;
using UnityEngine.UI;

namespace MelteVan
{
    public class Item_Hide : MonoBehaviour
    {
        private Item_Master itemMaster = null;
        private Image[] images = null;

        private void Awake()
        {
            SetInitialReferences();
        }

        void OnEnable()
        {
            itemMaster.EventHideItem += HideItem;
        }

        void OnDisable()
        {
            itemMaster.EventHideItem -= HideItem;
        }

        private void SetInitialReferences()
        {
            itemMaster = GetComponent<Item_Master>();
            images = GetComponentsInChildren<Image>();
        }

        private void HideItem()
        {
            // Images added under the object after Awake are not in this array and stay visible.
            if (images != null)
            {
                foreach (var image in images)
                {
                    image.enabled = false;
                }
            }
        }
    }
}
