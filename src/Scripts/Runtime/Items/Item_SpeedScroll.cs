/*
 * Adds a Speed buff to the player when its item is used, but only when the item's slug is the
 * small speed scroll.
 */
using UnityEngine;

namespace MelteVan
{
    [RequireComponent(typeof(Item_Master))]
    [RequireComponent(typeof(Item_Data))]
    public class Item_SpeedScroll : MonoBehaviour
    {
        private const string scrollName = "small_speed_scroll";

        private Item_Data itemData = null;
        private Item_Master itemMaster = null;
        /// <summary>
        /// Keeps the last buff this component created; it is replaced on each matching use.
        /// </summary>
        private PlayerBuff playerBuff = null;

        void Awake()
        {
            SetInitialReferences();
        }

        //UnityEvents
        void OnEnable()
        {
            itemMaster.EventUseItem += UseItem;
        }

        void OnDisable()
        {
            itemMaster.EventUseItem -= UseItem;
        }



        private void SetInitialReferences()
        {
            itemMaster = GetComponent<Item_Master>();
            itemData = GetComponent<Item_Data>();
        }

        private void UseItem()
        {
            // Other slugs return early, so this component can sit on any item without adding a
            // buff to it.
            if (itemData.itemStack.item.slug != scrollName)
            {
                return;
            }

            // Built from the item data like the speed potion, so both give the same kind of buff.
            playerBuff = new PlayerBuff(BuffTypes.Speed, itemData);
            MasterSingleton<Player_Master>.Instance.CallEventAddPlayerBuff(playerBuff);
        }
    }
}
