/*
 * Serializable pairing of an item name with a display color.
 */
using System;
using UnityEngine;

namespace MelteVan
{
    [Serializable]
    public class ItemColors
    {
        public string itemName;
        public Color itemColor;
    }
}
