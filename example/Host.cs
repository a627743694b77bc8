// The host's part: the scene list, the frame loop and the player's input, used by Program and by the tests.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using DoozyUI;
using MelteVan;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Example
{
    public static class Host
    {
        public const float FrameTime = 1f / 30f;

        public static bool QuitRequested => EngineHost.QuitRequested;

        /// <summary>LoadFirstScene.logoDuration (wall clock) when RealTime is set; 0 otherwise, as the loop then outruns the clock.</summary>
        public static float LogoDuration { get; set; } = 3f;

        /// <summary>When set (the program), Wait keeps the game's time from running ahead of the wall clock.</summary>
        public static bool RealTime { get; set; }

        /// <summary>The seed of UnityEngine.Random at the start (the program takes the clock's; tests keep a fixed one).</summary>
        public static int Seed { get; set; } = 1;

        static readonly System.Diagnostics.Stopwatch clock = new System.Diagnostics.Stopwatch();

        /// <summary>Starts the game at scene 0 with its save data in dataPath (a temp folder when null).</summary>
        public static void Start(string dataPath = null)
        {
            EngineHost.Reset();
            EngineHost.PersistentDataPath = dataPath ?? Path.Combine(Path.GetTempPath(), "melte-van");
            Directory.CreateDirectory(EngineHost.PersistentDataPath);
            Scenes.Register();
            UnityEngine.Random.InitState(Seed);
            clock.Restart();
            EngineHost.LoadSceneNow(0);
        }

        public static void Wait(float seconds)
        {
            for (float t = 0; t < seconds - 1e-5f; t += FrameTime)
            {
                EngineHost.Step(Math.Min(FrameTime, seconds - t));
                double ahead = Time.unscaledTime - clock.Elapsed.TotalSeconds;
                if (RealTime && ahead > 0)
                {
                    System.Threading.Thread.Sleep(TimeSpan.FromSeconds(ahead));
                }
            }
        }

        /// <summary>Steps until the condition holds or the time runs out; says whether it holds.</summary>
        public static bool WaitUntil(Func<bool> condition, float maxSeconds = 30f)
        {
            for (float t = 0; t < maxSeconds; t += FrameTime)
            {
                if (condition())
                {
                    return true;
                }
                EngineHost.Step(FrameTime);
            }
            return condition();
        }

        public static void Press(string key) => SetKey(key, true);

        public static void Release(string key) => SetKey(key, false);

        static void SetKey(string key, bool down)
        {
            var code = (KeyCode)Enum.Parse(typeof(KeyCode), key, true);
            EngineHost.SetKey(code, down);
            if (code == KeyCode.Escape && down && MasterSingleton<GameManager_Master>.Instance != null)
            {
                UIManager.BackButtonEvent();
            }
        }

        /// <summary>Clicks a visible UIButton by its buttonName, else a Button by its object's name.</summary>
        public static bool Click(string name)
        {
            var uiButton = Visible<UIButton>().FirstOrDefault(b => b.buttonName == name)
                           ?? Visible<UIButton>().FirstOrDefault(b => b.name == name);
            if (uiButton != null)
            {
                uiButton.ExecuteClick();
                return true;
            }
            var button = Visible<Button>().FirstOrDefault(b => b.name == name);
            if (button == null)
            {
                return false;
            }
            button.onClick.Invoke();
            return true;
        }

        /// <summary>Components on active objects that no hidden canvas group covers.</summary>
        public static IEnumerable<T> Visible<T>() where T : Component =>
            UnityEngine.Object.FindObjectsOfType<T>().Where(c => IsVisible(c.gameObject));

        public static bool IsVisible(GameObject go)
        {
            if (!go.activeInHierarchy)
            {
                return false;
            }
            for (var t = go.transform; t != null; t = t.parent)
            {
                var group = t.GetComponent<CanvasGroup>();
                if (group != null && group.alpha < 0.01f)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>What the player sees: the scene, the visible texts and buttons, the knight's state.</summary>
        public static string Show()
        {
            var text = new StringBuilder();
            var scene = SceneManager.GetActiveScene();
            text.AppendLine($"scene {scene.buildIndex} {scene.name}");
            foreach (var t in Visible<TMPro.TMP_Text>().Where(t => t.enabled && !string.IsNullOrWhiteSpace(t.text)))
            {
                text.AppendLine($"  {t.name}: {t.text.Replace("\n", " / ")}");
            }
            var buttons = Visible<UIButton>().Select(b => b.buttonName).Where(n => !string.IsNullOrEmpty(n)).Distinct();
            text.AppendLine("  buttons: " + string.Join(", ", buttons));
            var player = MasterSingleton<Player_Master>.Instance;
            if (player != null && player.gameObject.activeInHierarchy)
            {
                var p = player.transform.position;
                text.AppendLine(FormattableString.Invariant($"  knight at ({p.x:0.0}, {p.y:0.0})"));
            }
            return text.ToString().TrimEnd();
        }

        public static void Quit() => EngineHost.Shutdown();
    }
}
