/*
 * Tavern tests for daily quests, the daily reward and fortune wheel, courage, settings, reset and
 * tutorials, each driven through clicks as a player would. Device writes prefs for a player who
 * has passed both tutorials and has already had today's reward and spin; an optional edit changes
 * that save before it is written, and extra key/value prefs follow. LaunchToTavern starts the
 * session and waits for the tavern and its load overlay to clear, and Relaunch quits and launches
 * again on the same folder to check what was kept. Time-based rules are tested by writing past
 * dates into the save or the courage prefs rather than by waiting.
 */
using System;
using System.Globalization;
using System.Linq;
using DoozyUI;
using Example;
using I2.Loc;
using MelteVan;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
    /// <summary>The tavern's daily side (J25 daily quests, J26 daily reward and wheel, J27 courage, J29 settings, J30 reset,
    /// J36 tutorials), reached as the game reaches it; days and the courage timer pass by the dates the game saved.</summary>
    public class TavernDailyTests : IDisposable
    {
        /// <summary>
        /// Each test's session is ended after it, since xUnit disposes the instance made for every
        /// test.
        /// </summary>
        public void Dispose() => Session.End();

        #region Helpers

        static int Scene => SceneManager.GetActiveScene().buildIndex;

        /// <summary>The day index the daily reward and the wheel count (days since 2017-01-01).</summary>
        static int Today => (int)(DateTime.Now - new DateTime(2017, 1, 1)).TotalDays;

        static GameManager_Master Game => MasterSingleton<GameManager_Master>.Instance;

        static GameManager_Courage Courage => Game.GetComponent<GameManager_Courage>();

        static Inventory_Master Inventory => MasterSingleton<Inventory_Master>.Instance;

        /// <summary>A device whose former launches left the save data of a player past both tutorials who has had today's
        /// reward and spin (edit changes it), and these prefs.</summary>
        static string Device(Action<SaveData> edit = null, params (string key, object value)[] prefs)
        {
            string path = Session.Folder();
            // Both day indices set to Today mean neither the daily reward nor the wheel opens
            // unless edit moves them back.
            var data = new SaveData { tutorialFinished = true, welcomeRewardReceived = true, lastRewardDayIndex = Today, lastWheelDayIndex = Today };
            data.tutorials.Add("MenuTutorial");
            data.tutorials.Add("Alchemy");
            // The edit runs before the JSON is written, so whatever it changes is what the game
            // loads.
            edit?.Invoke(data);
            PlayerPrefsHelper.Save(GamePrefs.IntroShowed, true);
            // The same ticks, "%12%", JSON format as StartTests, which SavedData reads back by
            // splitting on '%'.
            PlayerPrefsHelper.Save(GamePrefs.SaveString, DateTime.Now.Ticks + "%12%" + JsonUtility.ToJson(data));
            foreach (var (key, value) in prefs)
            {
                // The extra prefs are saved after the save string, so they are in place before the
                // session starts.
                PlayerPrefsHelper.Save(key, value);
            }
            return path;
        }

        /// <summary>Launches the game and waits until the tavern has arrived (overlay gone, its SceneLoadedEvents run).</summary>
        static void LaunchToTavern(string device)
        {
            // A logo duration of zero makes the handover to the tavern start at once.
            Host.LogoDuration = 0f;
            Session.Start(device);
            Assert.True(Host.WaitUntil(() => Scene == 3, 10f), "the logo never loaded the tavern");
            // Waiting for the overlay's alpha to fall to almost zero lets the tavern's load-time
            // events run before the test clicks anything; the half second after gives windows
            // opened by those events time to appear.
            Assert.True(Host.WaitUntil(() => SceneReferences.GetReference<LoadOverlayRefs>().loadOverlayCanvasGroup.alpha < 0.0001f, 5f));
            Host.Wait(0.5f);
        }

        static void Relaunch(string device)
        {
            // Quitting first ends the running game, so the next launch reads only what the first
            // one saved into the same folder.
            Host.Quit();
            LaunchToTavern(device);
        }

        /// <summary>Clicks the button as soon as it is on the screen (its window may still be fading in).</summary>
        static void ClickWhenShown(string buttonName)
        {
            // Button visibility is polled for up to three seconds, so a window still fading in
            // does not fail the click.
            Assert.True(Host.WaitUntil(() => Host.Visible<UIButton>().Any(b => b.buttonName == buttonName), 3f), buttonName + " shows");
            Assert.True(Host.Click(buttonName));
        }

        static bool Shown(string element) => UIManager.GetUiElements(element).Any(e => e.isVisible);

        /// <summary>
        /// Index 2 of the '%'-split save string is the JSON after the ticks and the middle field,
        /// so this reads the save as written to the prefs, not the live GameState.
        /// </summary>
        static SaveData SavedData() => JsonUtility.FromJson<SaveData>(PlayerPrefsHelper.GetString(GamePrefs.SaveString).Split('%')[2]);

        /// <summary>An inventory with these stacks in its first bag slots (after the five character slots).</summary>
        static void Bag(SaveData data, params (int id, int amount)[] stacks)
        {
            // Both arrays are rebuilt at 40 entries with -1 meaning empty, so any stacks set
            // earlier are dropped.
            data.itemIDs = Enumerable.Repeat(-1, 40).ToArray();
            data.quantity = new int[40];
            for (int i = 0; i < stacks.Length; i++)
            {
                // Stacks go into slots 5, 6, and so on; for example Bag(d, (301, 6), (102, 3))
                // puts six of 301 in slot 5 and three of 102 in slot 6.
                data.itemIDs[5 + i] = stacks[i].id;
                data.quantity[5 + i] = stacks[i].amount;
            }
        }

        static int Amount(int itemID) => Inventory.GetItemAmount(ItemsDatabase.FetchItemByID(itemID));

        static QuestRefs[] QuestRows => SceneReferences.GetReference<QuestsWindowRefs>().quests;

        static void OpenQuests()
        {
            Assert.True(Host.Click("GoToQuestsMenu"));
            Assert.True(Host.WaitUntil(() => Shown("QuestsWindow"), 2f));
        }

        static void Back()
        {
            Assert.True(Host.Click("Back"));
            Host.Wait(0.5f);
        }

        /// <summary>The tavern's play flow: Play, then the episode's button; the level's prepare window shows.</summary>
        static void PlayEpisode1()
        {
            Assert.True(Host.Click("Play"));
            ClickWhenShown("Episode1");
            // Both the scene name and the Continue button must be present, because the scene loads
            // before its prepare window shows; a run only starts when Continue is clicked.
            Assert.True(Host.WaitUntil(() => SceneManager.GetActiveScene().name == "Episode1"
                                             && Host.Visible<UIButton>().Any(b => b.buttonName == "Continue"), 20f), "the prepare window shows");
        }

        static string CourageTimerText => SceneReferences.GetReference<ResourceBarRefs>().timerText.text;

        /// <summary>
        /// Formatting with the invariant culture keeps the timer string in the form the tests also
        /// build for the expected CourageTimer pref.
        /// </summary>
        static string UtcAgo(TimeSpan ago) => (DateTime.UtcNow - ago).ToString(CultureInfo.InvariantCulture);

        #endregion

        #region Jobs

        [Fact]
        public void J25_DailyQuestsShowFiveAndCraftingCompletesOneThatPaysItsCrystalsOnce()
        {
            LaunchToTavern(Device(d =>
            {
                // Quest index 4 comes first, so row 0 is "Craft 2 potions"; the current-tick date
                // keeps these quests from being renewed at launch.
                d.dailyQuests.AddRange(new[] { 4, 0, 1, 2, 3 }.Select(i => new DailyQuestState(i)));
                d.dailyQuestsDateInTicks = DateTime.Now.Ticks;
                // Six herbs of 301 are enough for exactly three crafts of the default recipe,
                // which takes two each.
                Bag(d, (301, 6));
            }));

            OpenQuests();
            Assert.Equal(new[] { "Craft 2 potions", "Collect 300 gold", "Run 500 miles", "Activate 3 obelisks", "Pick up 10 items" },
                QuestRows.Select(q => q.objectivesText.text));
            // Progress starts at 0/2 and the reward text is 3 crystals followed by a sprite tag.
            Assert.Equal("0/2", QuestRows[0].progressText.text);
            Assert.Equal("3<sprite=2>", QuestRows[0].rewardText.text);
            Assert.False(QuestRows[0].checkMark.gameObject.activeSelf);
            Back();

            Assert.True(Host.Click("GoToAlchemyMenu"));
            Host.Wait(1f);
            Assert.True(Host.Click("Craft"));
            Host.Wait(2f);
            // Quest progress is kept in the pref "qt" plus the quest index; after one craft "qt4"
            // is 1 and no crystals are paid yet.
            Assert.Equal(1, PlayerPrefsHelper.GetInt("qt4", 0));
            Assert.Equal(0, GameState.saveData.crystalsQuantity);
            Assert.True(Host.Click("Craft"));
            Host.Wait(2f);
            // The second craft reaches 2/2, so the quest completes and pays its 3 crystals.
            Assert.Equal(3, GameState.saveData.crystalsQuantity);
            Assert.True(GameState.saveData.dailyQuests[0].isCompleted);
            Assert.True(Host.Click("Craft"));
            Host.Wait(2f);
            // A third craft leaves crystals at 3, so a completed quest pays only once, and it uses
            // the last two herbs.
            Assert.Equal(3, GameState.saveData.crystalsQuantity);
            Assert.Equal(0, Amount(301));
            Back();

            OpenQuests();
            Assert.Equal("2/2", QuestRows[0].progressText.text);
            Assert.True(QuestRows[0].checkMark.gameObject.activeSelf);
            // The completed row turns its progress text to the settings' completed color, while
            // the gold quest in row 1 stays at 0/300.
            Assert.Equal(Settings.gameSettings.completedQuestColor, QuestRows[0].progressText.color);
            Assert.Equal("0/300", QuestRows[1].progressText.text);
            Assert.False(GameState.saveData.dailyQuests[1].isCompleted);
        }

        [Fact]
        public void J25_RunEventsAdvanceQuestsAndACompletedOneShowsItsBattleText()
        {
            LaunchToTavern(Device(d =>
            {
                // Row 0 is the gold quest (index 0); its progress pref "qt0" starts at 299 so that
                // the first gold picked up in the run completes it.
                d.dailyQuests.AddRange(new[] { 0, 1, 2, 3, 5 }.Select(i => new DailyQuestState(i)));
                d.dailyQuestsDateInTicks = DateTime.Now.Ticks;
            }, ("qt0", 299)));
            PlayEpisode1();
            Assert.True(Host.Click("Continue"));

            Assert.True(Host.WaitUntil(() => GameState.saveData.dailyQuests[0].isCompleted, 30f), "the gold quest is completed");
            // Completing the gold quest pays 2 crystals, and the completion line shows on the
            // screen with the localized Completed text.
            Assert.Equal(2, GameState.saveData.crystalsQuantity);
            Assert.True(PlayerPrefsHelper.GetInt("qt0", 0) >= 300);
            Assert.Contains(Host.Visible<TMPro.TMP_Text>(), t => t.text == "Collect 300 gold - " + ScriptLocalization.Quests.Completed);

            // the run ends (the knight dies): the miles quest takes the run's miles
            Host.Wait(1f);
            // Calling the die event ends the run; the miles quest's progress pref then holds
            // exactly the level's mileage, which stays below its target so the quest is not
            // completed.
            MasterSingleton<Player_Master>.Instance.CallEventDie();
            int miles = MasterSingleton<LevelManager_Master>.Instance.GetComponent<LevelManager_Mileage>().miles;
            Assert.True(miles > 0);
            Assert.Equal(miles, PlayerPrefsHelper.GetInt("qt1", 0));
            Assert.False(GameState.saveData.dailyQuests[1].isCompleted);
        }

        [Fact]
        public void J26_DailyRewardPaysByStreakThenTheWheelPaysOneSpinAndBothWaitForTomorrow()
        {
            // Both day indices at 0 make the reward and the wheel due; rewardedDays left at its
            // default gives a first-day streak.
            string device = Device(d => d.lastRewardDayIndex = d.lastWheelDayIndex = 0);
            LaunchToTavern(device);

            Assert.True(Shown("DailyRewardWindow"));
            var window = SceneReferences.GetReference<DailyRewardWindowRefs>();
            // The first day shows 50 gold and 1 crystal, tomorrow 100 and 2, and 29 days left; the
            // wheel stays closed until the reward is claimed.
            Assert.Equal(("50", "1", "100", "2"), (window.todayGoldText.text, window.todayCrystalText.text, window.tomorrowGoldText.text, window.tomorrowCrystalText.text));
            Assert.Equal(string.Format(ScriptLocalization.Rewards.DaysLeft, 29), window.daysLeftText.text);
            Assert.False(Shown("FortuneWheelWindow"));

            ClickWhenShown("ClaimDailyReward");
            Assert.Equal((50, 1), (GameState.saveData.goldQuantity, GameState.saveData.crystalsQuantity));
            Assert.True(Host.WaitUntil(() => Shown("FortuneWheelWindow"), 3f), "the wheel follows the reward");
            Assert.False(Shown("DailyRewardWindow"));

            var wheel = Game.GetComponent<GameManager_FortuneWheel>();
            int gold = GameState.saveData.goldQuantity, crystals = GameState.saveData.crystalsQuantity, courage = Courage.courageCount;
            ClickWhenShown("Spin");
            Assert.True(Host.WaitUntil(() => Shown("WinRewardWindow"), 5f), "the spin shows its reward");
            // The wheel's private reward list and winner index are read through Inspector, so the
            // expected amounts follow whichever reward the spin lands on.
            var won = ((System.Collections.Generic.List<Reward>)Inspector.Get(wheel, "rewards"))[(int)Inspector.Get(wheel, "winnerIndex")];
            Assert.Equal("x " + won.amount, SceneReferences.GetReference<WinRewardWindowRefs>().rewardCountText.text);
            Assert.Equal(gold + (won.rewardType == RewardTypes.Gold ? won.amount : 0), GameState.saveData.goldQuantity);
            Assert.Equal(crystals + (won.rewardType == RewardTypes.Crystals ? won.amount : 0), GameState.saveData.crystalsQuantity);
            // A courage win is expected to give at least the maximum of 5 plus the amount; other
            // reward types leave courage as it was.
            Assert.Equal(won.rewardType == RewardTypes.Courage ? Math.Max(5, courage) + won.amount : courage, Courage.courageCount);
            if (won.rewardType == RewardTypes.Items)
            {
                Assert.Equal(1, Amount(won.randomItemID));
            }
            var saved = SavedData();
            // The saved JSON has both day indices at Today, a streak of 1 and the same gold as
            // memory, which shows that claiming and spinning are written to the prefs.
            Assert.Equal((Today, Today, 1, GameState.saveData.goldQuantity), (saved.lastRewardDayIndex, saved.lastWheelDayIndex, saved.rewardedDays, saved.goldQuantity));

            ClickWhenShown("Continue");
            Assert.True(Host.WaitUntil(() => !Shown("FortuneWheelWindow") && !Shown("WinRewardWindow"), 3f));

            // a second launch the same day: neither the reward nor the wheel
            int goldAfter = GameState.saveData.goldQuantity;
            // The same device, relaunched on the same day, opens neither window and pays nothing
            // more.
            Relaunch(device);
            Host.Wait(1f);
            Assert.False(Shown("DailyRewardWindow"));
            Assert.False(Shown("FortuneWheelWindow"));
            Assert.Equal(goldAfter, GameState.saveData.goldQuantity);
            Assert.Equal(1, GameState.saveData.rewardedDays);
        }

        [Fact]
        public void J27_AnEpisodeRunSpendsCourageAndSchedulesTheNotificationForWhenItIsFull()
        {
            string device = Device();
            LaunchToTavern(device);
            Assert.Equal("5", SceneReferences.GetReference<ResourceBarRefs>().courageText.text);
            // Notifications sent during launch are cleared, so only the one the run schedules is
            // counted.
            LocalNotification.Sent.Clear();

            PlayEpisode1();
            Assert.True(Host.Click("Continue"));
            // Starting a run spends one courage point, from 5 to 4, and saves the new count to the
            // CourageCount pref.
            Assert.True(Host.WaitUntil(() => Courage.courageCount == 4, 5f), "the run spends one");
            Assert.Equal(4, PlayerPrefsHelper.GetInt(GamePrefs.CourageCount, 0));
            var note = Assert.Single(LocalNotification.Sent);
            Assert.Equal(101, note.id);
            // One missing point is scheduled as notification id 101 with a delay between 29 and 30
            // minutes, the time the point takes to come back.
            Assert.InRange(note.delayMs, 29 * 60 * 1000, 30 * 60 * 1000);

            // the next launch counts the timer from the saved time
            Relaunch(device);
            Assert.Equal(4, Courage.courageCount);
            // The relaunch shows the timer counting from the saved start time, so it reads 29
            // minutes and some seconds rather than starting again at 30.
            Assert.StartsWith("29:", CourageTimerText);
        }

        [Fact]
        public void J29_SoundAndMusicSwitchesMuteAndAreKeptAndThePotionBarPositionPlacesTheBar()
        {
            string device = Device();
            LaunchToTavern(device);
            var settings = SceneReferences.GetReference<SettingsWindowRefs>();
            Assert.True(Host.Click("GoToSettingsMenu"));
            Host.Wait(0.5f);
            // Switch on means sound is not muted, so the switch shows the reverse of MuteSound.
            Assert.True(settings.soundSwitchButton.isOn && !SoundManager.Instance.MuteSound);

            Assert.True(Host.Click("MuteSound"));
            Assert.True(SoundManager.Instance.MuteSound);
            Assert.False(SoundManager.Instance.MuteMusic);
            // Muting sound is written straight to the "SoundMute" pref, and it leaves music
            // unmuted.
            Assert.Equal(1, PlayerPrefs.GetInt("SoundMute"));
            Assert.True(Host.Click("MuteMusic"));
            Assert.True(SoundManager.Instance.MuteMusic);
            Assert.True(Host.Choose("potionPanelPositionDropdown", "Right"));
            Back();
            // Choosing "Right" is stored in the save as potionBarPosition 1 once the settings
            // window is left.
            Assert.Equal(1, SavedData().potionBarPosition);

            Relaunch(device);
            settings = SceneReferences.GetReference<SettingsWindowRefs>();
            Assert.True(SoundManager.Instance.MuteSound && SoundManager.Instance.MuteMusic);
            // After the relaunch both mutes are kept, both switches show off and the dropdown
            // shows index 1.
            Assert.False(settings.soundSwitchButton.isOn || settings.musicSwitchButton.isOn);
            Assert.Equal(1, settings.potionPanelPositionDropdown.value);
            Assert.True(Host.Click("GoToSettingsMenu"));
            Host.Wait(0.5f);
            Assert.True(Host.Click("MuteSound"));
            Assert.False(SoundManager.Instance.MuteSound);
            Assert.True(SoundManager.Instance.MuteMusic);
            Back();

            PlayEpisode1();
            Assert.True(Host.Click("Continue"));
            Host.Wait(1f);
            var bar = SceneReferences.GetReference<PotionBarRefs>().potionBar;
            // In a run the bar with position 1 has its anchorMin at (1, 0.5), placing it on the
            // right edge.
            Assert.Equal(new Vector2(1, 0.5f), bar.anchorMin);
        }

        [Fact]
        public void J30_ResetProgressAfterYesClearsPrefsAndSaveAndGivesTheWelcomeItemsNoKeepsAll()
        {
            LaunchToTavern(Device(d =>
            {
                d.goldQuantity = 500;
                d.crystalsQuantity = 20;
                Bag(d, (301, 6), (102, 3));
                d.dailyQuests.AddRange(new[] { 4, 0, 1, 2, 3 }.Select(i => new DailyQuestState(i)));
                d.dailyQuestsDateInTicks = DateTime.Now.Ticks;
            }, ("qt0", 120), (nameof(GamePrefs.CourageCount), 2), (nameof(GamePrefs.CourageTimer), UtcAgo(TimeSpan.FromMinutes(5))),
                (nameof(GamePrefs.SoundMute), 1)));
            var dialog = SceneReferences.GetReference<ConfirmationWindowRefs>();

            Assert.True(Host.Click("GoToSettingsMenu"));
            Host.Wait(0.5f);
            Assert.True(Host.Click("ResetProgress"));
            Assert.True(Host.WaitUntil(() => Shown("ConfirmationWindow"), 2f));
            Assert.Equal("Reset all the progress of the game?", dialog.confirmationText.text);
            // DialogRight answers no: gold, crystals, herbs, quest progress and courage all stay
            // as they were.
            ClickWhenShown("DialogRight");
            Host.Wait(0.5f);
            Assert.Equal((500, 20, 6), (GameState.saveData.goldQuantity, GameState.saveData.crystalsQuantity, Amount(301)));
            Assert.Equal(120, PlayerPrefsHelper.GetInt("qt0", 0));
            Assert.Equal(2, PlayerPrefsHelper.GetInt(GamePrefs.CourageCount, 5));

            Assert.True(Host.Click("ResetProgress"));
            Assert.True(Host.WaitUntil(() => Shown("ConfirmationWindow"), 2f));
            // DialogLeft answers yes: gold and crystals go to 0 and the bag is rebuilt with the
            // welcome items only, two of 301 and one each of 101 and 201, with the 102 stack gone.
            ClickWhenShown("DialogLeft");
            Host.Wait(0.5f);
            Assert.Equal((0, 0), (GameState.saveData.goldQuantity, GameState.saveData.crystalsQuantity));
            Assert.Equal((2, 1, 1, 0), (Amount(301), Amount(101), Amount(201), Amount(102)));
            Assert.Equal(new[] { 301, 101, 201 }, GameState.saveData.itemIDs.Where(id => id != -1));
            Assert.True(GameState.saveData.welcomeRewardReceived);
            Assert.Empty(GameState.saveData.tutorials);
            // The reset deletes the quest, courage and intro prefs, but the "SoundMute" pref and
            // the sound mute itself are kept.
            Assert.False(PlayerPrefs.HasKey("qt0") || PlayerPrefs.HasKey(nameof(GamePrefs.CourageCount))
                         || PlayerPrefs.HasKey(nameof(GamePrefs.CourageTimer)) || PlayerPrefs.HasKey(nameof(GamePrefs.IntroShowed)));
            Assert.Equal(1, PlayerPrefs.GetInt("SoundMute"));
            Assert.True(SoundManager.Instance.MuteSound);

            Back();
            Assert.False(Shown("SettingsWindow") || Shown("ConfirmationWindow"));
            OpenQuests();
            // After the reset the quest window still has five quests, all starting from 0 again.
            Assert.Equal(5, GameState.saveData.dailyQuests.Count);
            Assert.All(QuestRows, q => Assert.StartsWith("0/", q.progressText.text));
        }

        [Fact]
        public void J36_MenuTutorialAfterTheFirstTutorialLevelThenTheAlchemyTutorialAreRecorded()
        {
            // Only the intro is marked shown and no save is written, so the launch is a new
            // player's and leads to the first tutorial level (4).
            string path = Session.Folder();
            PlayerPrefsHelper.Save(GamePrefs.IntroShowed, true);
            Host.LogoDuration = 0f;
            Session.Start(path);
            Assert.True(Host.WaitUntil(() => Scene == 4, 20f), "a new player goes to the first tutorial level");
            Host.Wait(3f);

            // the run ends (the knight dies): results, then the menu tutorial points at the menu button
            MasterSingleton<Player_Master>.Instance.CallEventDie();
            var menuButton = SceneReferences.GetReference<PlayWindowRefs>().menuButton;
            // Once the run ends, the tutorial gesture image appears on the menu button, and the
            // tutorial is not yet recorded.
            Assert.True(Host.WaitUntil(() => TutorialGUIRefs.tutorialGestureImages.gameObject.activeInHierarchy, 3f), "the menu tutorial shows");
            Assert.Equal(menuButton.transform.position, TutorialGUIRefs.tutorialGestureImages.transform.position);
            Assert.DoesNotContain("MenuTutorial", GameState.saveData.tutorials);

            // Clicking the menu button records "MenuTutorial" before the scene changes to the
            // tavern.
            Assert.True(Host.Click(menuButton.name));
            Assert.Contains("MenuTutorial", GameState.saveData.tutorials);
            Assert.True(Host.WaitUntil(() => Scene == 3, 10f), "the menu button goes to the tavern");
            Assert.True(Host.WaitUntil(() => SceneReferences.GetReference<LoadOverlayRefs>().loadOverlayCanvasGroup.alpha < 0.0001f, 5f));
            Host.Wait(0.5f);

            // the alchemy tutorial (the welcome herbs make the first potion): the hand on the alchemy button until it is used
            var alchemyButton = SceneReferences.GetReference<ButtonsPanelRefs>().alchemyButton;
            // On arrival in the tavern the gesture sits on the alchemy button, and the daily
            // reward window is kept from opening over it.
            Assert.True(TutorialGUIRefs.tutorialGestureImages.gameObject.activeInHierarchy, "the alchemy tutorial shows");
            Assert.Equal(alchemyButton.transform.position, TutorialGUIRefs.tutorialGestureImages.transform.position);
            Assert.False(Shown("DailyRewardWindow"));
            Assert.True(Host.Click("GoToAlchemyMenu"));
            // Using the alchemy button records "Alchemy", hides the gesture and writes it into the
            // saved JSON as well.
            Assert.True(Host.WaitUntil(() => GameState.saveData.tutorials.Contains("Alchemy"), 3f), "the alchemy tutorial is recorded");
            Assert.True(Shown("AlchemyWindow"));
            Assert.False(TutorialGUIRefs.tutorialGestureImages.gameObject.activeInHierarchy);
            Assert.Contains("Alchemy", SavedData().tutorials);
        }

        #endregion

        #region Branches

        [Theory]
        [InlineData(-1, 3, 4)] // a day after the last claim: the streak goes on
        [InlineData(-1, 30, 1)] // after the thirtieth day: it starts again
        [InlineData(-1, 29, 30)] // the last day: no tomorrow
        public void DailyRewardStreak(int lastClaim, int rewardedDays, int day)
        {
            LaunchToTavern(Device(d =>
            {
                d.lastRewardDayIndex = d.lastWheelDayIndex = Today + lastClaim;
                d.rewardedDays = rewardedDays;
            }));
            var window = SceneReferences.GetReference<DailyRewardWindowRefs>();
            Assert.Equal(day, GameState.saveData.rewardedDays);
            Assert.True(Shown("DailyRewardWindow"));
            // A day pays 50 gold times the day and crystals equal to the day; for day 4 that is
            // 200 and 4, with tomorrow 250 and 5 and 26 days left.
            Assert.Equal(((50 * day).ToString(), day.ToString()), (window.todayGoldText.text, window.todayCrystalText.text));
            // The tomorrow panel is the great-grandparent of its gold text, and it is hidden on
            // day 30, where the max days-left text shows instead.
            var tomorrow = window.tomorrowGoldText.transform.parent.parent.parent.gameObject;
            if (day < 30)
            {
                Assert.True(tomorrow.activeSelf);
                Assert.Equal(((50 * (day + 1)).ToString(), (day + 1).ToString()), (window.tomorrowGoldText.text, window.tomorrowCrystalText.text));
                Assert.Equal(string.Format(ScriptLocalization.Rewards.DaysLeft, 30 - day), window.daysLeftText.text);
            }
            else
            {
                Assert.False(tomorrow.activeSelf);
                Assert.Equal(ScriptLocalization.Rewards.DaysLeftMax, window.daysLeftText.text);
            }
            ClickWhenShown("ClaimDailyReward");
            // Starting at 0 gold and 0 crystals, the claim adds exactly the day's amounts and sets
            // the last reward day to today.
            Assert.Equal((50 * day, day), (GameState.saveData.goldQuantity, GameState.saveData.crystalsQuantity));
            Assert.Equal(Today, GameState.saveData.lastRewardDayIndex);
        }

        [Fact]
        public void CourageAtMaxOnlyExplainsBelowMaxOffersTheAdAndTheTimerCountsAcrossLaunches()
        {
            var dialog = () => SceneReferences.GetReference<ConfirmationWindowRefs>();

            // full: the info dialog, no ad
            LaunchToTavern(Device());
            // A default device has full courage (5), so BuyCourage shows only the info dialog, and
            // its ad button is not active.
            Assert.Equal(5, Courage.courageCount);
            Assert.True(Host.Click("BuyCourage"));
            Assert.True(Host.WaitUntil(() => Shown("ConfirmationWindow"), 2f));
            Assert.Equal(ScriptLocalization.Unsorted.CourageInfoTitle, dialog().titleText.text);
            Assert.False(dialog().button1.gameObject.activeInHierarchy);
            ClickWhenShown("DialogRight");
            Host.Quit();

            // 65 minutes after the timer started at 2: two back, the timer goes on from the later start
            DateTime started = DateTime.UtcNow.AddMinutes(-65);
            string device = Device(null, (nameof(GamePrefs.CourageCount), 2), (nameof(GamePrefs.CourageTimer), started.ToString(CultureInfo.InvariantCulture)));
            LaunchToTavern(device);
            Assert.Equal(4, Courage.courageCount);
            Assert.StartsWith("24:", CourageTimerText);
            // The saved timer start is moved forward by exactly the 60 minutes used, not reset to
            // now.
            Assert.Equal(started.AddMinutes(60).ToString(CultureInfo.InvariantCulture), PlayerPrefsHelper.GetString(GamePrefs.CourageTimer));

            // below max: the dialog offers a rewarded ad, watching it fills courage and stops the timer
            Assert.True(Host.Click("BuyCourage"));
            Assert.True(Host.WaitUntil(() => Shown("ConfirmationWindow"), 2f));
            Assert.Equal(ScriptLocalization.Unsorted.NotEnoughCourageTitle, dialog().titleText.text);
            Assert.Equal(ScriptLocalization.Buttons.ButtonViewAds, dialog().button1Text.text);
            ClickWhenShown("DialogLeft");
            // Watching the ad fills courage to 5, clears the timer text and saves the timer start
            // as DateTime with ticks 0.
            Assert.True(Host.WaitUntil(() => Courage.courageCount == 5, 5f), "the ad gives courage");
            Assert.Equal("", CourageTimerText);
            Assert.Equal(new DateTime(0).ToString(CultureInfo.InvariantCulture), PlayerPrefsHelper.GetString(GamePrefs.CourageTimer));
            Host.Quit();

            // long away: full, no timer
            LaunchToTavern(Device(null, (nameof(GamePrefs.CourageCount), 1), (nameof(GamePrefs.CourageTimer), UtcAgo(TimeSpan.FromHours(10)))));
            Assert.Equal(5, Courage.courageCount);
            Assert.Equal("", CourageTimerText);
        }

        [Fact]
        public void NoCourageNotificationWhenNotificationsAreOff()
        {
            // With notifications off in the save, spending courage in a run sends no local
            // notification.
            LaunchToTavern(Device(d => d.notifications = false));
            LocalNotification.Sent.Clear();
            PlayEpisode1();
            Assert.True(Host.Click("Continue"));
            Assert.True(Host.WaitUntil(() => Courage.courageCount == 4, 5f));
            Assert.Empty(LocalNotification.Sent);
        }

        [Fact]
        public void QuestsAreRenewedFromZeroMoreThanADayAfterTheLastRenewalOnly()
        {
            // Progress 1 is saved for every quest index from 0 to 5, so a renewal has to reset it
            // to 0.
            var progress = Enumerable.Range(0, 6).Select(i => ("qt" + i, (object)1)).ToArray();

            // 23 hours: the same quests with their progress
            LaunchToTavern(Device(d =>
            {
                d.dailyQuests.AddRange(new[] { 0, 1, 2, 3, 4 }.Select(i => new DailyQuestState(i)));
                // A renewal date 23 hours ago is kept: the same five quest indices and their 1/
                // progress.
                d.dailyQuestsDateInTicks = DateTime.Now.AddHours(-23).Ticks;
            }, progress));
            OpenQuests();
            Assert.Equal(new[] { 0, 1, 2, 3, 4 }, GameState.saveData.dailyQuests.Select(q => q.questIndex));
            Assert.All(QuestRows, q => Assert.StartsWith("1/", q.progressText.text));
            Host.Quit();

            // two days: five quests drawn again from the pool, each from zero
            LaunchToTavern(Device(d =>
            {
                d.dailyQuests.AddRange(new[] { 0, 1, 2, 3, 4 }.Select(i => new DailyQuestState(i) { isCompleted = i == 2 }));
                // Two days ago triggers renewal: the one completed quest and all progress are
                // dropped.
                d.dailyQuestsDateInTicks = DateTime.Now.AddDays(-2).Ticks;
            }, progress));
            OpenQuests();
            var renewed = GameState.saveData.dailyQuests;
            // The renewed five are distinct indices within the pool, none is completed, and the
            // renewal date is now.
            Assert.Equal(5, renewed.Select(q => q.questIndex).Distinct().Count());
            Assert.All(renewed, q => Assert.InRange(q.questIndex, 0, Settings.dailyQuests.questPool.Length - 1));
            Assert.All(renewed, q => Assert.False(q.isCompleted));
            Assert.InRange(new DateTime(GameState.saveData.dailyQuestsDateInTicks), DateTime.Now.AddMinutes(-1), DateTime.Now);
            Assert.All(QuestRows, q => Assert.StartsWith("0/", q.progressText.text));
            Assert.All(renewed, q => Assert.Equal(0, PlayerPrefsHelper.GetInt("qt" + q.questIndex, -1)));
            // The renewed quests are written to the saved JSON in the same order as in memory.
            Assert.Equal(renewed.Select(q => q.questIndex), SavedData().dailyQuests.Select(q => q.questIndex));
        }

        #endregion
    }
}
