/*
 * Forwards achievement progress and display requests from SocialManager_Master to the social
 * platform. Progress is sent only while the local user is authenticated; otherwise the request is
 * dropped with no log. There are two routes: incremental progress goes through PlayGamesPlatform
 * and adds to the stored steps, while reported progress goes through the generic Social API as a
 * value. Results are only logged, and nothing is retried or queued.
 */
namespace MelteVan
{
    using System;
    using GooglePlayGames;
    using UnityEngine;
    using UnityEngine.SocialPlatforms;

    public class SocialManager_Achievements : MonoBehaviour
    {
        private void OnEnable()
        {
            Singleton<SocialManager_Master>.Instance.EventIncrementProgress += IncrementProgress;
            Singleton<SocialManager_Master>.Instance.EventReportProgress += ReportAchievementProgress;
            Singleton<SocialManager_Master>.Instance.EventShowAchievements += ShowAchievements;
        }

        private void OnDisable()
        {
            if (Singleton<SocialManager_Master>.Instance == null)
                return;

            Singleton<SocialManager_Master>.Instance.EventIncrementProgress -= IncrementProgress;
            Singleton<SocialManager_Master>.Instance.EventReportProgress -= ReportAchievementProgress;
            Singleton<SocialManager_Master>.Instance.EventShowAchievements -= ShowAchievements;
            
        }

        private void IncrementProgress(Achievement achievement, int progress)
        {
            if (Social.localUser.authenticated)
            {
                // The "as" cast yields null when the active platform is not Play Games. In that
                // case the increment is skipped even though the user is authenticated.
                PlayGamesPlatform gameServicesPlatform = Social.Active as PlayGamesPlatform;
                if (gameServicesPlatform != null)
                {
                    // The value is added to the achievement's current step count rather than
                    // replacing it.
                    gameServicesPlatform.IncrementAchievement(achievement.googleResourceID, progress, (bool success) =>
                    {
                        if (success)
                            Log.Info(Settings.gameSettings.logAchievementsMessages, "ACHIEVEMENT {0} progress sended to Gaoogle Play Games", achievement.name);
                        else
                        {
                            Log.Error("Error while reporting progress to GPG.");
                        }
                    });
                }
            }
        }

        private void ReportAchievementProgress(Achievement achievement, int progress)
        {
            if (Social.localUser.authenticated)
            {
                // Social.ReportProgress takes a double, so the int progress is widened implicitly.
                Social.ReportProgress(achievement.googleResourceID, progress, success =>
                {
                    if (success)
                        Log.Info(Settings.gameSettings.logAchievementsMessages, "ACHIEVEMENT {0} progress sended to Google Play Games", achievement.name);
                    else
                    {
                        Log.Error("Error while reporting progress to GPG.");
                    }
                });
            }
        }

        private void ShowAchievements()
        {
            // Unlike the two progress paths, this one opens the UI without checking
            // authentication.
            Social.ShowAchievementsUI();
        }

    }
}
