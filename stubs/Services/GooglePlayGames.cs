// Stand-in for Google Play Games (GooglePlayGames, .BasicApi, .BasicApi.SavedGame), a plain stand-in:
// the service is not rebuilt. PlayGamesPlatform becomes Social.Active, signs in the local player
// (see UnityEngine.Social), prints the achievement increments it records (the achievements view shows
// their steps), and keeps saved games as files in Application.persistentDataPath
// ("savedgames/<name>.bin" with "<name>.meta" holding the played time and description). Only a test's own
// call, PlayGamesPlatform.FailNextReadForTest(), makes the next read of a saved game fail.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.SavedGame;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames.BasicApi
{
    public class PlayGamesClientConfiguration
    {
        public bool SavedGamesEnabled { get; private set; }

        public class Builder
        {
            readonly PlayGamesClientConfiguration config = new PlayGamesClientConfiguration();
            public Builder EnableSavedGames() { config.SavedGamesEnabled = true; return this; }
            public PlayGamesClientConfiguration Build() => config;
        }
    }

    public enum DataSource { ReadCacheOrNetwork, ReadNetworkOnly }
}

namespace GooglePlayGames.BasicApi.SavedGame
{
    public enum SavedGameRequestStatus { Success = 1, TimeoutError = -1, InternalError = -2, AuthenticationError = -3, BadInputError = -4 }

    public enum ConflictResolutionStrategy { UseLongestPlaytime, UseOriginal, UseUnmerged, UseManual, UseLastKnownGood, UseMostRecentlySaved }

    public interface ISavedGameMetadata
    {
        bool IsOpen { get; }
        string Filename { get; }
        string Description { get; }
        TimeSpan TotalTimePlayed { get; }
        DateTime LastModifiedTimestamp { get; }
    }

    public struct SavedGameMetadataUpdate
    {
        public TimeSpan? UpdatedPlayedTime { get; private set; }
        public string UpdatedDescription { get; private set; }

        public struct Builder
        {
            TimeSpan? playedTime;
            string description;
            public Builder WithUpdatedPlayedTime(TimeSpan time) { playedTime = time; return this; }
            public Builder WithUpdatedDescription(string text) { description = text; return this; }
            public SavedGameMetadataUpdate Build() => new SavedGameMetadataUpdate { UpdatedPlayedTime = playedTime, UpdatedDescription = description };
        }
    }

    public interface ISavedGameClient
    {
        void OpenWithAutomaticConflictResolution(string filename, DataSource source, ConflictResolutionStrategy resolutionStrategy,
            Action<SavedGameRequestStatus, ISavedGameMetadata> callback);
        void ReadBinaryData(ISavedGameMetadata metadata, Action<SavedGameRequestStatus, byte[]> completedCallback);
        void CommitUpdate(ISavedGameMetadata metadata, SavedGameMetadataUpdate updateForMetadata, byte[] updatedBinaryData,
            Action<SavedGameRequestStatus, ISavedGameMetadata> callback);
    }

    /// <summary>Saved games as files; callbacks are invoked at once.</summary>
    internal class FileSavedGameClient : ISavedGameClient
    {
        class Metadata : ISavedGameMetadata
        {
            public bool IsOpen { get; set; }
            public string Filename { get; set; }
            public string Description { get; set; } = "";
            public TimeSpan TotalTimePlayed { get; set; }
            public DateTime LastModifiedTimestamp { get; set; }
        }

        readonly Func<SavedGameRequestStatus> access;
        /// <param name="access">Success when the player is signed in, else the status to answer.</param>
        internal FileSavedGameClient(Func<SavedGameRequestStatus> access) { this.access = access; }

        static string Folder => Path.Combine(Application.persistentDataPath, "savedgames");
        static string DataPath(string name) => Path.Combine(Folder, name + ".bin");
        static string MetaPath(string name) => Path.Combine(Folder, name + ".meta");

        /// <summary>
        /// The source and resolutionStrategy arguments are ignored here, and no conflict between
        /// saves is ever reported; the real Play Games client uses them to choose between cached
        /// and network data and to settle conflicting saves.
        /// </summary>
        public void OpenWithAutomaticConflictResolution(string filename, DataSource source, ConflictResolutionStrategy resolutionStrategy,
            Action<SavedGameRequestStatus, ISavedGameMetadata> callback)
        {
            if (access() != SavedGameRequestStatus.Success) { callback(access(), null); return; }
            if (string.IsNullOrEmpty(filename)) { callback(SavedGameRequestStatus.BadInputError, null); return; }
            var meta = new Metadata { Filename = filename, IsOpen = true };
            try
            {
                if (File.Exists(MetaPath(filename)))
                {
                    string[] lines = File.ReadAllLines(MetaPath(filename));
                    meta.TotalTimePlayed = TimeSpan.FromTicks(long.Parse(lines[0], CultureInfo.InvariantCulture));
                    meta.Description = lines.Length > 1 ? lines[1] : "";
                }
                if (File.Exists(DataPath(filename)))
                    meta.LastModifiedTimestamp = File.GetLastWriteTime(DataPath(filename));
            }
            catch (Exception e)
            {
                Debug.LogWarning("SavedGame: cannot read metadata of " + filename + ": " + e.Message);
                callback(SavedGameRequestStatus.InternalError, null);
                return;
            }
            callback(SavedGameRequestStatus.Success, meta);
        }

        public void ReadBinaryData(ISavedGameMetadata metadata, Action<SavedGameRequestStatus, byte[]> completedCallback)
        {
            if (metadata == null || !metadata.IsOpen) { completedCallback(SavedGameRequestStatus.BadInputError, null); return; }
            if (access() != SavedGameRequestStatus.Success) { completedCallback(access(), null); return; }
            if (PlayGamesPlatform.failNextRead) { PlayGamesPlatform.failNextRead = false; completedCallback(SavedGameRequestStatus.InternalError, null); return; }
            string path = DataPath(metadata.Filename);
            completedCallback(SavedGameRequestStatus.Success, File.Exists(path) ? File.ReadAllBytes(path) : new byte[0]);
        }

        public void CommitUpdate(ISavedGameMetadata metadata, SavedGameMetadataUpdate updateForMetadata, byte[] updatedBinaryData,
            Action<SavedGameRequestStatus, ISavedGameMetadata> callback)
        {
            if (metadata == null || !metadata.IsOpen || updatedBinaryData == null) { callback(SavedGameRequestStatus.BadInputError, null); return; }
            if (access() != SavedGameRequestStatus.Success) { callback(access(), null); return; }
            var meta = new Metadata
            {
                Filename = metadata.Filename,
                TotalTimePlayed = updateForMetadata.UpdatedPlayedTime ?? metadata.TotalTimePlayed,
                Description = (updateForMetadata.UpdatedDescription ?? metadata.Description ?? "").Replace('\n', ' '),
            };
            Directory.CreateDirectory(Folder);
            File.WriteAllBytes(DataPath(meta.Filename), updatedBinaryData);
            File.WriteAllLines(MetaPath(meta.Filename), new[] { meta.TotalTimePlayed.Ticks.ToString(CultureInfo.InvariantCulture), meta.Description });
            meta.LastModifiedTimestamp = File.GetLastWriteTime(DataPath(meta.Filename));
            callback(SavedGameRequestStatus.Success, meta);
        }
    }
}

namespace GooglePlayGames
{
    public class PlayGamesPlatform : Local
    {
        static PlayGamesPlatform instance;
        public static PlayGamesPlatform Instance => instance ??= new PlayGamesPlatform();
        public static bool DebugLogEnabled { get; set; }
        internal static bool failNextRead;
        public static void FailNextReadForTest() => failNextRead = true;

        /// <summary>Recorded calls of IncrementAchievement: (achievement id, steps).</summary>
        public static readonly List<(string id, int steps)> IncrementedAchievements = new List<(string, int)>();

        public PlayGamesClientConfiguration Configuration { get; private set; } = new PlayGamesClientConfiguration();
        public ISavedGameClient SavedGame { get; }
        string defaultLeaderboard;

        PlayGamesPlatform()
        {
            SavedGame = new FileSavedGameClient(() => localUser.authenticated ? SavedGameRequestStatus.Success : SavedGameRequestStatus.AuthenticationError);
        }

        public static void InitializeInstance(PlayGamesClientConfiguration configuration) => Instance.Configuration = configuration;

        public static PlayGamesPlatform Activate()
        {
            Social.Active = Instance;
            return Instance;
        }

        public void SignOut()
        {
            SignOutUser();
            Debug.Log("PlayGamesPlatform: signed out");
        }

        public void IncrementAchievement(string achievementID, int steps, Action<bool> callback)
        {
            bool ok = localUser.authenticated;
            if (ok)
            {
                IncrementedAchievements.Add((achievementID, steps));
                Debug.Log($"PlayGamesPlatform: achievement {achievementID} +{steps} steps");
            }
            callback?.Invoke(ok);
        }

        public override void ShowAchievementsUI() => ShowAchievements(IncrementedAchievements);

        public void SetDefaultLeaderboardForUI(string leaderboardId) => defaultLeaderboard = leaderboardId;

        public override void ShowLeaderboardUI() => ShowLeaderboard(string.IsNullOrEmpty(defaultLeaderboard) ? null : defaultLeaderboard);
    }
}
