using System;
using System.Collections.Generic;

namespace MelteVan
{
    /// <summary>
    /// The player's progress. Saved with JsonUtility as the last part of the save string
    /// "ticks%playtime%json" (SocialManager_Storage): the field names are the save format.
    /// </summary>
    [Serializable]
    public class SaveData
    {
        public const int StartInventorySlotsCount = 35;
        public const int StartPotionBarLength = 4;
        public const int NoobModeRuns = 3;

        #region Resources

        public int goldQuantity;
        public int crystalsQuantity;

        #endregion

        #region Inventory

        public int inventorySlotsCount;
        /// <summary>Item id per inventory slot (characters slots first), -1 for an empty slot.</summary>
        public int[] itemIDs;
        /// <summary>Amount per inventory slot.</summary>
        public int[] quantity;
        public int potionBarLength;
        /// <summary>Index of the potion bar position in the settings dropdown.</summary>
        public int potionBarPosition;

        #endregion

        #region Quests and alchemy

        public List<DailyQuestState> dailyQuests;
        public long dailyQuestsDateInTicks;
        public List<RecipeCraftData> openedAlchemyRecipes;

        #endregion

        #region Levels

        /// <summary>Opened levels by real level index (1-based).</summary>
        public List<int> openedLevels;
        /// <summary>Best score per real level index - 1.</summary>
        public List<int> highScores;
        /// <summary>Best miles per real level index - 1.</summary>
        public List<int> highMiles;
        /// <summary>Names of the finished tutorials ("Alchemy", ...).</summary>
        public List<string> tutorials;

        #endregion

        #region Daily reward, wheel and rating

        public int rewardedDays;
        public int lastRewardDayIndex;
        public int lastWheelDayIndex;
        public int lastAppRateAsk;

        #endregion

        #region Flags

        public int noobModeRunsRemaining;
        public bool appRated;
        public bool adsRemoved;
        public bool noobModeEnabled;
        public bool tutorialFinished;
        public bool welcomeRewardReceived;
        public bool showTitleInTavern;
        public bool notifications;

        #endregion

        public SaveData()
        {
            Reset();
        }

        /// <summary>
        /// Back to the progress of a first launch.
        /// </summary>
        public void Reset()
        {
            goldQuantity = 0;
            crystalsQuantity = 0;

            inventorySlotsCount = StartInventorySlotsCount;
            itemIDs = new int[0];
            quantity = new int[0];
            potionBarLength = StartPotionBarLength;
            potionBarPosition = 0;

            dailyQuests = new List<DailyQuestState>();
            dailyQuestsDateInTicks = 0;
            openedAlchemyRecipes = new List<RecipeCraftData>();

            openedLevels = new List<int> { 1 };
            highScores = new List<int>();
            highMiles = new List<int>();
            tutorials = new List<string>();

            rewardedDays = 0;
            lastRewardDayIndex = 0;
            lastWheelDayIndex = 0;
            lastAppRateAsk = 0;

            noobModeRunsRemaining = NoobModeRuns;
            appRated = false;
            adsRemoved = false;
            noobModeEnabled = true;
            tutorialFinished = false;
            welcomeRewardReceived = false;
            showTitleInTavern = true;
            notifications = true;
        }
    }
}
