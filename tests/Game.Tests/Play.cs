/*
 * Drives the game from a fresh engine into a playable Episode1 run. StartEpisode1 writes a save
 * into PlayerPrefs, starts a session, waits for the tavern scene (build index 3), then loads scene
 * 5 and waits for the prepare window. ContinueRun dismisses that window, and StartRun chains both.
 * The static properties look up the player and level objects through MasterSingleton on every
 * read, so they follow whatever instances the current session holds. Tap and RunUntil send key
 * input through Host and advance time in steps of Host.FrameTime.
 */
using System;
using System.Linq;
using Example;
using GooglePlayGames;
using MelteVan;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
    /// <summary>A run reached as the game reaches it: a player who finished the tutorial goes from the tavern into
    /// Episode1 (scene 5), with the given save and inventory items (id, amount).</summary>
    static class Play
    {
        /// <summary>
        /// Each of these properties is resolved again on every read, and Body and Health also call
        /// GetComponent each time, so none of them holds on to a previous session's objects.
        /// </summary>
        public static Player_Master Knight => MasterSingleton<Player_Master>.Instance;
        public static Controller2D Body => Knight.GetComponent<Controller2D>();
        public static float KnightX => Knight.transform.position.x;
        public static int Health => Knight.GetComponent<Player_Health>().currentHealth;
        public static LevelManager_Master Level => MasterSingleton<LevelManager_Master>.Instance;
        public static Inventory_Master Inventory => MasterSingleton<Inventory_Master>.Instance;

        /// <summary>
        /// Starts at level 1 of episode 1.
        /// </summary>
        public static void StartEpisode1(Action<SaveData> edit = null, params (int id, int amount)[] items) =>
            StartEpisode1(edit, 1, items);

        /// <summary>The prepare window of the episode's level shows.</summary>
        public static void StartEpisode1(Action<SaveData> edit, int level, params (int id, int amount)[] items)
        {
            EngineHost.Reset();
            string dir = Session.Folder();
            var save = new SaveData();
            save.Reset();
            save.tutorialFinished = true;
            save.welcomeRewardReceived = true;
            // Ten empty slots, marked -1 with a quantity of zero. Items are written from index
            // CharacterSlotCount onward, so at most 10 − CharacterSlotCount of them fit in these
            // arrays.
            save.itemIDs = Enumerable.Repeat(-1, 10).ToArray();
            save.quantity = new int[10];
            for (int i = 0; i < items.Length; i++)
            {
                save.itemIDs[Inventory_Items.CharacterSlotCount + i] = items[i].id;
                save.quantity[Inventory_Items.CharacterSlotCount + i] = items[i].amount;
            }
            // The edit runs after the items are placed, so it can overwrite any slot, including
            // those below CharacterSlotCount.
            edit?.Invoke(save);
            // The save is stored as the current ticks, a fixed separator and the JSON of SaveData.
            // Save flushes PlayerPrefs before the session starts reading them.
            PlayerPrefs.SetString("SaveString", $"{DateTime.Now.Ticks}%0%{JsonUtility.ToJson(save)}");
            PlayerPrefs.SetInt("IntroShowed", 1);
            PlayerPrefs.Save();
            // These static lists of reported scores, progress and incremented achievements are
            // cleared so that entries from an earlier run do not carry over.
            Social.ReportedScores.Clear();
            Social.ReportedProgress.Clear();
            PlayGamesPlatform.IncrementedAchievements.Clear();

            Host.LogoDuration = 0f;
            Session.Start(dir);
            Assert.True(Host.WaitUntil(() => SceneManager.GetActiveScene().buildIndex == 3, 20), "the tavern is reached");
            // GameManager_Master has to exist before CallEventLoadScene dereferences it further
            // down.
            Host.WaitUntil(() => MasterSingleton<GameManager_Master>.Instance != null, 2);
            // the tavern's fortune wheel seeds Random with the clock and its lights draw from it until the tavern goes:
            // seeded again then, the level's chances repeat
            UnityEngine.Events.UnityAction<Scene> reseed = null;
            // The handler removes itself before reseeding. It therefore runs once, on the first
            // scene unload after it is added, and later scene changes leave the Random sequence
            // alone.
            reseed = _ =>
            {
                SceneManager.sceneUnloaded -= reseed;
                UnityEngine.Random.InitState(Host.Seed);
            };
            SceneManager.sceneUnloaded += reseed;
            // Episode and level are set before the load, so scene 5 opens with that level.
            GameState.SetCurrentEpisode(1);
            GameState.SetCurrentLevel(level);
            MasterSingleton<GameManager_Master>.Instance.CallEventLoadScene(5);
            WaitForPrepareWindow();
        }

        /// <summary>
        /// Ready means the Episode1 scene is active, the level manager exists and a visible
        /// Continue button is shown, all within 20 seconds.
        /// </summary>
        public static void WaitForPrepareWindow() =>
            Assert.True(Host.WaitUntil(() => SceneManager.GetActiveScene().name == "Episode1" && Level != null
                                             && Host.Visible<DoozyUI.UIButton>().Any(b => b.buttonName == "Continue"), 20),
                "the prepare window shows");

        public static void StartRun(Action<SaveData> edit = null, params (int id, int amount)[] items)
        {
            StartEpisode1(edit, items);
            ContinueRun();
        }

        public static void ContinueRun()
        {
            Assert.True(Host.Click("Continue"));
            // The run counts as started only once the pause flag is off and time runs at full
            // scale.
            Assert.True(Host.WaitUntil(() => !GameManager_Pause.gamePaused && Time.timeScale >= 1f, 10), "the run starts");
        }

        /// <summary>
        /// Holds the key for one frame, so each Tap also advances time by one frame.
        /// </summary>
        public static void Tap(string key)
        {
            Host.Press(key);
            Host.Wait(Host.FrameTime);
            Host.Release(key);
        }

        /// <summary>Runs on as a player would (breaking the obstacles in the way) until the condition holds.</summary>
        public static bool RunUntil(Func<bool> condition, float maxSeconds = 40f)
        {
            // Each pass advances one frame, either by Tap or by Wait, so the condition is checked
            // about maxSeconds / FrameTime times.
            for (float t = 0; t < maxSeconds; t += Host.FrameTime)
            {
                if (condition())
                {
                    return true;
                }
                // Space is tapped only while a destructable object is ahead; otherwise the knight
                // just keeps running.
                if (Body.collisions.destructableAhead)
                {
                    Tap("Space");
                }
                else
                {
                    Host.Wait(Host.FrameTime);
                }
            }
            // A last check after the time budget, so a condition first met on the final frame
            // still counts.
            return condition();
        }
    }
}
