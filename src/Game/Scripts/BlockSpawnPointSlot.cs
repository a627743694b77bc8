/*
 * Combines the spawn settings of a slot's objects into one chance, gain, minimum mile and weight,
 * which BlockSpawnPoint reads when choosing and charging slots. These values mean nothing until
 * CalculateSpawnSetting runs, and they stay 0 if no object qualifies.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace MelteVan
{
    [System.Serializable]
    public class BlockSpawnPointSlot
    {
        public GameObject[] objects;

        // Calculated
        public int chance { get; private set; }
        public float gain { get; private set; }
        public int minMile { get; private set; }
        public int weight { get; private set; }

        /// <summary>
        /// These lists are filled by CollectTrapSpawnSetting and never cleared, so each calculation
        /// appends to whatever earlier ones added.
        /// </summary>
        readonly List<int> chances;
        readonly List<float> gains;
        readonly List<int> minMiles;
        readonly List<int> weights;

        public BlockSpawnPointSlot()
        {
            chances = new List<int>();
            gains = new List<float>();
            minMiles = new List<int>();
            weights = new List<int>();
        }

        public void CalculateSpawnSetting(SpawnPointType spawnPointType)
        {
            CollectTrapSpawnSetting(spawnPointType);
            const float noobModeChanceReduction = 1f;

            if (weights.Count == 0)
                return;

            // For example, chances 10 and 25 give 17, minMiles 100 and 300 give 300 so the slot
            // waits for its latest element, and weights 2 and 3 give 5.
            chance =
                Mathf.FloorToInt((float)chances.Average());
            gain =
                gains.Average();
            minMile = minMiles.Max();
            weight = Mathf.FloorToInt(weights.Sum() * noobModeChanceReduction);
        }

        public void CheckSpawnPoints(TerrainBlock_Master block, GameObject blockSpawnPoint)
        {
            foreach (var obj in objects)
            {
                if (obj == null)
                {
                    Debug.LogError(
                        $"Object in BlockSpawnPointSlot in Slot {blockSpawnPoint.name} in block {block.name} is not set.");
                }
            }
        }

        void CollectTrapSpawnSetting(SpawnPointType spawnPointType)
        {
            // Filter traps by spawnPointType (Gold or Trap)
            foreach (var element in objects)
            {
                // Null objects and objects without Element_SpawnSettings are skipped. A Combined
                // point accepts every element, whatever its own type.
                if (element == null) continue;
                var elementSettings = element.GetComponent<Element_SpawnSettings>();
                if (elementSettings == null) continue;

                if (spawnPointType == elementSettings.SpawnSettings.spawnPointType ||
                    spawnPointType == SpawnPointType.Combined)
                {
                    chances.Add(elementSettings.SpawnSettings.chance);
                    gains.Add(elementSettings.SpawnSettings.gain);
                    minMiles.Add(elementSettings.SpawnSettings.minMile);
                    weights.Add(elementSettings.SpawnSettings.weight);
                }
            }
        }
    }
}
