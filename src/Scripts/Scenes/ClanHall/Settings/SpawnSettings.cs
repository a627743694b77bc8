using System;
using System.Linq;
using UnityEngine;

namespace MelteVan
{
    /// <summary>
    /// What a chest may hold besides gold: chance = baseChance * gain * block index, capped at maxChance (percent).
    /// </summary>
    [Serializable]
    public class ChestContentSettings
    {
        public float baseChance = 1f;
        public float gain = 1f;
        public int maxChance = 50;
    }

    /// <summary>
    /// Chances (percent) of gold and chests; each block without one raises the chance.
    /// </summary>
    [Serializable]
    public class TreasureSpawnSettings
    {
        public int initialGoldSpawnChance = 30;
        public int increaseGoldSpawnChanceByDistance = 10;
        public int initialChestSpawnChance = 10;
        public int increaseChestSpawnChanceByDistance = 5;
        public ChestContentSettings keySpawnSettings = new ChestContentSettings();
        public ChestContentSettings crystalSpawnSettings = new ChestContentSettings();
        public ChestContentSettings herbSpawnSettings = new ChestContentSettings();
    }

    /// <summary>
    /// Chances (percent) of a herb or a potion on a block's item spawn points.
    /// </summary>
    [Serializable]
    public class HerbsSpawnSettings
    {
        public int initialSpawnChance = 20;
        public int chanceIncByDistance = 5;
        public int potionSpawnChance = 20;
        public int itemSpawnMinMiles = 20;
    }

    /// <summary>
    /// How much the weight a block may spend on each kind of element grows with every difficulty step.
    /// </summary>
    [Serializable]
    public class SpawnWeightSettings
    {
        public int trapWeightIncByDistance = 5;
        public int treasureWeightIncByDistance = 2;
        public int interactableWeightIncByDistance = 3;
    }

    /// <summary>
    /// What the terrain blocks spawn, held by the Settings component.
    /// </summary>
    public class SpawnSettings : ScriptableObject
    {
        public TreasureSpawnSettings TreasureSpawnSettings = new TreasureSpawnSettings();
        public HerbsSpawnSettings HerbsSpawnSettings = new HerbsSpawnSettings();
        public SpawnWeightSettings Weight = new SpawnWeightSettings();

        [Tooltip("Blocks before the first crossing")]
        public int minBlockForCrossing = 10;
        [Tooltip("Blocks between two crossings")]
        public int spawnCrossingEveryBlock = 10;

        [Tooltip("Gold of one coin on the first level")]
        public int coinPrice = 1;
        [Tooltip("Gold a coin gains with every next level")]
        public int coinPriceIncByLevel = 1;

        [Tooltip("Herbs that may spawn, from a distance and a level on")]
        public ItemSpawnStack[] herbs = new ItemSpawnStack[0];

        /// <summary> The tutorial (RealLevelIndex -1) counts as level 1. </summary>
        private static int CurrentLevel => Mathf.Max(1, GameState.RealLevelIndex);

        public int GetCoinPrice()
        {
            // Example: coinPrice 1 and inc 1 on level 3 give 3 gold. The tutorial and level 1 give
            // coinPrice.
            return coinPrice + coinPriceIncByLevel * (CurrentLevel - 1);
        }

        /// <summary>
        /// A random herb allowed at this position on the current level, or null when none is.
        /// </summary>
        public ItemSpawnStack GetRandomHerb(Vector3 position)
        {
            // Both limits are inclusive. The pick is uniform among the allowed herbs, with no
            // weighting. The int Random.Range excludes its max, so every index can be drawn.
            var allowed = herbs.Where(h => h.minDistance <= position.x && h.minLevel <= CurrentLevel).ToArray();
            return allowed.Length == 0 ? null : allowed[UnityEngine.Random.Range(0, allowed.Length)];
        }

        /// <summary>
        /// A random potion that acts when picked up, or null when the database has none.
        /// </summary>
        public Item GetRandomPotion()
        {
            // Only potions flagged useOnPickup qualify, picked uniformly.
            var potions = ItemsDatabase.FetchItems(ItemTypes.Potion).Where(i => i.useOnPickup).ToArray();
            return potions.Length == 0 ? null : potions[UnityEngine.Random.Range(0, potions.Length)];
        }
    }
}
