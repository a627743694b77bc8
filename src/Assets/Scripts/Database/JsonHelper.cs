using System;
using UnityEngine;

namespace MelteVan
{
    /// <summary>
    /// JsonUtility for top-level arrays: the array is the "Items" field of a wrapper object,
    /// {"Items": [ ... ]} (as in items.json).
    /// </summary>
    public static class JsonHelper
    {
        public static T[] FromJson<T>(string json)
        {
            return JsonUtility.FromJson<Wrapper<T>>(json).Items;
        }

        [Serializable]
        private class Wrapper<T>
        {
            public T[] Items;
        }
    }
}
