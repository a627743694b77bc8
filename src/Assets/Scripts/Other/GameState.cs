using System;

namespace MelteVan
{
    /// <summary>
    /// The state of the running game: the save data and where the player is.
    /// Episode 0 is the tutorial (scenes "TL{level}"); the episodes from 1 on have LevelsPerEpisode
    /// levels each (scene "Episode{episode}"). Levels are 1-based; the first launch is episode 0 level 1.
    /// </summary>
    public static class GameState
    {
        public const int LevelsPerEpisode = 3;

        #region Fields

        public static SaveData saveData = new SaveData();

        public static int currentEpisodeIndex;
        public static int currentLevelIndex = 1;

        /// <summary>Spawn chances (percent) of the run, raised with the distance and reset when a spawn happens.</summary>
        public static float goldSpawnChance;
        public static float chestSpawnChance;
        public static float currentItemSpawnChance;

        /// <summary>The intro was opened from the tavern (played again), not on the first launch.</summary>
        public static bool showIntroFromTavern;
        public static DateTime applicationStartTime;

        #endregion

        #region Properties

        /// <summary>
        /// The level's index over all episodes (1-based: episode 1 level 1 is 1, episode 2 level 1 is
        /// LevelsPerEpisode + 1), used for the level's key item, unlock keys, opened levels, high scores
        /// and high miles. A tutorial level (episode 0) counts as its own level index: TL1 ends at a
        /// crossing with the first level's key (LevelManager_LevelComplete finishes the tutorial there).
        /// -1 when no level is set.
        /// </summary>
        public static int RealLevelIndex => GetRealLevelIndex(currentEpisodeIndex, currentLevelIndex);

        #endregion

        #region Methods

        public static int GetRealLevelIndex(int episodeIndex, int levelIndex)
        {
            if (levelIndex < 1)
            {
                return -1;
            }
            if (episodeIndex < 1)
            {
                return levelIndex;
            }
            return (episodeIndex - 1) * LevelsPerEpisode + levelIndex;
        }

        /// <summary>
        /// Selects the episode and starts it from its first level.
        /// </summary>
        public static void SetCurrentEpisode(int episodeIndex)
        {
            currentEpisodeIndex = episodeIndex;
            currentLevelIndex = 1;
        }

        public static void SetCurrentLevel(int levelIndex)
        {
            currentLevelIndex = levelIndex;
        }

        public static int GetLevelHighscore(int episodeIndex, int levelIndex)
        {
            return GetLevelValue(saveData.highScores, episodeIndex, levelIndex);
        }

        public static int GetLevelHighMiles(int episodeIndex, int levelIndex)
        {
            return GetLevelValue(saveData.highMiles, episodeIndex, levelIndex);
        }

        /// <summary>
        /// The localized name of the current episode (term "Episodes/Tutorial" or "Episodes/Episode_{index}").
        /// </summary>
        public static string GetEpisodeName()
        {
            string term = currentEpisodeIndex == 0 ? "Episodes/Tutorial" : "Episodes/Episode_" + currentEpisodeIndex;
            string name = I2.Loc.LocalizationManager.GetTranslation(term);
            return string.IsNullOrEmpty(name) ? term : name;
        }

        private static int GetLevelValue(System.Collections.Generic.List<int> values, int episodeIndex, int levelIndex)
        {
            int realLevelIndex = GetRealLevelIndex(episodeIndex, levelIndex);
            if (realLevelIndex < 1 || values == null || values.Count < realLevelIndex)
            {
                return 0;
            }
            return values[realLevelIndex - 1];
        }

        #endregion
    }
}
