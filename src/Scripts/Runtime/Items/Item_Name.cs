/*
 * Sets the GameObject's name to the configured itemName once, in Start.
 */
using UnityEngine;
using UnityEngine.Assertions;

namespace MelteVan
{
    [RequireComponent(typeof(Item_Master))]
    public class Item_Name : MonoBehaviour
    {
        public string itemName;

        private void Start()
        {
            CheckAsserts();
            SetItemName();
        }

        private void SetItemName()
        {
            // An empty or unset itemName leaves the object with that name as well.
            transform.name = itemName;
        }

        private void CheckAsserts()
        {
        }
    }
}
