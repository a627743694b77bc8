/*
 * Launch-path tests that seed a device's prefs, start a session and check which scene the logo
 * scene hands over to: the intro, the tutorial level or the tavern, depending on whether the intro
 * was shown and whether the save says the tutorial is finished. Each test builds a fresh data
 * folder with Device, then Launch starts the session on it and waits for the scene index to leave
 * 0. Every test also ends its session through Dispose, so launches in one test do not carry over
 * into the next.
 */
using System;
using Example;
using MelteVan;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
    public class StartTests : IDisposable
    {
        /// <summary>
        /// xUnit makes a new instance for each test and disposes it afterwards, so the session any
        /// test started is ended before the next test runs.
        /// </summary>
        public void Dispose() => Session.End();

        static int Scene => SceneManager.GetActiveScene().buildIndex;

        /// <summary>A fresh data folder holding the prefs a former launch left (none when no save data).</summary>
        static string Device(bool introShowed = false, string saveData = null)
        {
            // The folder is taken first so that the prefs saved below go into this device's fresh
            // folder.
            string path = Session.Folder();
            if (introShowed)
            {
                PlayerPrefsHelper.Save(GamePrefs.IntroShowed, true);
            }
            if (saveData != null)
            {
                PlayerPrefsHelper.Save(GamePrefs.SaveString, saveData);
            }
            return path;
        }

        /// <summary>
        /// The save string is the current ticks, then "%12%", then the JSON of the save data; the
        /// tavern tests read the JSON back as the third '%'-separated part.
        /// </summary>
        static string SaveString(bool tutorialFinished, int gold = 0)
        {
            var data = new SaveData { tutorialFinished = tutorialFinished, goldQuantity = gold };
            return DateTime.Now.Ticks + "%12%" + JsonUtility.ToJson(data);
        }

        /// <summary>Launches the game and waits until the logo has handed over to the next scene.</summary>
        static int Launch(string device)
        {
            Session.Start(device);
            // A launch always starts in scene 0, the logo, so a nonzero index here would mean the
            // session had not started fresh.
            Assert.Equal(0, Scene);
            Assert.True(Host.WaitUntil(() => Scene != 0, 10f), "the logo never loaded the next scene");
            return Scene;
        }

        [Fact]
        public void LogoLoadsTheSaveAndGoesToIntroTutorialOrTavern()
        {
            // No prefs gives scene 2 (intro); an intro already shown with no save or an unfinished
            // tutorial gives 4 (tutorial level); a finished tutorial gives 3 (tavern). The gold
            // checks show the save was loaded before the handover.
            Assert.Equal(2, Launch(Device()));

            Assert.Equal(4, Launch(Device(introShowed: true)));

            Assert.Equal(4, Launch(Device(introShowed: true, SaveString(tutorialFinished: false, gold: 7))));
            Assert.Equal(7, GameState.saveData.goldQuantity);

            Assert.Equal(3, Launch(Device(introShowed: true, SaveString(tutorialFinished: true, gold: 9))));
            Assert.Equal(9, GameState.saveData.goldQuantity);
        }

        /// <summary>The README's start: a typed command with a number missing or misspelt is answered, and the game goes on.</summary>
        [Fact]
        public void TypedCommandWithABadNumberIsAnsweredAndTheGameGoesOn()
        {
            string device = Device();
            Session.Start(device);
            var screen = new System.IO.StringWriter();
            var (input, output) = (Console.In, Console.Out);
            // Each line is one typed command: a bad number of seconds, a touch missing its Y, a
            // touch with a non-numeric Y, then show and quit, so Main ends by itself.
            Console.SetIn(new System.IO.StringReader("wait soon\ntouch 10\ntouch 10 y\nshow\nquit\n"));
            Console.SetOut(screen);
            try
            {
                Assert.Equal(0, Program.Main(new[] { device }));
            }
            finally
            {
                (Host.RealTime, Host.Seed) = (false, 1);
                // The host's clock mode and seed, set just above, and both console streams are
                // reset in the finally block, so a failing Main cannot leave later tests reading
                // this script or writing into this buffer.
                Console.SetIn(input);
                Console.SetOut(output);
            }
            // Each malformed command gets its own reply, and Main still returns 0, which shows the
            // game went on past them.
            Assert.Contains("> 'soon' is not a number of seconds", screen.ToString());
            Assert.Contains("> no screen point '10': touch X Y", screen.ToString());
            Assert.Contains("> no screen point '10 y': touch X Y", screen.ToString());
        }

        [Fact]
        public void IntroSkipsToItsEndThenLoadsTheTutorialThroughTheLoadingScene()
        {
            Assert.Equal(2, Launch(Device()));
            var director = UnityEngine.Object.FindObjectOfType<PlayableDirector>();
            // After one second the intro's timeline is expected to be playing.
            Host.Wait(1f);
            Assert.Equal(PlayState.Playing, director.state);

            // The first Skip only stops the timeline: the scene stays 2 and IntroShowed is still
            // false.
            Assert.True(Host.Click("Skip"));
            Host.Wait(0.2f);
            Assert.NotEqual(PlayState.Playing, director.state);
            Assert.Equal(2, Scene);
            Assert.False(PlayerPrefsHelper.GetBool(GamePrefs.IntroShowed, false));

            // The second Skip saves IntroShowed and leaves through the loading scene (1) before
            // the tutorial level (4).
            Assert.True(Host.Click("Skip"));
            Assert.True(PlayerPrefsHelper.GetBool(GamePrefs.IntroShowed, false));
            Assert.True(Host.WaitUntil(() => Scene == 1, 2f), "the loading scene was not shown");
            Assert.True(Host.WaitUntil(() => Scene == 4, 10f), "the tutorial level was not loaded");
        }

        [Fact]
        public void ReplayIntroFromTheTavernSettingsGoesBackToTheTavern()
        {
            // A finished tutorial launches to the tavern; replaying the intro from its settings
            // goes to scene 2, and the two Skips then return to the tavern instead of the
            // tutorial.
            Assert.Equal(3, Launch(Device(introShowed: true, SaveString(tutorialFinished: true))));
            Host.Wait(1f);
            Assert.True(Host.Click("GoToSettingsMenu"));
            Host.Wait(0.5f);
            Assert.True(Host.Click("ReplayIntro"));
            Assert.True(Host.WaitUntil(() => Scene == 2, 5f), "the intro was not replayed");

            Assert.True(Host.Click("Skip"));
            Assert.True(Host.Click("Skip"));
            Assert.True(Host.WaitUntil(() => Scene == 3, 10f), "the intro did not go back to the tavern");
        }

        [Theory]
        [InlineData("")]
        [InlineData("637000000000000000%1%{not json")]
        public void BrokenSaveStringRestoresDefaultsAndStillLoadsTheGame(string saveString)
        {
            // An empty string and a string whose JSON does not parse both still lead to the
            // tutorial level (4), with saveLoaded set and gold and tutorialFinished at their
            // defaults.
            Assert.Equal(4, Launch(Device(introShowed: true, saveString)));

            Assert.True(SocialManager_Master.saveLoaded);
            Assert.Equal(0, GameState.saveData.goldQuantity);
            Assert.False(GameState.saveData.tutorialFinished);
        }
    }
}
