/*
 * While enabled, listens for the sibling Item_Master use event and, on use, sends a Strength buff
 * built from the sibling Item_Data to the player. References are fetched in Awake so they exist
 * before OnEnable subscribes.
 */
using UnityEngine;

namespace MelteVan
{
    [RequireComponent(typeof(Item_Master))]
    [RequireComponent(typeof(Item_Data))]
    public class Item_StrengthPotion : MonoBehaviour
    {
        Item_Data itemData;
        Item_Master itemMaster;

        void Awake()
        {
            SetInitialReferences();
        }

        void OnEnable()
        {
            itemMaster.EventUseItem += UseItem;
        }

        void OnDisable()
        {
            itemMaster.EventUseItem -= UseItem;
        }

        void SetInitialReferences()
        {
            itemMaster = GetComponent<Item_Master>();
            itemData = GetComponent<Item_Data>();
        }

        void UseItem()
        {
            PlayerBuff playerBuff = new PlayerBuff(BuffTypes.Strength, itemData);

            MasterSingleton<Player_Master>.Instance.CallEventAddPlayerBuff(playerBuff);
        }
    }
}
