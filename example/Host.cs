// The host's part: the scene list, the frame loop and the player's input, used by Program and by the tests.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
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

        /// <summary>Taps a visible button by the name `show` lists it under, else by the text it shows.</summary>
        public static bool Click(string name)
        {
            var buttons = Buttons();
            var target = buttons.FirstOrDefault(b => b.name == name).button ?? buttons.FirstOrDefault(b => b.text == name).button;
            if (target == null)
            {
                return false;
            }
            var uiButton = target.GetComponent<UIButton>();
            if (uiButton != null)
            {
                uiButton.ExecuteClick();
            }
            else
            {
                target.GetComponent<Button>().onClick.Invoke();
            }
            return true;
        }

        /// <summary>The visible buttons a player can tap, in the screen's order, each under the name `click` takes (its
        /// DoozyUI buttonName, else its object's name; a name met again gets #2, #3...) with the text it shows.</summary>
        public static List<(string name, string text, GameObject button)> Buttons()
        {
            var buttons = new List<(string, string, GameObject)>();
            var seen = new Dictionary<string, int>();
            foreach (var go in Visible<UIButton>().Select(b => b.gameObject).Concat(Visible<Button>().Select(b => b.gameObject)).Distinct())
            {
                var uiButton = go.GetComponent<UIButton>();
                string name = uiButton != null && !string.IsNullOrEmpty(uiButton.buttonName) ? uiButton.buttonName : go.name.Replace("(Clone)", "");
                seen[name] = seen.TryGetValue(name, out int count) ? count + 1 : 1;
                string text = go.GetComponentsInChildren<TMPro.TMP_Text>().Where(t => IsVisible(t.gameObject))
                    .Select(t => Plain(t.text)).FirstOrDefault(t => t.Length > 0);
                buttons.Add((seen[name] == 1 ? name : $"{name}#{seen[name]}", text, go));
            }
            return buttons;
        }

        /// <summary>A text's first line as the player reads it, without rich-text tags.</summary>
        static string Plain(string text) => Regex.Replace(text ?? "", "<[^>]*>", "").Split('\n')[0].Trim();

        /// <summary>A tap on the item in inventory slot N (0-4 the character's, then the bag): its description shows.</summary>
        public static bool TapItem(int slot)
        {
            var item = InventoryItem(InventorySlots(), slot);
            if (item != null)
            {
                Pointer.Tap(item);
            }
            return item != null;
        }

        /// <summary>Drags the item in inventory slot FROM and drops it on slot TO (equips, moves or swaps it).</summary>
        public static bool DragItem(int from, int to)
        {
            var slots = InventorySlots();
            var item = InventoryItem(slots, from);
            if (item == null || to < 0 || to >= slots.Count)
            {
                return false;
            }
            Pointer.Drag(item, slots[to].gameObject);
            return true;
        }

        /// <summary>The slots of a visible inventory window (none when it is hidden).</summary>
        static List<Inventory_Slot> InventorySlots()
        {
            var window = SceneReferences.GetReference<InventoryWindowRefs>();
            var inventory = MasterSingleton<Inventory_Master>.Instance;
            return window != null && inventory != null && IsVisible(window.gameObject)
                ? inventory.GetComponent<Inventory_UI>().slots : new List<Inventory_Slot>();
        }

        /// <summary>The item shown in a slot, null when the slot is empty or not there.</summary>
        static GameObject InventoryItem(List<Inventory_Slot> slots, int slot)
        {
            var item = slot >= 0 && slot < slots.Count ? slots[slot].itemData : null;
            return item != null && item.gameObject.activeInHierarchy ? item.gameObject : null;
        }

        /// <summary>Chooses an option of a visible dropdown by its text or number.</summary>
        public static bool Choose(string dropdown, string option)
        {
            var target = Visible<TMPro.TMP_Dropdown>().FirstOrDefault(d => d.name == dropdown);
            int index = target == null ? -1 : target.options.FindIndex(o => o.text == option);
            if (index < 0 && (target == null || !int.TryParse(option, out index) || index < 0 || index >= target.options.Count))
            {
                return false;
            }
            target.value = index;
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
            foreach (var d in Visible<TMPro.TMP_Dropdown>())
            {
                text.AppendLine($"  {d.name}: {(d.value < d.options.Count ? d.options[d.value].text : "")} (options: {string.Join(", ", d.options.Select(o => o.text))})");
            }
            var slots = InventorySlots();
            if (slots.Count > 0)
            {
                var shown = slots.Select((slot, i) => (i, slot, item: InventoryItem(slots, i)))
                    .Where(s => s.i < Inventory_Items.CharacterSlotCount || s.item != null)
                    .Select(s => (s.i < Inventory_Items.CharacterSlotCount ? $"{s.i} {s.slot.slotData.slotType} " : $"{s.i} ")
                                 + (s.item == null ? "-" : $"{s.slot.itemData.itemStack.item.slug} x{s.slot.itemData.itemStack.amount}"));
                text.AppendLine($"  inventory (slots 0-{slots.Count - 1}): {string.Join(", ", shown)}");
            }
            text.AppendLine("  buttons: " + string.Join(", ", Buttons().Select(b => b.text == null || b.text == b.name ? b.name : $"{b.name} \"{b.text}\"")));
            var player = MasterSingleton<Player_Master>.Instance;
            if (player != null && player.gameObject.activeInHierarchy)
            {
                var p = player.transform.position;
                text.AppendLine(FormattableString.Invariant($"  knight at ({p.x:0.0}, {p.y:0.0})"));
            }
            var dragon = MasterSingleton<Dragon_Master>.Instance;
            if (dragon != null)
            {
                var p = dragon.transform.position;
                text.AppendLine(FormattableString.Invariant(
                    $"  dragon at ({p.x:0.0}, {p.y:0.0}), {(dragon.GetComponent<Dragon_Sleep>().sleeping ? "asleep" : "awake")}, size {Mathf.Abs(dragon.transform.localScale.y):0.0#}, {dragon.GetComponent<Animator>().currentStateName}")
                    + (EZCameraShake.CameraShaker.Instance != null && EZCameraShake.CameraShaker.Instance.ShakeInstances.Count > 0 ? ", the camera shakes" : ""));
            }
            var potionBar = SceneReferences.GetReference<PotionBarRefs>();
            if (potionBar != null && IsVisible(potionBar.gameObject))
            {
                text.AppendLine($"  potion bar on the {(potionBar.potionBar.anchorMin.x < 0.5f ? "left" : "right")}");
            }
            return text.ToString().TrimEnd();
        }

        public static void Quit() => EngineHost.Shutdown();
    }
}
