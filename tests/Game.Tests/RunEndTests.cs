/*
 * Drives Episode1 level scenes through the shared Play helpers and Host's input and waits to check
 * how a run ends: the dragon's chase and attacks, death, the resurrection window and its ways
 * back, the crossing that completes a level, the results with saved and posted bests, the restart,
 * next-level and menu buttons, achievements, and the tutorial level TL1. Most tests start through
 * StartRun or StartEpisode1, which read the static level field. Dispose ends the session and sets
 * level back to 1, so a test that picks another level does not carry it into the next. Helpers
 * such as Die, GiveUp and RunToTheCrossing assert as they go, so a failure names the step that did
 * not happen.
 */
using System;
using System.Linq;
using DoozyUI;
using Example;
using GooglePlayGames;
using I2.Loc;
using MelteVan;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using static Game.Tests.Play;

namespace Game.Tests
{
    /// <summary>The end of a run in Episode1 (jobs J13, J14, J15, J17 and the achievements): the dragon, death and
    /// resurrection, the crossing, the results and their buttons; reached as the game reaches them.</summary>
    public class RunEndTests : IDisposable
    {
        /// <summary>
        /// xUnit disposes each test's instance after it runs; level is static, so it must be reset
        /// here after a test such as the last-level one sets it to 3.
        /// </summary>
        public void Dispose()
        {
            Session.End();
            level = 1;
        }

        /// <summary>
        /// These are looked up on each access, so after a scene is loaded again they resolve to
        /// whatever the singletons and the reference registry hold at that point.
        /// </summary>
        static Dragon_Master Dragon => MasterSingleton<Dragon_Master>.Instance;
        static GameManager_Master Game => MasterSingleton<GameManager_Master>.Instance;
        static PlayWindowRefs PlayWindow => SceneReferences.GetReference<PlayWindowRefs>();
        static ResurrectionWindowRefs ResurrectionWindow => SceneReferences.GetReference<ResurrectionWindowRefs>();

        /// <summary>
        /// Item ids: the level's key, which the crossing needs in the inventory and takes away on
        /// completion, and the scroll that resurrects without the window.
        /// </summary>
        const int Key1 = 501;
        const int ResurrectionScroll = 204;

        /// <summary>Episode1's level the player has come to, with these items in the inventory (id, amount).</summary>
        static void StartEpisode1(Action<SaveData> edit = null, params (int id, int amount)[] items) =>
            Play.StartEpisode1(edit, level, items);

        /// <summary>The episode's level the player has come to (by NextLevel) in the tavern's play flow.</summary>
        static int level = 1;

        /// <summary>
        /// Leaves the knight running: it opens the level, then ContinueRun clicks through Continue
        /// and the countdown; the edit and the items pass through to Play.StartEpisode1 unchanged.
        /// </summary>
        static void StartRun(Action<SaveData> edit = null, params (int id, int amount)[] items)
        {
            StartEpisode1(edit, items);
            ContinueRun();
        }

        /// <summary>
        /// Matches on UIButton.buttonName among visible buttons only, so a hidden button counts as
        /// not offered; this is how the resurrection choices are told apart.
        /// </summary>
        static bool Shows(string buttonName) => Host.Visible<UIButton>().Any(b => b.buttonName == buttonName);

        /// <summary>
        /// Any refs component on a window stands for it, and its GameObject's visibility is judged
        /// through Host.
        /// </summary>
        static bool WindowShown(Component refs) => Host.IsVisible(refs.gameObject);

        /// <summary>The knight takes a deadly blow (as from a trap or the dragon); the resurrection window opens once the
        /// death effect has played.</summary>
        static void DieAndWaitForTheResurrectionWindow()
        {
            Die();
            // Eight seconds cover the death effect and the roughly 3 second delay that J14
            // measures before the window opens.
            Assert.True(Host.WaitUntil(() => WindowShown(ResurrectionWindow), 8), "the resurrection window opens");
        }

        /// <summary>
        /// True while the knight carries a DamageProtection buff; under it a blow does not count,
        /// as the 10 point hit after a crystal resurrection shows by leaving health at its maximum.
        /// </summary>
        static bool Protected => Knight.Bonuses.Any(b => b.buffType == BuffTypes.DamageProtection);

        /// <summary>A deadly blow once the knight's protection (at the start, after a resurrection) is over.</summary>
        static void Die()
        {
            // A blow during protection would leave the knight alive, so the game runs for up to 10
            // seconds until the buff is gone.
            Assert.True(RunUntil(() => !Protected, 10), "the protection ends");
            // Damage equal to the current health takes it exactly to zero, whatever the maximum;
            // AlmostDead is the state the resurrection flow starts from.
            Knight.CallEventTakeDamage(Health);
            Assert.True(Knight.AlmostDead);
        }

        /// <summary>Back in the resurrection window: the run is over and the results show.</summary>
        static void GiveUp()
        {
            Assert.True(Host.Click("Back"));
            // The results scroll is waited for as well as the window, because callers read its
            // texts next.
            Assert.True(Host.WaitUntil(() => WindowShown(PlayWindow) && PlayWindow.resultsScroll.gameObject.activeInHierarchy, 5), "the results show");
        }

        /// <summary>The crossing the generator lays once the knight holds the level's keys, reached by running.</summary>
        static Interactable_Crossing RunToTheCrossing()
        {
            Interactable_Crossing crossing = null;
            // The crossing is polled for while the game runs, because it only exists once laid;
            // the assignment inside the lambda keeps the found instance for the next step.
            Assert.True(RunUntil(() => (crossing = UnityEngine.Object.FindObjectsOfType<Interactable_Crossing>().FirstOrDefault()) != null, 40),
                $"a crossing is laid ahead (knight at {KnightX}, health {Health})");
            // Being within half a unit of the crossing's x counts as reached; the messages carry
            // position and health, so a failure shows whether the knight died or simply had not
            // got there yet.
            Assert.True(RunUntil(() => KnightX > crossing.transform.position.x - 0.5f, 20),
                $"the knight reaches the crossing (knight at {KnightX}, health {Health}, crossing at {crossing.transform.position.x})");
            return crossing;
        }

        /// <summary>
        /// At crossings and chests the stop held for a while is the interaction; callers choose the
        /// time (1 s at a crossing, 2.6 s at a chest, 0.5 s for a try without the key).
        /// </summary>
        static void HoldStop(float seconds)
        {
            Host.Press("S");
            Host.Wait(seconds);
            Host.Release("S");
        }

        // ---------------------------------------------------------------- J13

        [Fact]
        public void J13_DragonWakesAtItsPointFollowsAndBreathesFireAgainAfterItsCooldown()
        {
            // At the start the dragon sleeps with path following off, and its x must not change
            // over half a second.
            StartRun();
            var sleep = Dragon.GetComponent<Dragon_Sleep>();
            var follow = Dragon.GetComponent<Dragon_FollowPath>();
            Assert.True(sleep.sleeping);
            Assert.False(follow.enabled);
            // The starting x is kept to show later that the dragon moved forward behind the
            // knight.
            float dragonX = Dragon.transform.position.x;
            Host.Wait(0.5f);
            Assert.Equal(dragonX, Dragon.transform.position.x);

            // It must wake within 5 seconds of running, by which time at least one
            // DragonEnablePoint lies at or behind the knight.
            Assert.True(RunUntil(() => !sleep.sleeping, 5), "the dragon wakes");
            Assert.Contains(UnityEngine.Object.FindObjectsOfType<DragonEnablePoint>(), p => p.transform.position.x <= KnightX);
            Assert.True(follow.enabled);
            // Half a second of settling, then speed is distance over another half second; for
            // example, 3 units in 0.5 s gives 6, above the 5 required.
            Host.Wait(0.5f);
            float x0 = Dragon.transform.position.x;
            Host.Wait(0.5f);
            float speed = (Dragon.transform.position.x - x0) / 0.5f;
            Assert.True(speed > 5f, "the dragon chases at its speed: " + speed);

            // a stink potion's cloud (50 % within 100) slows the dragon near the knight
            Knight.CallEventAddPlayerBuff(new PlayerBuff(BuffTypes.Stink, 50f, 100f) { duration = 1f });
            // This is measured the same way while the one-second stink buff is on; below 70 % of
            // the free speed counts as slowed, so 6 free needs under 4.2.
            x0 = Dragon.transform.position.x;
            Host.Wait(0.5f);
            float slowed = (Dragon.transform.position.x - x0) / 0.5f;
            Assert.True(slowed < speed * 0.7f, $"stink slows the dragon: {speed} -> {slowed}");
            // The buff must run out before the deduction step, so that its slowing is not measured
            // there.
            Assert.True(Host.WaitUntil(() => !Knight.Bonuses.Any(b => b.buffType == BuffTypes.Stink), 2));

            // a speed deduction raised on the dragon slows it until the same increase
            Dragon.CallEventSpeedDeduction(speed / 2);
            // The deduction is half the measured free speed, measured over the same half second.
            x0 = Dragon.transform.position.x;
            Host.Wait(0.5f);
            float deducted = (Dragon.transform.position.x - x0) / 0.5f;
            // The same amount is given back, so the dragon runs at its full speed again for the
            // attack step.
            Dragon.CallEventSpeedIncrease(speed / 2);
            Assert.True(deducted < speed * 0.7f, $"the deduction slows the dragon: {speed} -> {deducted}");

            // the knight stops; the dragon comes up behind him and breathes fire at him
            int attacks = 0;
            // Counts EventAttack raises; exactly one must have happened by the time the knight is
            // first hurt.
            Dragon.EventAttack += () => attacks++;
            // The flame is taken to be the first particle system among the dragon's children.
            var flame = Dragon.GetComponentInChildren<ParticleSystem>();
            // S stays held until the end, so the knight stands while the dragon comes up behind
            // him.
            Host.Press("S");
            Assert.True(Host.WaitUntil(() => Health < 100, 10), "the fire hurts the knight");
            Assert.Equal(1, attacks);
            Assert.True(flame.isPlaying, "fire is breathed");
            Assert.True(Dragon.transform.position.x > dragonX + 5, "the dragon followed the knight");
            // The first hit takes exactly the difficulty's initial attack power off full health;
            // the check for a second attack below relies on one hit leaving health at 90 or more.
            Assert.Equal(100 - Settings.difficultySettings.Characters.initialDragonAttackPower, Health);
            // The second attack must come at least 2 seconds after the first hit, the cooldown
            // expected here.
            float firstHit = Time.time;
            Assert.True(Host.WaitUntil(() => Health < 90, 4), "a second attack");
            Assert.True(Time.time - firstHit >= 2f, "not before the dragon's cooldown");
            Host.Release("S");
        }

        [Fact]
        public void J13_DragonGrowsAtAGrowPointRoarsShakesTheCameraAndSetsOffTrapsInRange()
        {
            StartRun();
            // Grow raises are counted through EventGrow.
            int grown = 0;
            Dragon.EventGrow += () => grown++;
            var trapsActivated = new System.Collections.Generic.List<Trap_Activator>();
            // Traps are subscribed when the grow animation starts, so only those present then and
            // set to activate on DragonGrow are watched; each activation records its trap.
            Dragon.EventStartGrowAnimation += fire =>
            {
                foreach (var trap in UnityEngine.Object.FindObjectsOfType<Trap_Activator>().Where(t => t.activationMethod == TrapActivationMethod.DragonGrow))
                {
                    trap.GetComponent<Trap_Master>().EventActivateTrap += () => trapsActivated.Add(trap);
                }
            };
            // The shaker's live ShakeInstances show a shake in progress.
            var shaker = Camera.main.GetComponent<EZCameraShake.CameraShaker>();
            bool shook = false;
            // shook is latched with |= because a shake can end before the grow and the trap
            // activations are both counted; the run goes on for up to 60 seconds until all three
            // have happened.
            Assert.True(RunUntil(() => (shook |= shaker.ShakeInstances.Count > 0) && grown > 0 && trapsActivated.Count > 0, 60),
                $"the dragon grows (grown {grown}, shook {shook}, traps {trapsActivated.Count})");
            // The roar is any dragon AudioSource whose clip is named Roar, and one of them must
            // still be playing.
            var roar = Dragon.GetComponents<AudioSource>().Where(a => a.clip != null && a.clip.name == "Roar");
            Assert.Contains(roar, a => a.isPlaying);
            // Each trap that went off must lie within the dragon's Dragon_Grow radius, measured
            // from where the dragon is at the time of the check.
            Assert.All(trapsActivated, t => Assert.True(Vector3.Distance(t.transform.position, Dragon.transform.position) < Dragon.GetComponent<Dragon_Grow>().growRadus));
        }

        // ---------------------------------------------------------------- J14

        [Fact]
        public void J14_DeathEffectThenResurrectionWindow_BackEndsTheRunWithResults()
        {
            StartRun();
            // Two seconds of running give the run some miles before the death.
            Host.Wait(2f);
            // The death effect is found by the name DieParticle among the knight's child particle
            // systems.
            var dieParticle = Knight.GetComponentsInChildren<ParticleSystem>().First(p => p.name == "DieParticle");
            Die();
            Assert.True(Host.WaitUntil(() => dieParticle.isPlaying, 2), "the death effect plays");
            // When the effect starts the window is still closed; it must open within 4 more
            // seconds.
            Assert.False(WindowShown(ResurrectionWindow));
            Assert.True(Host.WaitUntil(() => WindowShown(ResurrectionWindow), 4), "3 s later the resurrection window opens");
            // While the window shows, the game is paused at time scale 0, and on a first death all
            // three choices are offered.
            Assert.True(GameManager_Pause.gamePaused);
            Assert.Equal(0f, Time.timeScale);
            Assert.True(Shows("Resurrect") && Shows("ResurrectForAds") && Shows("Back"));

            // Miles are read before giving up so they can be compared with the counted-up results.
            int miles = Level.Miles;
            Assert.True(miles > 0);
            GiveUp();
            // Giving up leaves every end state set: the knight dead, game over, the level failed,
            // the controller and the dragon's growing off, and the window closed.
            Assert.True(Knight.GetComponent<Player_Die>().playerIsDead);
            Assert.True(Game.gameOver);
            Assert.True(Level.levelFailed);
            Assert.False(Knight.GetComponent<Player_Controller>().enabled);
            Assert.False(Dragon.GetComponent<Dragon_Grow>().enabled);
            Assert.False(WindowShown(ResurrectionWindow));
            // A failed run shows the localized RunIsOver title.
            Assert.Equal(ScriptLocalization.Unsorted.RunIsOver, PlayWindow.titleText.text);
            // The miles text counts up to its final value, so it is waited on rather than read at
            // once.
            Assert.True(Host.WaitUntil(() => PlayWindow.resultsScroll.levelMilesText.text == miles.ToString(), 3), "the miles are counted up");
            // A failed level offers restart and level select but not the next level.
            Assert.True(Shows("RestartLevel") && Shows("GoToLevelSelectFromGame"));
            Assert.False(Shows("NextLevel"));
        }

        [Fact]
        public void ResurrectButton_ACrystalResurrects_WithoutOneTheCrystalShopOpens()
        {
            // One crystal in the save, the price the button shows for the first resurrection.
            StartRun(save => save.crystalsQuantity = 1);
            DieAndWaitForTheResurrectionWindow();
            Assert.Contains("1", ResurrectionWindow.resurrectButtonText.text);
            Assert.True(Host.Click("Resurrect"));
            // The click spends the crystal at once, taking it from 1 to 0.
            Assert.Equal(0, GameState.saveData.crystalsQuantity);
            Assert.True(Host.WaitUntil(() => !Knight.AlmostDead, 5), "the knight is resurrected");
            Assert.False(WindowShown(ResurrectionWindow));
            // A crystal resurrection restores full health and gives protection, so a 10 point hit
            // right after it leaves health unchanged.
            Assert.Equal(Knight.GetComponent<Player_Health>().maxHealth, Health);
            Assert.Contains(Knight.Bonuses, b => b.buffType == BuffTypes.DamageProtection);
            Knight.CallEventTakeDamage(10);
            Assert.Equal(Knight.GetComponent<Player_Health>().maxHealth, Health);
            // Once unpaused, the knight must cover more than 2 units in a second.
            Assert.True(Host.WaitUntil(() => !GameManager_Pause.gamePaused && Time.timeScale >= 1f, 5), "the run goes on");
            float x = KnightX;
            Host.Wait(1f);
            Assert.True(KnightX > x + 2);

            // a second death: the crystal resurrection is once a run; the window offers the ad only, and its countdown ends the run
            DieAndWaitForTheResurrectionWindow();
            // On the second death the crystal choice is gone; nothing is clicked, so the window's
            // countdown must fail the level within 8 seconds.
            Assert.False(Shows("Resurrect"));
            Assert.True(Shows("ResurrectForAds"));
            Assert.True(Host.WaitUntil(() => Level.levelFailed, 8), "the countdown ends the run");
            Assert.True(Host.WaitUntil(() => WindowShown(PlayWindow), 2));

            // without a crystal the button opens the crystal shop, and the knight stays dead
            StartRun();
            DieAndWaitForTheResurrectionWindow();
            Assert.Equal(ScriptLocalization.Buttons.BuyCrystals, ResurrectionWindow.resurrectButtonText.text);
            Assert.True(Host.Click("Resurrect"));
            var shop = SceneReferences.GetReference<ResourceShopWindowRefs>();
            // The shop opens over the paused game; 3 seconds later the knight is still dead and
            // the level is not failed.
            Assert.True(Host.WaitUntil(() => WindowShown(shop), 2), "the crystal shop opens");
            Host.Wait(3f);
            Assert.True(Knight.AlmostDead);
            Assert.True(GameManager_Pause.gamePaused);
            Assert.False(Level.levelFailed);
        }

        [Fact]
        public void ResurrectForAds_TheAdResurrectsTheKnight()
        {
            StartRun();
            DieAndWaitForTheResurrectionWindow();
            Assert.True(Host.Click("ResurrectForAds"));
            // The ad must bring the knight back within 6 seconds, at full health.
            Assert.True(Host.WaitUntil(() => !Knight.AlmostDead, 6), "the knight is resurrected");
            Assert.Equal(Knight.GetComponent<Player_Health>().maxHealth, Health);
            Assert.True(Host.WaitUntil(() => !GameManager_Pause.gamePaused && Time.timeScale >= 1f, 5), "the run goes on");

            // the ad is offered once a run: a second death offers the crystal only
            DieAndWaitForTheResurrectionWindow();
            // After an ad resurrection, the second window offers the crystal but not the ad, the
            // reverse of the crystal case.
            Assert.False(Shows("ResurrectForAds"));
            Assert.True(Shows("Resurrect"));
        }

        [Fact]
        public void ResurrectionScroll_ResurrectsAtOnceWithItsHealthWithoutTheWindow()
        {
            // The scroll goes into the inventory and is picked by clicking its slot button in the
            // screen before Continue.
            StartEpisode1(null, (ResurrectionScroll, 1));
            // The slot is found among visible SlotButtons by the id of its item.
            var scrollButton = Host.Visible<SlotButton>().First(b => b.item != null && b.item.id == ResurrectionScroll);
            scrollButton.GetComponent<UIButton>().ExecuteClick();
            ContinueRun();
            Die();
            // The scroll brings the knight back within 8 seconds with the window never opening.
            Assert.True(Host.WaitUntil(() => !Knight.AlmostDead, 8), "the scroll resurrects the knight");
            Assert.False(WindowShown(ResurrectionWindow));
            // It restores half the maximum health, so a maximum of 100 gives 50, and the single
            // scroll is used up.
            Assert.Equal(Knight.GetComponent<Player_Health>().maxHealth / 2, Health);
            Assert.Equal(0, Inventory.GetItemAmount(ResurrectionScroll));

            // the scroll burns with its use: the next death opens the window
            Assert.True(Host.WaitUntil(() => !GameManager_Pause.gamePaused && Time.timeScale >= 1f, 5));
            // With the scroll gone, the next death must open the window, which this helper
            // asserts.
            DieAndWaitForTheResurrectionWindow();
        }

        // ---------------------------------------------------------------- J15

        [Fact]
        public void J15_CrossingWithTheKeyCompletesTheLevel_SavesTheBest_PostsIt_NextLevelLoadsLevel2()
        {
            // One key, which lets level 1's crossing complete the level.
            StartRun(null, (Key1, 1));
            RunToTheCrossing();
            // Holding stop for a second at the crossing crosses it and ends the level.
            HoldStop(1f);
            Assert.True(Host.WaitUntil(() => WindowShown(PlayWindow), 3), "the results show");
            // A completion ends the game without failing the level, and the crossing takes the
            // key.
            Assert.True(Game.gameOver);
            Assert.False(Level.levelFailed);
            Assert.Equal(ScriptLocalization.Unsorted.Level_Complete, PlayWindow.titleText.text);
            Assert.Equal(0, Inventory.GetItemAmount(Key1));
            // Level 2 is opened both in memory and in the string saved under SaveString.
            Assert.Contains(2, GameState.saveData.openedLevels);
            Assert.Contains("\"openedLevels\":[1,2]", PlayerPrefs.GetString("SaveString"));

            int miles = Level.Miles;
            int score = Level.GetComponent<LevelManager_Score>().score;
            // A completed level 1 run covers more than 150 miles and scores above zero.
            Assert.True(miles > 150 && score > 0, $"miles {miles}, score {score}");
            var results = PlayWindow.resultsScroll;
            Assert.True(Host.WaitUntil(() => results.levelMilesText.text == miles.ToString(), 3), "the miles are counted up");
            // With no earlier best, the results label the miles as a highscore, and the run's
            // miles and score become the bests for episode 1, level 1.
            Assert.Equal(ScriptLocalization.Unsorted.Highscore, results.highMilesText.text);
            Assert.Equal(miles, GameState.GetLevelHighMiles(1, 1));
            Assert.Equal(score, GameState.GetLevelHighscore(1, 1));
            // The miles are reported to level 1's leaderboard as a long.
            Assert.Contains(("LEADERBOARD_ID_LEVEL_1", (long)miles), Social.ReportedScores);

            Assert.True(Shows("NextLevel"));
            // NextLevel leads to level 2's preparation window, with both the current and the real
            // index at 2.
            Assert.True(Host.Click("NextLevel"));
            WaitForPrepareWindow();
            Assert.Equal(2, GameState.currentLevelIndex);
            Assert.Equal(2, GameState.RealLevelIndex);
        }

        [Fact]
        public void Results_ANewBestIsSavedAndPosted_ALowerRunShowsTheOldBest()
        {
            StartRun();
            // At least 30 miles before dying, so the first best is above zero.
            Assert.True(RunUntil(() => Level.Miles >= 30, 10));
            DieAndWaitForTheResurrectionWindow();
            GiveUp();
            int miles = Level.Miles;
            var results = PlayWindow.resultsScroll;
            // A first run on a fresh save is a new best, saved and reported.
            Assert.True(Host.WaitUntil(() => results.highMilesText.text == ScriptLocalization.Unsorted.Highscore, 3), "a new best");
            Assert.Equal(miles, GameState.GetLevelHighMiles(1, 1));
            Assert.Contains(("LEADERBOARD_ID_LEVEL_1", (long)miles), Social.ReportedScores);

            // The edit writes a best of 5000 miles and score into the first list entries, which
            // hold level 1, as the level 3 test's use of index 2 shows.
            StartRun(save =>
            {
                save.highMiles = new System.Collections.Generic.List<int> { 5000 };
                save.highScores = new System.Collections.Generic.List<int> { 5000 };
            });
            Assert.True(RunUntil(() => Level.Miles >= 10, 10));
            DieAndWaitForTheResurrectionWindow();
            GiveUp();
            results = PlayWindow.resultsScroll;
            // The results then show the old best as Best, a <br> break and 5000; both stored bests
            // stay 5000, and nothing is reported.
            Assert.True(Host.WaitUntil(() => results.highMilesText.text == ScriptLocalization.Unsorted.Best + ":<br>5000", 3), "the old best");
            Assert.Equal(5000, GameState.GetLevelHighMiles(1, 1));
            Assert.Equal(5000, GameState.GetLevelHighscore(1, 1));
            Assert.Empty(Social.ReportedScores);
        }

        [Fact]
        public void LastLevelOfTheEpisode_FinalScreenThenResults_AHurtKnightIsNotInvulnerable()
        {
            // Level 3 is the episode's last; Dispose sets level back to 1.
            level = 3;
            // Two of item 503, which lets this level's crossing complete it.
            StartRun(null, (503, 2));
            Assert.Equal(3, GameState.RealLevelIndex);
            // After protection ends, a 10 point hit leaves the knight hurt, which later rules out
            // the invulnerable achievement.
            Assert.True(RunUntil(() => !Protected, 10));
            Knight.CallEventTakeDamage(10);
            RunToTheCrossing();
            HoldStop(1f);
            // The final screen's animator is read by its field name through Inspector, and its
            // GameObject is what shows.
            var finalScreen = ((Animator)Inspector.Get(Level.GetComponent<LevelManager_LevelComplete>(), "finalScreenAnimator")).gameObject;
            Assert.True(Host.WaitUntil(() => finalScreen.activeInHierarchy, 3), "the final screen shows");
            Assert.True(Game.gameOver);
            // openedLevels stays [1], so finishing the last level opens no further level.
            Assert.Equal(new[] { 1 }, GameState.saveData.openedLevels);
            // The results wait behind the final screen and show only after it has been clicked
            // away.
            Assert.False(WindowShown(PlayWindow));
            Assert.True(Host.Click("FinalScreen"));
            Assert.False(finalScreen.activeSelf);
            Assert.True(Host.WaitUntil(() => WindowShown(PlayWindow), 3), "the results show");
            // Level 3's best is stored at index 2 of highMiles and reported to level 3's
            // leaderboard.
            Assert.Equal(Level.Miles, GameState.GetLevelHighMiles(1, 3));
            Assert.Equal(Level.Miles, GameState.saveData.highMiles[2]);
            Assert.Contains(("LEADERBOARD_ID_LEVEL_3", (long)Level.Miles), Social.ReportedScores);
            // Because of the earlier hit, no progress is reported for the invulnerable
            // achievement.
            Assert.DoesNotContain(Social.ReportedProgress, p => p.id == "achievement_invulnerable");
        }

        // ---------------------------------------------------------------- J17

        [Fact]
        public void J17_RestartReloadsTheLevel_MenuGoesToTheTavern()
        {
            StartRun();
            // The first Level instance is kept so the check can tell when the restart has loaded a
            // new one.
            var firstLevel = Level;
            // Courage is read after the first Continue; the Continue on the reloaded level must
            // take one more.
            int courage = Game.GetComponent<GameManager_Courage>().courageCount;
            DieAndWaitForTheResurrectionWindow();
            GiveUp();
            Assert.True(Host.Click("RestartLevel"));
            Assert.True(Host.WaitUntil(() => Level != null && Level != firstLevel, 10), "the level is loaded again");
            WaitForPrepareWindow();
            Assert.Equal(1, GameState.currentLevelIndex);
            ContinueRun();
            Assert.Equal(courage - 1, Game.GetComponent<GameManager_Courage>().courageCount);

            DieAndWaitForTheResurrectionWindow();
            GiveUp();
            Assert.True(Host.Click("GoToLevelSelectFromGame"));
            // The tavern is the scene at build index 3.
            Assert.True(Host.WaitUntil(() => SceneManager.GetActiveScene().buildIndex == 3, 10), "the tavern");
        }

        [Fact]
        public void RestartWithoutCourage_GoesToTheTavern()
        {
            // The edit ignores the save data and sets the courage kept in PlayerPrefs to 1;
            // Continue spends it, leaving 0.
            StartRun(save => PlayerPrefs.SetInt("CourageCount", 1));
            Assert.Equal(0, Game.GetComponent<GameManager_Courage>().courageCount);
            DieAndWaitForTheResurrectionWindow();
            GiveUp();
            // With no courage left, restart leads to the tavern instead of reloading the level.
            Assert.True(Host.Click("RestartLevel"));
            Assert.True(Host.WaitUntil(() => SceneManager.GetActiveScene().buildIndex == 3, 10), "the tavern");
        }

        [Fact]
        public void NextLevelWithoutCourage_GoesToTheTavern()
        {
            StartRun(save => PlayerPrefs.SetInt("CourageCount", 1), (Key1, 1));
            RunToTheCrossing();
            HoldStop(1f);
            Assert.True(Host.WaitUntil(() => WindowShown(PlayWindow), 3), "the results show");
            Assert.Contains(2, GameState.saveData.openedLevels);

            // no courage left for the next level
            Assert.Equal(0, Game.GetComponent<GameManager_Courage>().courageCount);
            Assert.True(Host.Click("NextLevel"));
            Assert.True(Host.WaitUntil(() => SceneManager.GetActiveScene().buildIndex == 3, 10), "the tavern");
            // The current index stays 1, so level 2 was not started.
            Assert.Equal(1, GameState.currentLevelIndex);
        }

        // ---------------------------------------------------------------- achievements

        [Fact]
        public void Achievements_EarnedAndIncrementedByPlayReachTheSignInService()
        {
            StartRun();
            // The local user is already signed in when the run starts.
            Assert.True(Social.localUser.authenticated);
            int gold = GameState.saveData.goldQuantity;
            // Gold picked up is mirrored as increments of two achievements; for each of them, the
            // summed steps equal the gold gained, so 3 coins give 3 steps.
            Assert.True(RunUntil(() => GameState.saveData.goldQuantity > gold, 20), "gold picked up");
            int picked = GameState.saveData.goldQuantity - gold;
            Assert.Equal(picked, PlayGamesPlatform.IncrementedAchievements.Where(a => a.id == "achievement_gold_bag").Sum(a => a.steps));
            Assert.Equal(picked, PlayGamesPlatform.IncrementedAchievements.Where(a => a.id == "achievement_golden_fever").Sum(a => a.steps));

            Interactable_Chest chest = null;
            // The nearest chest more than 3 units ahead, looked for during up to 40 seconds of
            // running.
            Assert.True(RunUntil(() => (chest = UnityEngine.Object.FindObjectsOfType<Interactable_Chest>()
                .Where(c => c.transform.position.x > KnightX + 3).OrderBy(c => c.transform.position.x).FirstOrDefault()) != null, 40), "a chest ahead");
            Assert.True(RunUntil(() => KnightX >= chest.transform.position.x, 20));
            // Holding stop for 2.6 seconds at the chest opens it, and treasure hunter at 100 must
            // be the only progress reported.
            HoldStop(2.6f);
            Assert.Equal(new[] { ("achievement_treasure_hunter", 100.0) }, Social.ReportedProgress.ToArray());

            // the account's achievements view shows them with their progress
            string shown = null;
            // ??= keeps the first message starting with "Achievements:"; for other messages the
            // lambda assigns null, which leaves shown unset until a match.
            Application.LogCallback keep = (message, stack, type) => shown ??= message.StartsWith("Achievements:") ? message : null;
            // The handler is attached only around the call, so the achievements view is expected
            // to log during it.
            Application.logMessageReceived += keep;
            Singleton<SocialManager_Master>.Instance.CallEventShowAchievements();
            Application.logMessageReceived -= keep;
            // The logged view lists each achievement on its own indented line, with a percentage
            // for the completed one and the summed steps for gold bag.
            int steps = PlayGamesPlatform.IncrementedAchievements.Where(a => a.id == "achievement_gold_bag").Sum(a => a.steps);
            Assert.Contains("\n  achievement_treasure_hunter: 100%", shown);
            Assert.Contains($"\n  achievement_gold_bag: {steps} steps", shown);
        }

        // ---------------------------------------------------------------- the tutorial level

        /// <summary>The first launch after the intro: TL1's run starts. Returns the data folder.</summary>
        static string StartTutorial()
        {
            // A fresh engine and data folder with the intro marked as seen and no logo time, so
            // the launch goes straight to TL1.
            EngineHost.Reset();
            string dir = Session.Folder();
            PlayerPrefs.SetInt("IntroShowed", 1);
            PlayerPrefs.Save();
            Host.LogoDuration = 0f;
            Session.Start(dir);
            // The first launch must reach TL1 with a Level present within 20 seconds.
            Assert.True(Host.WaitUntil(() => SceneManager.GetActiveScene().name == "TL1" && Level != null, 20), "the first launch goes to TL1");
            Assert.True(Host.WaitUntil(() => !GameManager_Pause.gamePaused && Time.timeScale >= 1f, 10), "the run starts");
            return dir;
        }

        /// <summary>TL1 (episode 0) counts as level 1: the knight picks up its key on the way and the crossing (it reads the
        /// keys of level RealLevelIndex) ends the run with the level complete and the tutorial finished.</summary>
        [Fact]
        public void TL1_EndsAtTheCrossingWithTheKeyOnTheWayAndFinishesTheTutorial()
        {
            string dir = StartTutorial();
            // TL1's crossing exists from the start, so it is found at once rather than polled for.
            var crossing = UnityEngine.Object.FindObjectOfType<Interactable_Crossing>();
            Assert.True(RunUntil(() => KnightX > crossing.transform.position.x - 0.5f, 40), $"the knight reaches the crossing (at {KnightX})");
            // The key lies on the way and is picked up by running alone.
            Assert.Equal(1, Inventory.GetItemAmount(Key1));
            HoldStop(1f);
            Assert.True(Host.WaitUntil(() => WindowShown(PlayWindow), 3), "the results show");
            Assert.False(Level.levelFailed);
            Assert.Equal(ScriptLocalization.Unsorted.Level_Complete, PlayWindow.titleText.text);
            Assert.True(GameState.saveData.tutorialFinished);
            // The tutorial flag is already in the saved string when the level ends.
            Assert.Contains("\"tutorialFinished\":true", PlayerPrefs.GetString("SaveString")); // saved with the level's end
            Host.Wait(1f);
            // The menu button is clicked by its GameObject name after a second's wait.
            Assert.True(Host.Click(PlayWindow.menuButton.name), "the menu button");
            Assert.True(Host.WaitUntil(() => SceneManager.GetActiveScene().buildIndex == 3, 20), "the menu button goes to the tavern");

            // A new session on the same folder: with the tutorial finished, the launch goes to the
            // tavern and not to TL1.
            Host.Quit();
            Session.Start(dir);
            Assert.True(Host.WaitUntil(() => SceneManager.GetActiveScene().buildIndex == 3, 20), "the next launch goes to the tavern");
        }

        [Fact]
        public void TL1_CrossingTriedWithoutTheKeyStaysUsable()
        {
            StartTutorial();
            // The jump is made just past x 96.5, so the knight clears the key and arrives without
            // it.
            Assert.True(RunUntil(() => KnightX > 96.5f, 20), $"before the key (at {KnightX})");
            Tap("Space"); // over the key
            var crossing = UnityEngine.Object.FindObjectOfType<Interactable_Crossing>();
            Assert.True(RunUntil(() => KnightX > crossing.transform.position.x - 0.5f, 30), $"the knight reaches the crossing (at {KnightX})");
            Assert.Equal(0, Inventory.GetItemAmount(Key1));
            // Without the key, half a second of stop does not complete the level.
            HoldStop(0.5f);
            Host.Wait(0.1f);
            Assert.False(WindowShown(PlayWindow));
            // Pressing stop again shows the crossing's progress circle, so the failed try left the
            // crossing usable.
            Host.Press("S");
            Host.Wait(0.1f);
            Assert.True(crossing.GetComponentInChildren<ProgressCircleRefs>() != null, "tried again, the crossing's progress shows");
            Host.Release("S");
        }
    }
}
