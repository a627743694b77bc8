using System;
using UnityEngine;

namespace MelteVan
{
    /// <summary>
    /// JsonUtility for top-level arrays: the array is the "Items" field of a wrapper object,
    /// {"Items": [ ... ]} (as in items.json). A bare JSON array is wrapped first.
    /// </summary>
    public static class JsonHelper
    {
        public static T[] FromJson<T>(string json)
        {
            if (string.IsNullOrWhiteSpace(json))
            {
                return new T[0];
            }

            if (json.TrimStart().StartsWith("["))
            {
                json = "{\"Items\":" + json + "}";
            }

            Wrapper<T> wrapper = JsonUtility.FromJson<Wrapper<T>>(json);
            return wrapper != null && wrapper.Items != null ? wrapper.Items : new T[0];
        }

        [Serializable]
        private class Wrapper<T>
        {
            public T[] Items;
        }
    }
}
