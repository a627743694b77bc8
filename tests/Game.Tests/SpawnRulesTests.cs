/*
 * Checks how a spawn-point slot combines the settings of its elements. Element builds a GameObject
 * with an Element_SpawnSettings component whose private settings are set through Inspector.Set.
 * CalculateSpawnSetting then takes the elements of the requested type, or every element for
 * Combined. The assembly attribute turns off parallel test runs for the whole assembly, which the
 * game tests need because they share statics.
 */
using Example;
using MelteVan;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    public class SpawnRulesTests
    {
        /// <summary>
        /// Each element carries one settings object; only its type decides whether a typed slot
        /// counts it.
        /// </summary>
        static GameObject Element(SpawnPointType type, int chance, float gain, int minMile, int weight)
        {
            var go = new GameObject("element");
            var settings = go.AddComponent<Element_SpawnSettings>();
            Inspector.Set(settings, "spawnSettings", new ObjectSpawnSettings
            {
                spawnPointType = type, chance = chance, gain = gain, minMile = minMile, weight = weight
            });
            return go;
        }

        [Fact]
        public void SlotAveragesChancesAndSumsWeightsOfItsTypeOnly()
        {
            var slot = new BlockSpawnPointSlot
            {
                objects = new[]
                {
                    Element(SpawnPointType.Trap, 10, 0.5f, 100, 3),
                    Element(SpawnPointType.Trap, 15, 1.5f, 300, 4),
                    Element(SpawnPointType.Gold, 90, 9f, 900, 50),
                }
            };

            // Trap takes 10 and 15: chance 25/2 truncates to 12, gain (0.5+1.5)/2 = 1, minMile 300
            // from 100 and 300, weight 3+4 = 7; the Gold element is ignored.
            slot.CalculateSpawnSetting(SpawnPointType.Trap);

            Assert.Equal(12, slot.chance);
            Assert.Equal(1f, slot.gain);
            Assert.Equal(300, slot.minMile);
            Assert.Equal(7, slot.weight);
        }

        [Fact]
        public void CombinedSlotTakesEveryElement()
        {
            var slot = new BlockSpawnPointSlot
            {
                objects = new[] { Element(SpawnPointType.Trap, 10, 0f, 100, 3), Element(SpawnPointType.Gold, 21, 0f, 900, 50) }
            };

            // Combined takes both: chance 31/2 truncates to 15, minMile 900, weight 3+50 = 53.
            slot.CalculateSpawnSetting(SpawnPointType.Combined);

            Assert.Equal(15, slot.chance);
            Assert.Equal(900, slot.minMile);
            Assert.Equal(53, slot.weight);
        }
    }
}
