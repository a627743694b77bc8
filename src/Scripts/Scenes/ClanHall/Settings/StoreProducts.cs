using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;

namespace MelteVan
{
    /// <summary>
    /// In-app products registered with the store, and the gold prices of equipment by slot.
    /// </summary>
    public class StoreProducts : ScriptableObject
    {
        [Serializable]
        public class Products
        {
            public string productID;
            /// <summary>
            /// Tells Unity IAP whether the product is consumable, non-consumable or a subscription.
            /// </summary>
            public ProductType productType;
        }

        [Serializable]
        public class EquipmentPricing
        {
            public SlotTypes slotType;
            public int basePrice;
            public int priceGrow;
        }

        public List<Products> productList = new List<Products>();
        public List<EquipmentPricing> storeEquipmentPricing = new List<EquipmentPricing>();
    }
}
