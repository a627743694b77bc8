using System.Collections.Generic;
using System.Linq;

namespace MelteVan
{
    /// <summary>
    /// The level's achievement manager. Earned achievements and increments are handed on to
    /// SocialManager_Master (ReportProgress / IncrementProgress). It keeps the state of the current run
    /// (the manager lives in the level scene): an achievement failed in the run (e.g. "Invulnerable" once
    /// the knight takes damage) is not earned or incremented later in the run, until it is restarted.
    /// </summary>
    public class Achievements_Master : MasterSingleton<Achievements_Master>
    {
        private const int CompletedProgress = 100;

        #region Fields

        /// <summary>Achievements by name, with their Google Play Games ids (set in the inspector).</summary>
        public List<Achievement> achievements = new List<Achievement>();

        private readonly HashSet<string> failedInRun = new HashSet<string>();
        private readonly HashSet<string> earnedInRun = new HashSet<string>();

        #endregion

        #region Events

        public void CallEventEarnAchievement(string achievementName)
        {
            EarnAchievement(achievementName);
        }

        public void CallEventFailAchievement(string achievementName)
        {
            failedInRun.Add(achievementName);
        }

        public void CallEventIncrementAchievement(string achievementName, int steps)
        {
            IncrementAchievement(achievementName, steps);
        }

        public void CallEventRestartAchievement(string achievementName)
        {
            failedInRun.Remove(achievementName);
            earnedInRun.Remove(achievementName);
        }

        #endregion

        #region Methods

        private void EarnAchievement(string achievementName)
        {
            if (failedInRun.Contains(achievementName) || !earnedInRun.Add(achievementName))
            {
                return;
            }

            LogAchievement("ACHIEVEMENT {0} earned", achievementName);
            var socialManager = Singleton<SocialManager_Master>.Instance;
            if (socialManager != null)
            {
                socialManager.CallEventReportProgress(GetAchievement(achievementName), CompletedProgress);
            }
        }

        private void IncrementAchievement(string achievementName, int steps)
        {
            if (steps <= 0 || failedInRun.Contains(achievementName))
            {
                return;
            }

            var socialManager = Singleton<SocialManager_Master>.Instance;
            if (socialManager != null)
            {
                socialManager.CallEventIncrementProgress(GetAchievement(achievementName), steps);
            }
        }

        /// <summary>
        /// The achievement of that name; one missing from the list is reported under its name.
        /// </summary>
        private Achievement GetAchievement(string achievementName)
        {
            Achievement achievement = achievements.FirstOrDefault(a => a.name == achievementName);
            if (achievement == null)
            {
                achievement = new Achievement { name = achievementName, googleResourceID = achievementName };
                achievements.Add(achievement);
            }
            return achievement;
        }

        private static void LogAchievement(string format, params object[] args)
        {
            Log.Info(Settings.gameSettings != null && Settings.gameSettings.logAchievementsMessages, format, args);
        }

        #endregion
    }
}
