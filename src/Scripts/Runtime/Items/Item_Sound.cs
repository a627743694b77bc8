/*
 * Plays the item's sounds: the pickup sound right away on pickup, and the use sound 0.2 s after a
 * use.
 */
using System.Collections;
using UnityEngine;

namespace MelteVan
{
    [RequireComponent(typeof(Item_Master))]
    [RequireComponent(typeof(Item_Data))]
    public class Item_Sound : MonoBehaviour
    {
        private Item_Data itemData = null;
        private Item_Master itemMaster = null;

        private void Awake()
        {
            SetInitialReferences();
        }

        private void OnEnable()
        {
            itemMaster.EventUseItem += UseItem;
            itemMaster.EventPickUpItem += PickUpItem;
        }

        private void OnDisable()
        {
            itemMaster.EventUseItem -= UseItem;
            itemMaster.EventPickUpItem -= PickUpItem;
        }

        private void SetInitialReferences()
        {
            itemMaster = GetComponent<Item_Master>();
            itemData = GetComponent<Item_Data>();
        }

        private void PickUpItem()
        {
            // The second argument passed to PlaySingle is 0 here, while other pickups in these
            // items pass other values.
            Singleton<SoundManager>.Instance.PlaySingle(itemData.itemStack.item.pickUpSound, 0);
        }

        IEnumerator UseWithDelay()
        {
            // If the GameObject is deactivated during this wait, Unity stops the coroutine and the
            // use sound is not played.
            yield return new WaitForSeconds(0.2f);
            Singleton<SoundManager>.Instance.PlaySingle(itemData.itemStack.item.useSound, 0);
        }

        private void UseItem()
        {
            //Play at the same time with drink
            StartCoroutine(UseWithDelay());
        }
    }
}
