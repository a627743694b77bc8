/*
 * Stores game-wide debug switches, tuning values and colors as one asset. Its only logic,
 * GetMaxItemLevel, combines the save data's opened levels with the maxItemLevel cap.
 */
using System.Linq;
using UnityEngine;

namespace MelteVan
{
    /// <summary>
    /// Game-wide switches and tuning, held by the Settings component.
    /// </summary>
    public class GameSettings : ScriptableObject
    {
        #region Debug switches

        public bool freePurchases;
        public bool playWithoutCourage;
        public bool godMode;
        public bool spawnPlayerInCustomPoint;
        public bool hidePrepareWindow;
        public bool disableCloudSave;
        public bool disableDragon;
        public bool disableStalactites;
        public bool disablePauseEffects;
        public bool disableDebugMessages;
        public bool clearPlayerPrefsOnStart;
        public bool showDebugTerrainInfo;
        public bool showMaskImageForTesting;
        public bool logAchievementsMessages;
        public float debugTimeScale = 1f;

        #endregion

        #region Game

        public bool useFixedUpdate;
        public int limitFrameRate = 60;
        public int dragThreshold = 10;
        public int potionPanelMaxSlotCount = 6;
        public float rewardedAdReloadTimeInMinutes = 5f;
        [Tooltip("Keys needed at the crossing, by real level index - 1")]
        public int[] levelUnlockKeysCount = new int[0];
        [Tooltip("Highest equipment level the shop sells")]
        public int maxItemLevel = 10;

        #endregion

        #region Colors

        public Color normalQuestColor = Color.white;
        public Color completedQuestColor = Color.green;
        /// <summary>
        /// These arrays start empty rather than null, so a fresh asset can be iterated before
        /// anything is assigned.
        /// </summary>
        public BuffColors[] buffColors = new BuffColors[0];
        public ItemColors[] potionColors = new ItemColors[0];

        #endregion

        /// <summary>
        /// Items up to the highest level the player has opened are for sale, capped by maxItemLevel.
        /// </summary>
        public int GetMaxItemLevel()
        {
            // Without save data, or with no opened levels (DefaultIfEmpty supplies 1), the level
            // counts as 1; otherwise the highest opened level is taken.
            int openedLevel = GameState.saveData == null
                ? 1
                : GameState.saveData.openedLevels.DefaultIfEmpty(1).Max();
            // The clamp also lifts a level below 1 up to 1. For example, opened levels {1, 3, 4}
            // with maxItemLevel 10 give 4, while a highest level of 12 gives 10.
            return Mathf.Clamp(openedLevel, 1, maxItemLevel);
        }
    }
}
