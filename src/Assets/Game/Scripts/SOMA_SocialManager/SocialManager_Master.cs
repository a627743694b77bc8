/*
 * A singleton event hub for the social, achievement, leaderboard and save features: each Call
 * method raises its matching event with the arguments it was given, and does nothing when no
 * handler is attached. Components elsewhere in the game attach handlers in OnEnable and detach
 * them in OnDisable, so callers never reference those components directly. The only state kept
 * here is the static saveLoaded flag. CallEventDataLoaded is the only place that sets it.
 */
namespace MelteVan
{
    public class SocialManager_Master : Singleton<SocialManager_Master>
    {
        /// <summary>
        /// Static, so it can be read without going through the instance. Only CallEventDataLoaded
        /// writes it, and nothing in this class sets it back to false, so it stays true once the
        /// first load has been reported.
        /// </summary>
        public static bool saveLoaded { get; private set; }

        #region Socials Events

        public event System.Action EventSignIn;
        public void CallEventSignIn()
        {
            // The null-conditional call makes this a no-op when nothing is subscribed. Attached
            // handlers run synchronously, in the order they were added.
            EventSignIn?.Invoke();
        }

        public event System.Action EventSignOut;
        public void CallEventSignOut()
        {
            EventSignOut?.Invoke();
        }

        public event System.Action EventToggleSocialConnection;
        public void CallEventToggleSocialConnection()
        {
            EventToggleSocialConnection?.Invoke();
        }

        #endregion

        #region Achievements

        /// <summary>
        /// Incrementing (adding to current progress) achievement progress
        /// </summary>
        /// <param name="achievementName">Achievement name</param>
        /// <param name="steps">Increment by</param>
        public event System.Action<string, int> EventIncrementAchievement;
        public void CallEventIncrementAchievement(string achievementName, int steps)
        {
            EventIncrementAchievement?.Invoke(achievementName, steps);
        }

        /// <summary>
        /// Reset achievement. Used when you want to reset progress
        /// </summary>
        /// <param name="achievementName">Achievement name</param>
        public event System.Action<string> EventRestartAchievement;
        public void CallEventRestartAchievement(string achievementName)
        {
            EventRestartAchievement?.Invoke(achievementName);
        }

        /// <summary>
        /// Fail achievement
        /// </summary>
        /// <param name="achievementName">Achievement name</param>
        public event System.Action<string> EventFailAchievement;
        public void CallEventFailAchievement(string achievementName)
        {
            EventFailAchievement?.Invoke(achievementName);
        }

        /// <summary>
        /// Successfully finish achievement (click on achievement)
        /// </summary>
        /// <param name="achievementName">Achievement name</param>
        public event System.Action<string> EventEarnAchievement;
        public void CallEventEarnAchievement(string achievementName)
        {
            EventEarnAchievement?.Invoke(achievementName);
        }

        /// <summary>
        /// SocialManager_Achievements handles this event by passing the value to
        /// Social.ReportProgress. EventIncrementProgress below instead adds the value to the stored
        /// steps through PlayGamesPlatform.IncrementAchievement.
        /// </summary>
        public event System.Action<Achievement, int> EventReportProgress;
        public void CallEventReportProgress(Achievement achievement, int progress)
        {
            EventReportProgress?.Invoke(achievement, progress);
        }

        public event System.Action<Achievement, int> EventIncrementProgress;
        public void CallEventIncrementProgress(Achievement achievement, int progress)
        {
            EventIncrementProgress?.Invoke(achievement, progress);
        }

        public event System.Action EventShowAchievements;
        public void CallEventShowAchievements()
        {
            EventShowAchievements?.Invoke();
        }
        #endregion

        #region Leaderboard

        /// <summary>
        /// Report Leaderboard score
        /// </summary>
        /// <param name="score">Score. Recommend setting score on Leaderboard website as HIGH_SCORE base</param>
        public event System.Action<int, int> EventReportScore;
        /// <summary>
        /// The second argument is forwarded unchanged. SocialManager_Leaderboard uses it as a level
        /// index to pick the board: 1, 2 and 3 each select their own board, and any other value
        /// falls back to the level 1 board.
        /// </summary>
        public void CallEventReportScore(int score, int episodeIndex)
        {
            EventReportScore?.Invoke(score, episodeIndex);
        }

        /// <summary>
        /// Display Leaderboard screen
        /// </summary>
        public event System.Action EventShowLeaderboard;
        public void CallEventShowLeaderboard()
        {
            EventShowLeaderboard?.Invoke();
        }

        #endregion
        
        #region Save load

        public event System.Action EventLoadData;
        /// <summary>
        /// SocialManager_Authenticate raises this after a sign-in attempt completes, whether it
        /// succeeded or failed, or at start when the player has turned social off.
        /// </summary>
        public void CallEventLoadData()
        { 
            EventLoadData?.Invoke();
        }

        public event System.Action EventDataLoaded;
        public void CallEventDataLoaded()
        {
            // The flag is set before the event is invoked, so handlers that read saveLoaded
            // already see true.
            saveLoaded = true;
            EventDataLoaded?.Invoke();
        }

        public event System.Action EventDataSaved;
        public void CallEventDataSaved()
        {
            EventDataSaved?.Invoke();
        }

        public event System.Action EventSaveData;
        public void CallEventSaveData()
        {
            EventSaveData?.Invoke();
        }

        public event System.Action EventResetSaveData;
        public void CallEventResetSaveData()
        {
            EventResetSaveData?.Invoke();
        }

        #endregion
    }
}
