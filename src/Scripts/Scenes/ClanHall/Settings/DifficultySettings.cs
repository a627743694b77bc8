/*
 * Holds difficulty tuning as one asset. The step distance and noob-mode limits sit at top level,
 * and the rest is in three nested groups of inspector-editable fields. It computes nothing itself.
 */
using System;
using UnityEngine;

namespace MelteVan
{
    /// <summary>
    /// How the game gets harder with distance: every DiffIncreaseDistance miles each value grows by its percent.
    /// </summary>
    public class DifficultySettings : ScriptableObject
    {
        /// <summary>
        /// Serializable lets Unity store this nested class inline in the asset and show it in the
        /// inspector, as with the other two groups.
        /// </summary>
        [Serializable]
        public class MainSettings
        {
            public float damageIncreaseProc = 5f;
        }

        [Serializable]
        public class CharactersSettings
        {
            public float initialPlayerSpeed = 8f;
            public float playerSpeedIncreaseProc = 2f;
            public float initialDragonSpeed = 7f;
            public float dragonSpeedIncreaseProc = 2f;
            public int initialDragonAttackPower = 10;
        }

        [Serializable]
        public class TrapsSettings
        {
            public float durabilityIncreaseProc = 5f;
            public float stalactiteFallDelayRange = 2f;
            public float stalactiteFallRangeDecreaseProc = 5f;
        }

        [Tooltip("Miles between two difficulty steps")]
        public int DiffIncreaseDistance = 100;
        [Tooltip("Noob mode ends at this mile")]
        public int noobModeMilesCount = 500;
        [Tooltip("Weight multiplier of traps and interactables in noob mode")]
        public float noobModeWeightReduction = 0.5f;

        /// <summary>
        /// Each group starts as a new instance, so a newly created asset already has its defaults
        /// and no group is null.
        /// </summary>
        public MainSettings Main = new MainSettings();
        public CharactersSettings Characters = new CharactersSettings();
        public TrapsSettings Traps = new TrapsSettings();
    }
}
