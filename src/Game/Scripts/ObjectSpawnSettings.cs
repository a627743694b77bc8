/*
 * Serializable per-element spawn values: point type, chance, gain, minimum mile and weight.
 */
using System;
using UnityEngine;

namespace MelteVan
{
    [Serializable]
    public class ObjectSpawnSettings
    {
        public SpawnPointType spawnPointType;
        public int chance;
        public float gain;
        public int minMile;
        public int weight;
    }
}
