using System;
using System.Collections.Generic;
using UnityEngine;

namespace MelteVan
{
    /// <summary>
    /// The scene's table of prefabs by name, filled in the inspector. Instances are made with
    /// prefab.Spawn() and given back with Recycle() (see ObjectPool).
    /// </summary>
    public class PrefabContainer : MasterSingleton<PrefabContainer>
    {
        [Serializable]
        public class PrefabEntry
        {
            public PrefabNames name;
            public GameObject prefab;
        }

        #region Fields

        public List<PrefabEntry> prefabs = new List<PrefabEntry>();

        #endregion

        #region Methods

        public GameObject GetPrefab(PrefabNames prefabName)
        {
            foreach (var entry in prefabs)
            {
                if (entry.name == prefabName && entry.prefab != null)
                {
                    return entry.prefab;
                }
            }

            Log.Error("Prefab {0} is not set in the PrefabContainer", prefabName);
            return null;
        }

        #endregion
    }
}
