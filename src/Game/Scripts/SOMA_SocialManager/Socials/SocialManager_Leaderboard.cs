/*
 * Maps a level index to a Google Play Games leaderboard ID, then either shows that board or
 * submits a score to it, in response to events from SocialManager_Master. Showing uses
 * GameState.currentLevelIndex, while reporting uses the index passed with the event. A score is
 * submitted only when the local user is authenticated. A failed submission logs an error and
 * throws an exception inside the callback.
 */
using System;
using I2.Loc;

namespace MelteVan
{
    using GooglePlayGames;
    using UnityEngine;
    using UnityEngine.SocialPlatforms;

    public class SocialManager_Leaderboard : MonoBehaviour
    {
        private void OnEnable()
        {
            Singleton<SocialManager_Master>.Instance.EventReportScore += ReportScore;
            Singleton<SocialManager_Master>.Instance.EventShowLeaderboard += ShowLeaderboard;
        }

        private void OnDisable()
        {
            if (Singleton<SocialManager_Master>.Instance == null)
                return;
            
            Singleton<SocialManager_Master>.Instance.EventReportScore -= ReportScore;
            Singleton<SocialManager_Master>.Instance.EventShowLeaderboard -= ShowLeaderboard;
        }

        private void ShowLeaderboard()
        {
            // The board shown follows the current game state, not any previously reported score.
            string boardName = GetLeaderboardNameByLevel(GameState.currentLevelIndex);
            Debug.Log($"GameState.currentLevelIndex = {GameState.currentLevelIndex}, boardName = {boardName}");
            PlayGamesPlatform platform = Social.Active as PlayGamesPlatform;
            // On a platform other than Play Games, the default board is not set, but the generic
            // leaderboard UI is still opened.
            platform?.SetDefaultLeaderboardForUI(boardName);

            Social.ShowLeaderboardUI();
        }

        /// <summary>
        /// Leaderboard ID names, got from Google Play Games
        /// </summary>
        private string GetLeaderboardNameByLevel(int levelIndex)
        {
            string boardName;
            // Example: 2 returns the level 2 ID, while 0 or 4 fall into the default branch and
            // return the level 1 ID.
            switch (levelIndex)
            {
                case 1:
                    boardName = "LEADERBOARD_ID_LEVEL_1";
                    break;
                case 2:
                    boardName = "LEADERBOARD_ID_LEVEL_2";
                    break;
                case 3:
                    boardName = "LEADERBOARD_ID_LEVEL_3";
                    break;
                default:
                    boardName = "LEADERBOARD_ID_LEVEL_1";
                    break;
            }

            return boardName;
        }

        /// <summary>
        /// Reporting user score to Leaderboard
        /// </summary>
        /// <param name="score">points player got during game</param>
        /// <param name="levelIndex">The GameState.currentLevelIndex used to determine what leaderboard to send score to.</param>
        private void ReportScore(int score, int levelIndex)
        {
            string boardName = GetLeaderboardNameByLevel(levelIndex);
            
            Debug.Log($"Report score {score} in {boardName} board");

            if (string.IsNullOrEmpty(boardName))
                return;
            
            if (Social.localUser.authenticated)
            {
                // The int score is widened to the long parameter that Social.ReportScore expects.
                Social.ReportScore(score, boardName, (bool success) =>
                {
                    if (success)
                        return;
                    
                    Log.Error("Error while reporting score.");
                    throw new Exception();
                });
            }
        }
    }
}
