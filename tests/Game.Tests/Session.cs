using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Example;
using MelteVan;
using UnityEngine;

namespace Game.Tests
{
    /// <summary>The tests start the game again and again in one process: each start gets the project's statics as a new
    /// process has them, and each test's data folders go at its end.</summary>
    static class Session
    {
        /// <summary>
        /// Every folder made since the last End; End deletes them all and empties the list.
        /// </summary>
        static readonly List<string> folders = new List<string>();

        /// <summary>A new empty data folder, made the engine's; End removes it.</summary>
        public static string Folder()
        {
            // The GUID in "N" form is 32 hex digits with no hyphens, so folders of tests in one
            // run never share a name.
            string path = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(path);
            folders.Add(path);
            // Set as the folder is made, so prefs a test saves before Start already land in it.
            EngineHost.PersistentDataPath = path;
            return path;
        }

        /// <summary>Host.Start in a fresh session.</summary>
        public static void Start(string dataPath)
        {
            // These statics keep their values between tests in this process. Each is put back to a
            // fresh start's value before Host.Start can read it.
            EngineHost.Reset();
            GameState.saveData = new SaveData();
            GameState.currentEpisodeIndex = 0;
            GameState.currentLevelIndex = 1;
            GameState.goldSpawnChance = GameState.chestSpawnChance = GameState.currentItemSpawnChance = 0f;
            GameState.showIntroFromTavern = false;
            GameState.applicationStartTime = default;
            LoadingScreenManager.sceneToLoad = -1;
            LoadingScreenManager.waitForSaveLoaded = false;
            GameManager_Pause.gamePaused = false;
            GameManager_TimeScale.storedTimeScale = 0f;
            IntegrationManager_Master.FirebaseInitialized = false;
            IntegrationManager_Master.FirebaseApp = null;
            Shop_IAP.m_StoreController = null; // the store is initialised again (no receipts of a former session)
            typeof(SocialManager_Master).GetProperty(nameof(SocialManager_Master.saveLoaded)).SetValue(null, false);
            Settings.gameSettings = null;
            Settings.spriteLibrary = null;
            Settings.alchemyRecipes = null;
            Settings.soundLibrary = null;
            Settings.storeProducts = null;
            Settings.spawnSettings = null;
            Settings.difficultySettings = null;
            Settings.dailyQuests = null;
            // nor the tweens of a former session (a level's countdown would set the time scale in the next one)
            ((System.Collections.IList)typeof(DG.Tweening.DOTween).GetField("tweens", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).Clear();
            // the services' Instance is null from the application's quit on
            foreach (var type in typeof(Settings).Assembly.GetTypes())
            {
                // Only types deriving directly from Singleton<> match. Each closed generic type
                // has its own static field, so the flag is cleared for each service type.
                if (type.BaseType is { IsGenericType: true } singleton && singleton.GetGenericTypeDefinition() == typeof(Singleton<>))
                {
                    singleton.GetField("applicationIsQuitting", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
                }
            }
            Host.Start(dataPath);
        }

        /// <summary>The test's end: the game quits and the test's data folders go.</summary>
        public static void End()
        {
            // Quit comes before the folders go. The recursive delete removes everything the game
            // wrote in them.
            Host.Quit();
            foreach (string path in folders)
            {
                Directory.Delete(path, true);
            }
            // Emptied so the next test's End touches only that test's folders.
            folders.Clear();
        }
    }
}
