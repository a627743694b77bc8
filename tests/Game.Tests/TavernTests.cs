/*
 * Tests a tavern scene change end to end: a helper seeds PlayerPrefs with a finished-tutorial save
 * and launches through the logo to build index 3, then the test counts EventSceneLoaded per load,
 * checks the load overlay's alpha on arrival and departure, and checks that a toggled setting is
 * saved before the next load.
 */
using System;
using DoozyUI;
using Example;
using MelteVan;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
    public class TavernTests : IDisposable
    {
        /// <summary>
        /// xUnit makes a new instance for each test and disposes it afterwards, so every test ends
        /// its own session.
        /// </summary>
        public void Dispose() => Session.End();

        static int Scene => SceneManager.GetActiveScene().buildIndex;

        /// <summary>A later launch of a player who has seen the intro and finished the tutorial (and the alchemy
        /// tutorial, which lets the daily reward show): the logo takes the game to the tavern.</summary>
        static void LaunchToTavern()
        {
            string path = Session.Folder();
            var data = new SaveData { tutorialFinished = true };
            data.tutorials.Add("Alchemy");
            PlayerPrefsHelper.Save(GamePrefs.IntroShowed, true);
            // The save string is ticks, a "%12%" separator, then the JSON, which SavedData reads
            // back.
            PlayerPrefsHelper.Save(GamePrefs.SaveString, DateTime.Now.Ticks + "%12%" + JsonUtility.ToJson(data));
            // With no logo delay, the 10-second wait covers only the scene load.
            Host.LogoDuration = 0f;
            Session.Start(path);
            Assert.True(Host.WaitUntil(() => Scene == 3, 10f), "the logo never loaded the tavern");
        }

        /// <summary>
        /// Splitting "ticks%12%json" on '%' yields [ticks, "12", json], so index 2 is the JSON.
        /// </summary>
        static SaveData SavedData() => JsonUtility.FromJson<SaveData>(PlayerPrefsHelper.GetString(GamePrefs.SaveString).Split('%')[2]);

        static CanvasGroup LoadOverlay => SceneReferences.GetReference<LoadOverlayRefs>().loadOverlayCanvasGroup;

        [Fact]
        public void SceneChangeFromTheTavernSavesShowsAndHidesTheOverlayAndFiresSceneLoaded()
        {
            int sceneLoaded = 0;
            // Each load of scene 3 brings a new GameManager_Master, so the counter is attached
            // once per load.
            UnityAction<Scene, LoadSceneMode> countSceneLoaded = (scene, mode) =>
            {
                if (scene.buildIndex == 3)
                {
                    MasterSingleton<GameManager_Master>.Instance.EventSceneLoaded += () => sceneLoaded++;
                }
            };
            SceneManager.sceneLoaded += countSceneLoaded;
            try
            {
                LaunchToTavern();

                // Arriving: the overlay covers the tavern, fades, then EventSceneLoaded and the SceneLoadedEvents (daily reward).
                Assert.True(LoadOverlay.alpha > 0.5f);
                // The counter is still zero while the overlay covers the scene, so
                // EventSceneLoaded fires only after the fade.
                Assert.Equal(0, sceneLoaded);
                Assert.True(Host.WaitUntil(() => sceneLoaded == 1, 2f), "EventSceneLoaded did not fire");
                Assert.True(LoadOverlay.alpha < 0.0001f);
                Assert.True(Host.WaitUntil(() => UIManager.GetUiElements("DailyRewardWindow")[0].isVisible, 1f), "SceneLoadedEvents did not run");
                // The reward records today's day count since the fixed epoch.
                Assert.Equal((int)(DateTime.Now - new DateTime(2017, 1, 1)).TotalDays, GameState.saveData.lastRewardDayIndex);

                // Leaving: a change the player made (the tavern's title hidden) is saved, the overlay shows, the next scene loads.
                bool titleShown = GameState.saveData.showTitleInTavern;
                // Clicking Caption toggles showTitleInTavern.
                Assert.True(Host.Click("Caption"));
                var tavern = MasterSingleton<GameManager_Master>.Instance;
                Assert.True(Host.Click("GoToLevelSelect"));
                // Checked right after the click, so the save has already been written before the
                // load starts.
                Assert.Equal(!titleShown, SavedData().showTitleInTavern);
                Assert.True(Host.WaitUntil(() => LoadOverlay.alpha > 0.99f, 3f), "the load overlay was not shown");
                // While the overlay is fully shown, the old scene and its instance are still live.
                Assert.Same(tavern, MasterSingleton<GameManager_Master>.Instance);

                Assert.True(Host.WaitUntil(() => MasterSingleton<GameManager_Master>.Instance != tavern, 3f), "no scene was loaded");
                // The new scene is again build index 3, which is why the counter reaches 2.
                Assert.Equal(3, Scene);
                Assert.True(Host.WaitUntil(() => sceneLoaded == 2, 3f), "EventSceneLoaded did not fire in the next scene");
                Assert.True(LoadOverlay.alpha < 0.0001f);
            }
            finally
            {
                // Unsubscribing stops later tests from adding counters.
                SceneManager.sceneLoaded -= countSceneLoaded;
            }
        }
    }
}
