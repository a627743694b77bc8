/*
 * Checks the start and the running of an Episode1 level through the shared Play helpers and Host's
 * input and waits: the paused load and Continue, running, jumping and stopping, terrain blocks
 * that appear ahead and switch off behind, miles and score, and the pause menu with its countdown.
 * Each test starts from Play.StartEpisode1 or StartRun, and Dispose ends the session. Controller
 * and KnightAt are read again on each access from Play's Knight.
 */
using System;
using System.IO;
using System.Linq;
using Example;
using MelteVan;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using static Game.Tests.Play;
using Xunit.Abstractions;

namespace Game.Tests
{
    /// <summary>A run in a level scene (jobs J4, J5, J6, J16, J18), reached as the game reaches it.</summary>
    public class RunTests : IDisposable
    {
        readonly ITestOutputHelper output;

        public RunTests(ITestOutputHelper output) => this.output = output;

        public void Dispose() => Session.End();

        static Player_Controller Controller => Knight.GetComponent<Player_Controller>();
        static Vector3 KnightAt => Knight.transform.position;

        /// <summary>Episode1 started: Continue clicked and the 3-2-1 countdown over.</summary>
        static void StartRun() => Play.StartRun();

        [Fact]
        public void J4_LevelLoadsPausedAndContinueStartsTheRun()
        {
            // The level loads paused at time scale 0, with the knight inactive until Continue.
            StartEpisode1();
            int courage = MasterSingleton<GameManager_Master>.Instance.GetComponent<GameManager_Courage>().courageCount;
            Assert.True(GameManager_Pause.gamePaused);
            Assert.Equal(0f, Time.timeScale);
            Assert.False(Knight.gameObject.activeSelf);

            Assert.True(Host.Click("Continue"));
            Assert.True(Host.WaitUntil(() => !GameManager_Pause.gamePaused && Time.timeScale >= 1f, 10));
            Assert.True(Knight.gameObject.activeInHierarchy);
            Assert.True(MasterSingleton<Dragon_Master>.Instance.gameObject.activeInHierarchy);
            Assert.True(Knight.Speed > 0 && Knight.JumpHeight > 0);
            Assert.True(MasterSingleton<GameManager_Master>.Instance.gamePlaying);
            // Continue spends one courage.
            Assert.Equal(courage - 1, MasterSingleton<GameManager_Master>.Instance.GetComponent<GameManager_Courage>().courageCount);
        }

        [Fact]
        public void J5_KnightRunsJumpsLandsAndStops()
        {
            StartRun();
            // Each movement check starts from the ground.
            Assert.True(Host.WaitUntil(() => Body.collisions.below, 3), "on the ground");
            float x0 = KnightAt.x, y0 = KnightAt.y;
            Host.Wait(1f);
            // More than 2 units in a second with no input, and a height within 0.1 of the start.
            Assert.True(KnightAt.x > x0 + 2, "runs right without input");
            Assert.True(Math.Abs(KnightAt.y - y0) < 0.1f, "stays on the ground");

            Host.Press("Space");
            Host.Wait(0.2f);
            Host.Release("Space");
            // Holding jump for 0.2 s lifts him more than half a unit.
            Assert.True(KnightAt.y > y0 + 0.5f, "the jump lifts him");
            Assert.True(Host.WaitUntil(() => Body.collisions.below, 3), "he lands");
            Assert.True(Math.Abs(KnightAt.y - y0) < 0.1f);

            Host.Press("S");
            Host.Wait(0.5f);
            // Position is read after half a second of stop, once he has come to rest; moving less
            // than 0.01 in the next half second counts as halted.
            float stoppedAt = KnightAt.x;
            Host.Wait(0.5f);
            Assert.True(Math.Abs(KnightAt.x - stoppedAt) < 0.01f, "holding stop halts him");
            Host.Release("S");
            Host.Wait(0.5f);
            Assert.True(KnightAt.x > stoppedAt + 1, "releasing lets him run on");
        }

        [Fact]
        public void NoJumpWhileInTheAirOrStunned()
        {
            StartRun();
            Assert.True(Host.WaitUntil(() => Body.collisions.below, 3));
            Host.Press("Space");
            Host.Wait(0.1f);
            Host.Release("Space");
            // Past the top of the jump velocity.y turns negative; a press lasting one frame must
            // not raise it.
            Assert.True(Host.WaitUntil(() => Controller.velocity.y < 0, 2), "falling");
            float vy = Controller.velocity.y;
            Host.Press("Space");
            Host.Wait(Host.FrameTime);
            Host.Release("Space");
            Assert.True(Controller.velocity.y <= vy, "a jump in the air does nothing");

            Assert.True(Host.WaitUntil(() => Body.collisions.below, 3));
            Host.Wait(0.2f);
            // Stunned is set directly; a 0.3 s press must not lift him more than 0.01.
            Controller.stunned = true;
            float y = KnightAt.y;
            Host.Press("Space");
            Host.Wait(0.3f);
            Host.Release("Space");
            Assert.True(KnightAt.y <= y + 0.01f, "no jump while stunned");
        }

        [Fact]
        public void CanNotStopIgnoresStop()
        {
            StartRun();
            // For the 10 s CanNotStop buff the stop key is ignored, so he runs on more than 2
            // units.
            Knight.CallEventAddPlayerBuff(new PlayerBuff(BuffTypes.CanNotStop, 10f));
            Host.Press("S");
            float x = KnightAt.x;
            Host.Wait(0.5f);
            Host.Release("S");
            Assert.False(Controller.stopped);
            Assert.True(KnightAt.x > x + 2);
        }

        [Fact]
        public void J6_BlocksAddedAheadTurnedOffBehindAndSpawnElements()
        {
            StartRun();
            var blocks = UnityEngine.Object.FindObjectsOfType<TerrainBlock_Master>();
            // A block already begins more than 60 units ahead of the knight.
            Assert.Contains(blocks, b => b.LeftHook.x > KnightAt.x + 60);
            Assert.True(Host.WaitUntil(() => UnityEngine.Object.FindObjectsOfType<Item_Gold>().Any(g => g.gameObject.activeInHierarchy), 20),
                "connected blocks spawn gold");
            // The leftmost block must be switched off once he has left it behind.
            var first = blocks.OrderBy(b => b.LeftHook.x).First();
            Assert.True(Host.WaitUntil(() => !first.gameObject.activeSelf, 20), "the first block is turned off behind him");
        }

        [Fact]
        public void J16_MilesGrowWithDistanceAndScoreWithPickups()
        {
            StartRun();
            var miles = SceneReferences.GetReference<InfoPanelRefs>().milesText;
            Host.Wait(2f);
            // The miles text begins with the number, parsed from the text before the first space.
            int m1 = int.Parse(miles.text.Split(' ')[0]);
            Host.Wait(2f);
            int m2 = int.Parse(miles.text.Split(' ')[0]);
            Assert.True(m1 > 0 && m2 > m1, $"{m1} then {m2}");
            var score = MasterSingleton<LevelManager_Master>.Instance.GetComponent<LevelManager_Score>();
            int gold = GameState.saveData.goldQuantity;
            // A coin picked up raises the score above zero.
            Assert.True(Host.WaitUntil(() => GameState.saveData.goldQuantity > gold, 30), "a coin picked up");
            Assert.True(score.score > 0);
        }

        [Fact]
        public void J18_PauseAndUnpauseWithCountdown()
        {
            StartRun();
            Assert.True(Host.Click("GoToPlayMenu"));
            Host.Wait(0.1f);
            Assert.True(GameManager_Pause.gamePaused);
            Assert.Equal(0f, Time.timeScale);
            // While paused the knight does not move over a second.
            float x = KnightAt.x;
            Host.Wait(1f);
            Assert.Equal(x, KnightAt.x);

            Assert.True(Host.Click("Back"));
            var countdown = SceneReferences.GetReference<LevelGUIElementsRefs>().countdown;
            // Back starts a countdown that shows 2 while the game is still paused; the run then
            // resumes within 5 seconds.
            Assert.True(Host.WaitUntil(() => countdown.text == "2", 2), "the countdown runs");
            Assert.True(GameManager_Pause.gamePaused);
            Assert.True(Host.WaitUntil(() => !GameManager_Pause.gamePaused && Time.timeScale >= 1f, 5));
            Host.Wait(0.5f);
            Assert.True(KnightAt.x > x);
        }
    }
}
