/*
 * Exercises the game's save, account, quit, rate, share, credits and cross-promo flows end to end
 * through a hosted engine. Each test builds a fresh device with Device (a new data folder plus
 * preset prefs and an optional local save), may write a cloud copy with SaveFromOtherDevice, then
 * starts the game with Launch and waits for the tavern. It then clicks UI by button name and
 * checks GameState.saveData, the stored prefs, the cloud copy, opened URLs, analytics events and
 * logged messages. The constructor resets the static fakes and Dispose ends the session, so every
 * test starts from the same shared state.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DoozyUI;
using Example;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.SavedGame;
using MelteVan;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
    /// <summary>Save and restore (J31), account (J32), quit, rate and share (J33), credits (J34), cross-promo (J35).</summary>
    public class SaveAccountTests : IDisposable
    {
        /// <summary>
        /// The saved-game name both cloud helpers open; J31 reads the game's cloud copy under it,
        /// so the game has to save under the same name for that test to pass.
        /// </summary>
        const string CloudFile = "meltevan_save";

        /// <summary>
        /// Messages of logged exceptions only; several tests end by asserting it is empty.
        /// </summary>
        readonly List<string> errors = new List<string>();
        /// <summary>
        /// Every logged message, whatever its type; one test clears it and then counts
        /// "CloudSaveError" messages.
        /// </summary>
        readonly List<string> log = new List<string>();

        /// <summary>
        /// xUnit makes a new instance for each test, so these resets of shared static fakes run
        /// before every test; the assembly also disables parallel runs, so no two tests share them
        /// at once.
        /// </summary>
        public SaveAccountTests()
        {
            Social.SignInFails = false;
            Social.ShownUI.Clear();
            PlayGamesPlatform.IncrementedAchievements.Clear();
            UnityEngine.Analytics.Analytics.Events.Clear();
            AndroidJavaObject.LastSharedText = AndroidJavaObject.LastSharedSubject = null;
            // Unsubscribed in Dispose, otherwise the handlers of earlier test instances would keep
            // collecting messages.
            Application.logMessageReceived += KeepLog;
        }

        public void Dispose()
        {
            Application.logMessageReceived -= KeepLog;
            // Quits the game and deletes the data folders this test created.
            Session.End();
        }

        void KeepLog(string message, string stack, LogType type)
        {
            log.Add(message);
            if (type == LogType.Exception)
            {
                errors.Add(message);
            }
        }

        /// <summary>
        /// Build index 3 is the tavern throughout; Launch and the run tests wait for it.
        /// </summary>
        static int Scene => SceneManager.GetActiveScene().buildIndex;

        /// <summary>
        /// Whole days since a fixed base date, truncated by the int cast; the tests compare the
        /// save's day indices, such as lastAppRateAsk, with this value.
        /// </summary>
        static int Today => (int)(DateTime.Now - new DateTime(2017, 1, 1)).TotalDays;

        static string Json(SaveData data) => JsonUtility.ToJson(data);

        /// <summary>
        /// A save past the tutorial whose reward and wheel day indices are today, so no daily
        /// reward is offered at launch. The edit runs last and can override anything, for example
        /// setting Today - 1 so the reward is offered.
        /// </summary>
        static SaveData Progress(Action<SaveData> edit = null)
        {
            var data = new SaveData();
            data.Reset();
            data.tutorialFinished = true;
            data.welcomeRewardReceived = true;
            data.tutorials.Add("Alchemy");
            data.lastRewardDayIndex = data.lastWheelDayIndex = Today;
            edit?.Invoke(data);
            return data;
        }

        /// <summary>The game's save string: "ticks%playtime%json".</summary>
        static string SaveString(SaveData data, TimeSpan age = default) => (DateTime.Now - age).Ticks + "%30%" + Json(data);

        /// <summary>A fresh device of a player past the tutorial; its local save as a former launch left it (none when null).</summary>
        static string Device(SaveData local, bool signedIn = true)
        {
            // Host statics are reset first; Session.Folder then makes a new folder and points the
            // engine's persistent path at it.
            EngineHost.Reset();
            string path = Session.Folder();
            // The prefs are written as an earlier launch would have left them.
            PlayerPrefsHelper.Save(GamePrefs.IntroShowed, true);
            PlayerPrefsHelper.Save(GamePrefs.SocialConnected, signedIn);
            if (local != null)
            {
                // The local save is stamped one hour old, so a cloud copy made with the default
                // age (now) is the newer one; MalformedCloudCopyOrSignedOutKeepsTheLocalSave
                // relies on this.
                PlayerPrefsHelper.Save(GamePrefs.SaveString, SaveString(local, TimeSpan.FromHours(1)));
            }
            return path;
        }

        /// <summary>The player's other device saves to the same account's cloud: the saved-games client of the sign-in service.</summary>
        static void SaveFromOtherDevice(string device, string saveString)
        {
            // The engine's data path is pointed at this device before the client is used, just as
            // CloudCopy does.
            EngineHost.PersistentDataPath = device;
            // The sign-in result is ignored; the commit status asserted below is what shows the
            // write worked.
            Social.localUser.Authenticate((success, error) => { });
            var client = PlayGamesPlatform.Instance.SavedGame;
            // The status starts as a failure, so the assertion passes only if the commit callback
            // has already run with Success when it is checked.
            var status = SavedGameRequestStatus.InternalError;
            client.OpenWithAutomaticConflictResolution(CloudFile, DataSource.ReadCacheOrNetwork, ConflictResolutionStrategy.UseLongestPlaytime,
                (opened, metadata) => client.CommitUpdate(metadata, new SavedGameMetadataUpdate.Builder().Build(),
                    System.Text.Encoding.ASCII.GetBytes(saveString), (written, _) => status = written));
            Assert.Equal(SavedGameRequestStatus.Success, status);
        }

        static string CloudCopy(string device)
        {
            // Stays null if the read callback has not run; otherwise it holds the ASCII decoding
            // of the stored bytes.
            string read = null;
            EngineHost.PersistentDataPath = device;
            var client = PlayGamesPlatform.Instance.SavedGame;
            // The same name, source and conflict strategy as SaveFromOtherDevice, so this reads
            // the copy written there or by the game.
            client.OpenWithAutomaticConflictResolution(CloudFile, DataSource.ReadCacheOrNetwork, ConflictResolutionStrategy.UseLongestPlaytime,
                (opened, metadata) => client.ReadBinaryData(metadata, (status, data) => read = System.Text.Encoding.ASCII.GetString(data)));
            return read;
        }

        /// <summary>Starts the game on the device and waits for the tavern and what its loading shows.</summary>
        static void Launch(string device)
        {
            // Session.Start resets the game's statics before starting the host, so every launch
            // behaves like a new process.
            Session.Start(device);
            // The message includes Host.Show() so a timeout reports what was on screen.
            Assert.True(Host.WaitUntil(() => Scene == 3, 20f), "the tavern is reached: " + Host.Show());
            // Extra time for the work the tavern does after loading, such as loading the cloud
            // save and opening dialogs.
            Host.Wait(2f);
        }

        static void Restart(string device)
        {
            // The data folder is kept, so the restarted game finds the prefs and save string left
            // by this run.
            Host.Quit();
            Launch(device);
        }

        /// <summary>From the tavern into a run of Episode1, as its episode button does (select the episode, play), then Continue.</summary>
        static void StartRun()
        {
            UnityEngine.Random.InitState(Host.Seed); // the tavern's fortune wheel seeds it with the clock: the level's chances repeat
            // The episode is selected before play, in the same order as the episode button.
            MasterSingleton<GameManager_Master>.Instance.CallEventSelectEpisode(1);
            MasterSingleton<GameManager_Master>.Instance.CallEventPlayGame();
            Assert.True(Host.WaitUntil(() => Shows("Continue"), 20f), "the prepare window shows");
            Assert.True(Host.Click("Continue"));
            // The run counts as started only when it is unpaused and the time scale is back to at
            // least 1.
            Assert.True(Host.WaitUntil(() => !GameManager_Pause.gamePaused && Time.timeScale >= 1f, 10f), "the run starts");
        }

        /// <summary>A hit the knight does not survive: the resurrection window comes up.</summary>
        static void Die()
        {
            Host.Wait(1f);
            // The damage is large enough that the knight does not survive, which brings up the
            // resurrection window.
            MasterSingleton<Player_Master>.Instance.CallEventTakeDamage(1000);
            Assert.True(Host.WaitUntil(() => Shows("Resurrect"), 20f), "the resurrection window shows");
            Host.Wait(0.5f);
        }

        static void PressBack()
        {
            // The key is held for 0.1 s and released, then 0.5 s is left for a dialog or the pause
            // menu to appear.
            Host.Press("Escape");
            Host.Wait(0.1f);
            Host.Release("Escape");
            Host.Wait(0.5f);
        }

        static void OpenSettings()
        {
            Assert.True(Host.Click("GoToSettingsMenu"));
            Host.Wait(0.5f);
        }

        static void CloseSettings()
        {
            Assert.True(Host.Click("Back"));
            Host.Wait(0.5f);
        }

        /// <summary>
        /// Matches visible buttons by their buttonName, not by the text shown on them.
        /// </summary>
        static bool Shows(string buttonName) => Host.Visible<UIButton>().Any(b => b.buttonName == buttonName);

        /// <summary>
        /// Needs an exact match of the whole text of a visible text component.
        /// </summary>
        static bool ShowsText(string text) => Host.Visible<TMP_Text>().Any(t => t.text == text);

        static ConfirmationWindowRefs Dialog => SceneReferences.GetReference<ConfirmationWindowRefs>();

        /// <summary>
        /// The window has to be visible and carry this title; titles are compared as the keys the
        /// game sets, such as "Quit" or "RateUsTitle".
        /// </summary>
        static bool DialogShown(string title) => Host.IsVisible(Dialog.gameObject) && Dialog.titleText.text == title;

        #region J31 Save and restore

        /// <summary>What the save string keeps of the player's progress.</summary>
        static string Kept(SaveData d) => string.Join(" | ", d.goldQuantity, d.crystalsQuantity, string.Join(",", d.itemIDs),
            string.Join(",", d.quantity), string.Join(",", d.openedLevels), string.Join(",", d.openedAlchemyRecipes.Select(r => r.recipeID)),
            string.Join(",", d.tutorials), d.tutorialFinished, string.Join(",", d.highScores), string.Join(",", d.highMiles),
            d.rewardedDays, d.lastRewardDayIndex);

        /// <summary>Progress made in the tavern and in a run is saved on the way (level end, scene change) and is back after a restart,
        /// locally and in the cloud copy.</summary>
        [Fact]
        public void J31_ProgressSurvivesARestart()
        {
            // The rewards were last taken yesterday, so the daily reward is offered at launch; the
            // gold starts at 100.
            var device = Device(Progress(d =>
            {
                d.goldQuantity = 100;
                d.openedLevels.Add(2);
                d.lastRewardDayIndex = d.lastWheelDayIndex = Today - 1;
            }));
            Launch(device);
            Assert.True(Host.Click("ClaimDailyReward"));
            Host.Wait(1f);
            // Claiming the reward adds 50: 100 becomes 150.
            Assert.Equal(150, GameState.saveData.goldQuantity);
            StartRun();
            // Any coin pickup pushes the gold above 150; StartRun's seeding makes the level's
            // chances repeat.
            Assert.True(Host.WaitUntil(() => GameState.saveData.goldQuantity > 150, 30f), "a coin picked up");
            Die();
            // Back on the resurrection window declines it and leads to the results.
            Assert.True(Host.Click("Back"));
            Assert.True(Host.WaitUntil(() => Shows("GoToLevelSelectFromGame"), 20f), "the results show");
            Assert.True(Host.Click("GoToLevelSelectFromGame"));
            Assert.True(Host.WaitUntil(() => Scene == 3, 20f), "back in the tavern");
            // A non-empty highMiles shows the run was recorded before the tavern was reached.
            Assert.NotEmpty(GameState.saveData.highMiles);
            // Snapshot of the progress fields before the restart, compared locally and against the
            // cloud copy afterwards.
            string kept = Kept(GameState.saveData);

            Restart(device);

            Assert.Equal(kept, Kept(GameState.saveData));
            // The reward day index is now today, so no reward is offered after the restart.
            Assert.False(Shows("ClaimDailyReward"));
            string cloud = CloudCopy(device);
            // The cloud value is "ticks%playtime%json"; index 2 of the split is the JSON.
            Assert.Equal(kept, Kept(JsonUtility.FromJson<SaveData>(cloud.Split('%')[2])));
        }

        /// <summary>Signed in, the newer of the local and the cloud copy is loaded at launch; a cloud copy on a new device is kept locally.</summary>
        [Theory]
        [InlineData(2, 1, 20)]
        [InlineData(1, 2, 10)]
        [InlineData(-1, 1, 20)]
        public void NewerOfLocalAndCloudCopyWins(int localAgeHours, int cloudAgeHours, int expectedGold)
        {
            // A device with no local save; a negative localAgeHours keeps it that way.
            var device = Device(null);
            if (localAgeHours >= 0)
            {
                PlayerPrefsHelper.Save(GamePrefs.SaveString, SaveString(Progress(d => d.goldQuantity = 10), TimeSpan.FromHours(localAgeHours)));
            }
            // Rows: local 2 h and cloud 1 h gives the cloud's 20; local 1 h and cloud 2 h gives
            // the local 10; no local save gives the cloud's 20.
            string cloud = SaveString(Progress(d => d.goldQuantity = 20), TimeSpan.FromHours(cloudAgeHours));
            SaveFromOtherDevice(device, cloud);

            Launch(device);

            Assert.Equal(expectedGold, GameState.saveData.goldQuantity);
            if (localAgeHours < 0)
            {
                // With no local save, the loaded cloud copy must also have been written to the
                // local save string.
                Assert.Contains("\"goldQuantity\":20", PlayerPrefsHelper.GetString(GamePrefs.SaveString));
            }
        }

        [Fact]
        public void MalformedCloudCopyOrSignedOutKeepsTheLocalSave()
        {
            var device = Device(Progress(d => d.goldQuantity = 10));
            // The unreadable cloud copy is newer than the one-hour-old local save, yet the local
            // 10 gold stays and no exception is logged.
            SaveFromOtherDevice(device, "broken save");
            Launch(device);
            Assert.Equal(10, GameState.saveData.goldQuantity);
            Assert.Empty(errors);

            device = Device(Progress(d => d.goldQuantity = 10), signedIn: false);
            // SaveFromOtherDevice signs in to write the newer cloud copy of 20, so the following
            // sign-out puts the device back to signed out before launch.
            SaveFromOtherDevice(device, SaveString(Progress(d => d.goldQuantity = 20)));
            PlayGamesPlatform.Instance.SignOut();
            Launch(device);
            Assert.False(Social.localUser.authenticated);
            Assert.Equal(10, GameState.saveData.goldQuantity);
        }

        [Fact]
        public void FailedCloudReadLoadsTheLocalSave()
        {
            var device = Device(Progress(d => d.goldQuantity = 10));
            SaveFromOtherDevice(device, SaveString(Progress(d => d.goldQuantity = 20)));
            // The cloud copy (20) is newer than the local save (10), so only the failed read
            // explains the local save being loaded.
            PlayGamesPlatform.FailNextReadForTest();
            Launch(device);
            Assert.Equal(10, GameState.saveData.goldQuantity);
        }

        #endregion

        #region J32 Account

        [Fact]
        public void J32_AccountSignsOutAndInAndOpensAchievementsAndLeaderboard()
        {
            Launch(Device(Progress()));
            OpenSettings();
            var account = SceneReferences.GetReference<AccountWindowRefs>();
            // The button text is compared as the raw key the game sets.
            Assert.Equal("Acc connected", account.accountButtonText.text);
            Assert.True(ShowsText("Player"));
            Assert.True(Host.Click("ShowAchievements"));
            Assert.True(Host.Click("ShowLeaderboard"));
            // The fake records the UIs in the order they were opened, with the leaderboard's id
            // appended.
            Assert.Equal(new[] { "achievements", "leaderboard:LEADERBOARD_ID_LEVEL_1" }, Social.ShownUI);

            // The same button toggles the account. Reading the pref with a default of true means a
            // missing key would fail the check below.
            Assert.True(Host.Click("GooglePlayGames"));
            Assert.False(Social.localUser.authenticated);
            Assert.False(PlayerPrefsHelper.GetBool(GamePrefs.SocialConnected, true));
            Assert.Equal("Acc disconnected", account.accountButtonText.text);
            Assert.False(Shows("ShowAchievements") || Shows("ShowLeaderboard") || ShowsText("Player"));

            Assert.True(Host.Click("GooglePlayGames"));
            Assert.True(Social.localUser.authenticated);
            Assert.True(PlayerPrefsHelper.GetBool(GamePrefs.SocialConnected, false));
            Assert.True(Shows("ShowAchievements") && Shows("ShowLeaderboard"));
        }

        /// <summary>Signed out, a save (closing the settings saves) goes to the local copy only, and the cloud-save notice is shown once.</summary>
        [Fact]
        public void SignedOutSavesLocallyAndShowsTheCloudNoticeOnce()
        {
            // Yesterday's reward is offered: the 10 gold becomes 60 after the claim.
            var device = Device(Progress(d =>
            {
                d.goldQuantity = 10;
                d.lastRewardDayIndex = d.lastWheelDayIndex = Today - 1;
            }));
            Launch(device);
            Assert.True(Host.Click("ClaimDailyReward"));
            // The cloud copy is read while still signed in; later it must be unchanged by saves
            // made while signed out.
            string cloud = CloudCopy(device);
            OpenSettings();
            Assert.True(Host.Click("GooglePlayGames"));
            // Only messages logged after the sign-out are counted below.
            log.Clear();

            // Two closings mean two saves, yet the notice must be logged only once.
            CloseSettings();
            OpenSettings();
            CloseSettings();

            Assert.Single(log, m => m.Contains("CloudSaveError"));
            Assert.Contains("\"goldQuantity\":60", PlayerPrefsHelper.GetString(GamePrefs.SaveString));
            // Sign in only to read the cloud copy, then sign out again so the restart comes up
            // signed out.
            Social.localUser.Authenticate((success, error) => { });
            Assert.Equal(cloud, CloudCopy(device));
            PlayGamesPlatform.Instance.SignOut();

            Restart(device);
            Assert.False(Social.localUser.authenticated);
            Assert.Equal(60, GameState.saveData.goldQuantity);
        }

        #endregion

        #region J33 Quit, rate us, share

        [Fact]
        public void J33_BackKeyAsksToQuitNoStaysYesSavesAndQuits()
        {
            // The reward is offered at launch, which gives a change to save before quitting.
            var device = Device(Progress(d => d.lastRewardDayIndex = d.lastWheelDayIndex = Today - 1));
            Launch(device);

            PressBack();
            Assert.True(DialogShown("Quit"));
            // In the quit dialog the right button stays and the left button quits.
            Assert.True(Host.Click("DialogRight"));
            Host.Wait(0.5f);
            Assert.False(Host.IsVisible(Dialog.gameObject));
            Assert.False(Host.QuitRequested);

            Assert.True(Host.Click("ClaimDailyReward"));
            PressBack();
            Assert.True(Host.Click("DialogLeft"));
            Assert.True(Host.QuitRequested);
            // The quit must have saved: the stored string ends with the current save data as JSON.
            Assert.EndsWith("%" + Json(GameState.saveData), PlayerPrefsHelper.GetString(GamePrefs.SaveString));
            Assert.Contains("\"goldQuantity\":50", PlayerPrefsHelper.GetString(GamePrefs.SaveString));
            // The host is quit explicitly before checking that nothing logged an exception.
            Host.Quit();
            Assert.Empty(errors);
        }

        /// <summary>A run reached through Play (the episodes panel), paused by the back key, then left for the tavern,
        /// where the back key asks to quit.</summary>
        [Fact]
        public void J33_BackKeyPausesARun()
        {
            Launch(Device(Progress()));
            Assert.True(Host.Click("Play"));
            StartRun();
            PressBack();
            Assert.True(GameManager_Pause.gamePaused);
            // Pausing sets the time scale to zero and shows the pause menu, not the quit dialog.
            Assert.Equal(0f, Time.timeScale);
            Assert.True(Shows("GoToLevelSelectFromGame"));
            Assert.False(Host.IsVisible(Dialog.gameObject));

            Assert.True(Host.Click("GoToLevelSelectFromGame"));
            Assert.True(Host.WaitUntil(() => Scene == 3, 20f), "the tavern is reached");
            // The same settle time Launch allows after the tavern loads.
            Host.Wait(2f);
            PressBack();
            Assert.True(DialogShown("Quit"));
        }

        [Fact]
        public void J33_ResultsShareHandsTheRunToTheShareSheet()
        {
            Launch(Device(Progress()));
            StartRun();
            Die();
            Assert.True(Host.Click("Back"));
            Assert.True(Host.WaitUntil(() => Shows("Share"), 20f), "the results show");
            Assert.True(Host.Click("Share"));
            Host.Wait(0.1f);
            // Subject and text are what the share call handed to the platform, as recorded by the
            // fake; the subject is compared as a key.
            Assert.Equal("ShareTitle", AndroidJavaObject.LastSharedSubject);
            Assert.StartsWith($"I ran {MasterSingleton<LevelManager_Master>.Instance.Miles} miles! ", AndroidJavaObject.LastSharedText);
        }

        [Fact]
        public void J33_RateUsAtTheTavernYesRecordsItAndOpensTheStore()
        {
            // Three rewarded days is enough progress for the dialog to appear at launch.
            var device = Device(Progress(d => d.rewardedDays = 3));
            Launch(device);
            Assert.True(DialogShown("RateUsTitle"));
            // Here the right button accepts: the app is marked rated, the ask day is set to today,
            // and the store page opens.
            Assert.True(Host.Click("DialogRight"));
            Assert.True(GameState.saveData.appRated);
            Assert.Equal(Today, GameState.saveData.lastAppRateAsk);
            Assert.Contains("market://details?id=com.example.meltevan", EngineHost.OpenedUrls);
        }

        /// <summary>The dialog waits a day after asking, is not shown once rated, and needs some progress.</summary>
        [Theory]
        [InlineData(false, 0, 3, false)]
        [InlineData(true, -5, 3, false)]
        [InlineData(false, -5, 0, false)]
        public void RateUsOnlyWhenItIsAGoodTime(bool appRated, int lastAskDays, int rewardedDays, bool asked)
        {
            // Rows: asked today, so it waits a day; already rated; no rewarded days. None of them
            // may show the dialog.
            Launch(Device(Progress(d =>
            {
                d.appRated = appRated;
                d.lastAppRateAsk = Today + lastAskDays;
                d.rewardedDays = rewardedDays;
            })));

            Assert.Equal(asked, DialogShown("RateUsTitle"));
        }

        #endregion

        #region J34 Credits

        [Fact]
        public void J34_CreditsScrollToTheEndAndCloseAndALinkOpensOnce()
        {
            Launch(Device(Progress()));
            OpenSettings();
            Assert.True(Host.Click("Credits"));
            Host.Wait(0.5f);
            // Single fails unless exactly one visible text has this name.
            var text = Host.Visible<TMP_Text>().Single(t => t.name == "CreditsText");
            foreach (var part in new[] { "The MelteVan team", "Sound designer", "Tavern Tales<br>Dragon Run", "By Attribution 4.0", "Our players" })
            {
                Assert.Contains(part, text.text);
            }
            Assert.True(ShowsText("Version 1.0 © " + DateTime.Now.Year));
            // The credits scroll their parent upward; within one second it must rise by more than
            // 150 units.
            float y = text.transform.parent.localPosition.y;
            Host.Wait(1f);
            Assert.True(text.transform.parent.localPosition.y > y + 150f);

            ScreenTap.At(Scenes.CreditsLinkRect.center);
            // One tap opens the link exactly once.
            Assert.Equal(new[] { Scenes.CreditsLink }, EngineHost.OpenedUrls);

            // The credits close by themselves at their end; the text must then be fully opaque
            // again.
            Assert.True(Host.WaitUntil(() => !Shows("CloseCredits"), 30f), "the credits close at their end");
            Assert.Equal(1f, text.color.a);
        }

        #endregion

        #region J35 Cross-promo

        /// <summary>
        /// Writes the cached promo list and one video file per game into the device folder; it must
        /// run before Launch.
        /// </summary>
        static void CachePromoList(string device, params string[] games)
        {
            string Game(string name)
            {
                // The id is the lower-cased name without spaces: "Orc Run" becomes "orcrun", which
                // gives the store URL the tests expect.
                string id = name.ToLowerInvariant().Replace(" ", "");
                // Only the video file is created; the preview, icon and banner names point to no
                // files.
                File.WriteAllText(Path.Combine(device, id + ".mp4"), "clip");
                return JsonUtility.ToJson(new RCP.RogueCrossPromo.PromoGameData
                {
                    folderName = name, appName = name, videoClip = id + ".mp4", videoPreviewImage = id + "_preview.png",
                    iconImage = id + "_icon.png", bannerImage = id + "_banner.png", iOSUrl = "", iOSBundleId = "",
                    androidUrl = "market://details?id=com.example." + id, androidBundleId = "com.example." + id,
                });
            }
            File.WriteAllText(Path.Combine(device, "meltevan.json"), "{\"promoGameData\":[" + string.Join(",", games.Select(Game)) + "]}");
        }

        /// <summary>
        /// True when any event with this name was recorded by the analytics fake since the
        /// constructor cleared it.
        /// </summary>
        static bool Analytics(string name) => UnityEngine.Analytics.Analytics.Events.Any(e => e.name == name);

        [Fact]
        public void J35_PromoDrawerAtTheTavernFromTheCachedListOpensAGame()
        {
            var device = Device(Progress());
            CachePromoList(device, "Knight Quest", "Orc Run");
            Launch(device);
            Assert.True(ShowsText("Knight Quest") && ShowsText("Orc Run"));
            Assert.True(Analytics("crosspromo_drawer_shown"));

            // Drawer entries are numbered from 1 in list order, so "DrawerGame 2" is the second
            // cached game, Orc Run.
            Assert.True(Host.Click("DrawerGame 2"));
            Assert.Equal(new[] { "market://details?id=com.example.orcrun" }, EngineHost.OpenedUrls);
            Assert.True(Analytics("crosspromo_drawer_clicked"));

            // The More Games window hides the drawer; closing it brings the drawer back.
            Assert.True(Host.Click("MoreGamesButton"));
            Host.Wait(0.5f);
            Assert.True(Host.Visible<TMP_Text>().Any(t => t.name == "MoreGamesGame 1" && t.text == "Knight Quest"));
            Assert.False(Host.Visible<TMP_Text>().Any(t => t.name.StartsWith("DrawerGame")));
            Assert.True(Host.Click("MoreGamesClose"));
            Host.Wait(0.5f);
            Assert.True(Host.Visible<TMP_Text>().Any(t => t.name == "DrawerGame 1"));
            Assert.True(Analytics("crosspromo_moregames_closed"));
            Assert.Empty(errors);
        }

        [Fact]
        public void J35_SingleGamePromoOnTheResurrectionWindow()
        {
            var device = Device(Progress());
            CachePromoList(device, "Orc Run");
            Launch(device);
            StartRun();
            Die();
            // With one game in the list, the resurrection window shows it as the single promo.
            Assert.True(Host.Visible<TMP_Text>().Any(t => t.name == "SingleGame" && t.text == "Orc Run"));
            Assert.True(Analytics("crosspromo_single_shown"));

            Assert.True(Host.Click("SingleGame"));
            Assert.Equal(new[] { "market://details?id=com.example.orcrun" }, EngineHost.OpenedUrls);
            Assert.True(Analytics("crosspromo_single_clicked"));
            // Back closes the resurrection window and the promo with it, which logs the closed
            // event.
            Assert.True(Host.Click("Back"));
            Host.Wait(0.5f);
            Assert.False(Host.Visible<TMP_Text>().Any(t => t.name == "SingleGame"));
            Assert.True(Analytics("crosspromo_single_closed"));
        }

        /// <summary>With no cached list and the promo server out of reach, the drawer and the single game stay hidden.</summary>
        [Fact]
        public void NoPromoListAndNoServerShowsNothingAndNothingFails()
        {
            // The request events are logged even though nothing can be shown.
            Launch(Device(Progress()));
            Assert.True(Analytics("crosspromo_drawer_requested"));
            Assert.False(Host.Visible<TMP_Text>().Any(t => t.name.StartsWith("DrawerGame")));

            StartRun();
            Die();
            Assert.True(Analytics("crosspromo_single_requested"));
            Assert.False(Host.Visible<TMP_Text>().Any(t => t.name == "SingleGame"));
            Assert.Empty(errors);
        }

        #endregion
    }
}
