/*
 * Keeps GameState.saveData in PlayerPrefs or in one Google Play Games saved game, driven by the
 * load, save and reset events of SocialManager_Master. Every copy, local or cloud, is the same
 * string of tick stamp, playtime and JSON joined by '%'. The cloud calls set isSaving and then
 * open the same file, and SaveGameOpened uses that flag to either commit new data or read the
 * stored data. When both copies exist, SavedGameLoaded loads the one with the newer stamp. Results
 * go back through CallEventPrefsLoaded and CallEventPrefsSaved. In the editor only PlayerPrefs are
 * used.
 */
using System;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.SavedGame;
using I2.Loc;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace MelteVan
{
    public class SocialManager_Storage : MonoBehaviour
    {
        #region Fields

        /// <summary>
        /// Time.time when save data was last parsed in LoadFromString; saving does not change it.
        /// </summary>
        private float LastSave;
        /// <summary>
        /// Playtime in seconds read from the middle field of the last parsed save string.
        /// </summary>
        private float PlaytimeSinceSave;
        private bool started;
        /// <summary>
        /// Set by SaveCloudAndroid and LoadCloudAndroid just before their shared open call, so that
        /// SaveGameOpened knows whether to write or read.
        /// </summary>
        private bool isSaving;
        private const string cloudFileName = "meltevan_save";
        /// <summary>
        /// While true, unauthenticated saves skip ShowLocalSaveWarning; a cloud save clears it so
        /// the warning can show again after a later fall back to local storage.
        /// </summary>
        private bool localSaveWarned;

        #endregion

        #region Properties

        /// <summary>
        /// Example: playtime 100 loaded when Time.time was 20, and Time.time is now 50, gives 50 -
        /// 20 + 100 = 130 seconds.
        /// </summary>
        private float totalPlaytime => Time.time - LastSave + PlaytimeSinceSave;

        #endregion

        #region Methods

        protected void Awake()
        {
            // In the editor, scenes with a build index above 0 load PlayerPrefs here, and scene 0
            // does it in Start; both skip the warning.
            if (Application.isEditor)
                if (SceneManager.GetActiveScene().buildIndex > 0)
                {
                    Debug.Log("Load Local Awake");
                    LoadLocal();
                    localSaveWarned = true;
                }
        }

        private void OnEnable()
        {
            Singleton<SocialManager_Master>.Instance.EventLoadData += HandleLoadData;
            Singleton<SocialManager_Master>.Instance.EventSaveData += HandleSaveData;
            Singleton<SocialManager_Master>.Instance.EventResetSaveData += RestoreDefaults;
        }

        private void OnDisable()
        {
            // Unsubscribing is skipped when the master instance is null.
            if (Singleton<SocialManager_Master>.Instance == null) return;

            Singleton<SocialManager_Master>.Instance.EventLoadData -= HandleLoadData;
            Singleton<SocialManager_Master>.Instance.EventSaveData -= HandleSaveData;
            Singleton<SocialManager_Master>.Instance.EventResetSaveData -= RestoreDefaults;
        }

        private void Start()
        {
            // Editor scene 0 stays local-only and returns before Play Games is set up.
            if (Application.isEditor)
                if (SceneManager.GetActiveScene().buildIndex == 0)
                {
                    Debug.Log("Load Local Start");
                    LoadLocal();
                    localSaveWarned = true;
                    return;
                }

            // With cloud saving disabled, the local-save warning counts as already shown.
            if (Settings.gameSettings.disableCloudSave) localSaveWarned = true;

            InitializePlayGamesPlatform();

            // Editor-only wipe of save data; the flag is cleared first so the reset is not
            // repeated by a later Start.
            if (NeedClearPlayerPrefs())
            {
                Settings.gameSettings.clearPlayerPrefsOnStart = false;
                RestoreDefaults();
            }
        }

        private bool NeedClearPlayerPrefs()
        {
            return Application.isEditor && Settings.gameSettings != null &&
                   Settings.gameSettings.clearPlayerPrefsOnStart;
        }

        private void InitializePlayGamesPlatform()
        {
            // Saved games must be enabled in the configuration for the SavedGame API, and Activate
            // makes PlayGamesPlatform the Social.Active provider that the cloud methods cast to.
            PlayGamesClientConfiguration config =
                new PlayGamesClientConfiguration.Builder().EnableSavedGames().Build();

            PlayGamesPlatform.InitializeInstance(config);
            PlayGamesPlatform.Activate();
            if (!Settings.gameSettings.disableDebugMessages)
                PlayGamesPlatform.DebugLogEnabled = true;
        }

        private void HandleSaveData()
        {
            // A local-only save still raises the saved event so that listeners such as the cloud
            // icon finish.
            if (Settings.gameSettings.disableCloudSave)
            {
                SaveLocal();
                CallEventPrefsSaved();
                return;
            }

            // If the user is not signed in, the warning is shown once and the data is saved
            // locally.
            if (Social.localUser.authenticated)
                SaveCloudAndroid();
            else
            {
                if (!localSaveWarned) ShowLocalSaveWarning();

                SaveLocal();
                CallEventPrefsSaved();
            }
        }

        private void HandleLoadData()
        {
            if (Settings.gameSettings.disableCloudSave)
                LoadLocal();
            else if (Social.localUser.authenticated)
                LoadCloudAndroid();
            else
                LoadLocal();
        }

        public void SaveCloudAndroid()
        {
            // isSaving must be set before the open call because the callback reads it. The local
            // copy is written first, so PlayerPrefs holds the data even if the cloud write fails.
            // UseLongestPlaytime resolves conflicts by the played time committed in the metadata.
            isSaving = true;
            localSaveWarned = false;
            SaveLocal();
            ((PlayGamesPlatform) Social.Active).SavedGame.OpenWithAutomaticConflictResolution(cloudFileName,
                DataSource.ReadCacheOrNetwork,
                ConflictResolutionStrategy.UseLongestPlaytime, SaveGameOpened);
        }

        public void LoadCloudAndroid()
        {
            Log.Message("Loading save from cloud");
            // False makes SaveGameOpened read the cloud file instead of committing.
            isSaving = false;
            ((PlayGamesPlatform) Social.Active).SavedGame.OpenWithAutomaticConflictResolution(cloudFileName,
                DataSource.ReadCacheOrNetwork,
                ConflictResolutionStrategy.UseLongestPlaytime, SaveGameOpened);
        }

        private void SaveLocal()
        {
            PlayerPrefsHelper.Save(GamePrefs.SaveString, GetSaveString());
        }

        private void LoadLocal()
        {
            LoadFromString(PlayerPrefsHelper.GetString(GamePrefs.SaveString));
        }

        private void SaveGameOpened(SavedGameRequestStatus status, ISavedGameMetadata metadata)
        {
            if (status == SavedGameRequestStatus.Success)
            {
                if (isSaving)
                {
                    // The payload is a freshly built save string encoded as ASCII, and
                    // totalPlaytime becomes the played time used for conflict resolution.
                    byte[] savedData = System.Text.Encoding.ASCII.GetBytes(GetSaveString());
                    TimeSpan playedTime = TimeSpan.FromSeconds(totalPlaytime);

                    SavedGameMetadataUpdate updatedMetadata =
                        new SavedGameMetadataUpdate.Builder()
                            .WithUpdatedPlayedTime(playedTime)
                            .WithUpdatedDescription("Saved Game at " + DateTime.Now)
                            .Build();

                    ((PlayGamesPlatform) Social.Active).SavedGame.CommitUpdate(metadata, updatedMetadata, savedData,
                        SavedGameWritten);
                }
                else
                {
                    ((PlayGamesPlatform) Social.Active).SavedGame.ReadBinaryData(metadata, SavedGameLoaded);
                }
            }
            else
            {
                // If the file fails to open, a load falls back to PlayerPrefs and a save still
                // reports completion.
                Log.Warning("Error opening game: {0}", status);
                if (!isSaving) LoadLocal();
                else CallEventPrefsSaved();
            }
        }

        private void SavedGameLoaded(SavedGameRequestStatus status, byte[] data)
        {
            Debug.Log($"Google Play Games - SavedGameLoaded with status = {status}");
            if (status == SavedGameRequestStatus.Success)
            {
                string cloudData = System.Text.Encoding.ASCII.GetString(data);
                string localData = PlayerPrefsHelper.GetString(GamePrefs.SaveString);

                // Only a three-part string gives a tick stamp; an empty or malformed copy counts
                // as 0.
                ulong cloudTicks = 0;
                if (string.IsNullOrEmpty(cloudData) == false)
                    if (cloudData.Split('%').Length == 3)
                        cloudTicks = ulong.Parse(cloudData.Split('%')[0]);

                ulong localTicks = 0;
                if (string.IsNullOrEmpty(localData) == false)
                    if (localData.Split('%').Length == 3)
                        localTicks = ulong.Parse(localData.Split('%')[0]);

                // The newer stamp wins, and ties go to the cloud. Example: local 500 and cloud 400
                // loads local; both at 400 loads cloud.
                if (localTicks > 0 || cloudTicks > 0)
                {
                    if (localTicks > cloudTicks)
                        LoadFromString(localData);
                    else
                        LoadFromString(cloudData);

                    // Seeds PlayerPrefs with the cloud string when there was no local copy.
                    if (string.IsNullOrEmpty(localData))
                        PlayerPrefsHelper.Save(GamePrefs.SaveString, cloudData);
                }
                else
                {
                    // Neither copy has a usable stamp, so defaults are used; while signed in,
                    // those defaults are then saved to the cloud.
                    RestoreDefaults();
                }
            }
            else
            {
                Log.Error("Error reading game: {0}", status);
                LoadLocal();
            }
        }

        private void SavedGameWritten(SavedGameRequestStatus status, ISavedGameMetadata metadata)
        {
            // Completion is reported whatever the status.
            CallEventPrefsSaved();
            Log.DebugLog(status);
        }

        private void LoadFromString(string savedData)
        {
            // No data means a fresh start with defaults.
            if (string.IsNullOrEmpty(savedData))
            {
                RestoreDefaults();
                return;
            }

            try
            {
                string[] splitString = savedData.Split('%');

                // Three fields are needed: tick stamp, playtime and JSON. The stamp is only
                // compared in SavedGameLoaded.
                if (splitString.Length != 3)
                {
                    Debug.Log("Wrong saved data format.");
                    RestoreDefaults();
                    return;
                }

                GameState.saveData = JsonUtility.FromJson<SaveData>(splitString[2]);
                // If TryParse fails, PlaytimeSinceSave is set to 0. LastSave restarts the
                // elapsed-time clock from now.
                float.TryParse(splitString[1], out PlaytimeSinceSave);
                LastSave = Time.time;
                CallEventPrefsLoaded();
            }
            catch (Exception e)
            {
                // Any parsing exception also falls back to defaults.
                Log.Error("Error while parse savedData. Exception message: {0}, inner exception: {1} savedData = {2}",
                    e.Message, e.InnerException, savedData);
                RestoreDefaults();
            }
        }

        private void CallEventPrefsLoaded()
        {
            if (Singleton<SocialManager_Master>.Instance != null)
                Singleton<SocialManager_Master>.Instance.CallEventDataLoaded();
        }

        private void CallEventPrefsSaved()
        {
            if (Singleton<SocialManager_Master>.Instance != null) Singleton<SocialManager_Master>.Instance.CallEventDataSaved();
        }

        private void ShowLocalSaveWarning()
        {
            // When not playing or when there is no game manager, the flag stays false so a later
            // save can show the warning.
            if (!Application.isPlaying || MasterSingleton<GameManager_Master>.Instance == null) return;
            localSaveWarned = true;
            MasterSingleton<GameManager_Master>.Instance.CallEventShowNotification(
                ScriptLocalization.Unsorted.CloudSaveError,
                Colors.orange,
                5f);
        }

        private string GetSaveString()
        {
            // Example: ticks 12345 and playtime 130.5 give "12345%130.5%{json}". Readers split on
            // '%' and expect exactly three parts, so the JSON must contain no '%'.
            return DateTime.Now.Ticks + "%" + totalPlaytime + "%" + JsonUtility.ToJson(GameState.saveData);
        }

        private void RestoreDefaults()
        {
            Debug.Log("Restore default save data.");
            // The reset is announced as loaded data. While signed in, the defaults are pushed to
            // the cloud, which also overwrites the local copy through SaveCloudAndroid.
            GameState.saveData.Reset();
            CallEventPrefsLoaded();

            if (Social.localUser.authenticated)
            {
                SaveCloudAndroid();
                return;
            }
        }

        #endregion
    }
}
