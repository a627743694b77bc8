/*
 * Answers the master's health-scroll query with this item's value, but only when the item's slug
 * is the small health scroll.
 */
using UnityEngine;

namespace MelteVan
{
    [RequireComponent(typeof(Item_Master))]
    [RequireComponent(typeof(Item_Data))]
    public class Item_HealthScroll : MonoBehaviour
    {       
        private const string scrollName = "small_health_scroll";

        private Item_Data itemData = null;
        private Item_Master itemMaster = null;

        private void Awake()
        {
            SetInitialReferences();
        }

        private void OnEnable()
        {
            itemMaster.EventGetScrollHealthValue += GetItemValue;
        }

        private void OnDisable()
        {
            itemMaster.EventGetScrollHealthValue -= GetItemValue;
        }

        private void SetInitialReferences()
        {
            itemMaster = GetComponent<Item_Master>();
            itemData = GetComponent<Item_Data>();
        }

        private int GetItemValue()
        {
            // Items with any other slug report 0, so this component can sit on items that are not
            // this scroll.
            if (itemData.itemStack.item.slug != scrollName)
            {
                return 0;
            }

            // Fractional values are rounded, so 2.6 reports 3.
            return Mathf.RoundToInt(itemData.itemStack.item.value);
        }
    }
}
