/*
 * Publishes the inspector-assigned AutoReferencerBase components through a static list that each
 * Awake overwrites, so the most recently awakened instance serves every caller. Lookups compare
 * exact runtime types, so a subclass of T does not match.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace MelteVan
{
    public class SceneReferences : MonoBehaviour
    {
        public AutoReferencerBase[] _references;
        private static List<AutoReferencerBase> references;

        private void OnEnable()
        {
            CheckAsserts();
        }

        private void Awake()
        {
            references = _references.ToList();
        }

        void CheckAsserts()
        {
        }

        public static T GetReference<T>()
        {
            // Before any Awake has run, lookups return default, which is null for reference types.
            if (references == null)
            {
                return default(T);
            }
            foreach (var reference in references)
            {
                if (reference.GetType() == typeof(T))
                {
                    return (T)(object)reference;
                }
            }
            return default(T);
        }
        public static T[] GetReferences<T>()
        {
            List<T> found = new List<T>();
            if (references == null)
            {
                return found.ToArray();
            }
            foreach (var reference in references)
            {
                // Results keep the order of the serialized array, and with no matches the array is
                // empty.
                if (reference.GetType() == typeof(T))
                {
                    found.Add((T)(object)reference);
                }
            }
            return found.ToArray();
        }
    }
}
