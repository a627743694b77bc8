// Stand-in for UnityEngine's platform services: Application, Debug (to stdout), PlayerPrefs (a JSON file in
// persistentDataPath), JsonUtility (public and [SerializeField] fields), Input (set by the host through EngineHost)
// and Screen (a fixed size).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
    public enum LogType { Error, Assert, Warning, Log, Exception }
    public enum ThreadPriority { Low = 0, BelowNormal = 1, Normal = 2, High = 4 }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        public static event LogCallback logMessageReceived;
        internal static string dataPathOverride;

        public static string persistentDataPath
        {
            get
            {
                // Taken from the host's override, then the UNITY_PERSISTENT_DATA_PATH environment
                // variable, then a folder in the temp directory, and created if absent; Unity
                // derives it from the company and product names.
                var p = dataPathOverride ?? Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH");
                if (string.IsNullOrEmpty(p)) p = Path.Combine(Path.GetTempPath(), "UnityPersistentData");
                Directory.CreateDirectory(p);
                return p;
            }
        }
        public static string streamingAssetsPath => Path.Combine(AppContext.BaseDirectory, "StreamingAssets");
        /// <summary>
        /// isEditor, isPlaying and version are fixed values here; Unity reports the real run
        /// context and the version set in Player Settings.
        /// </summary>
        public static bool isEditor => false;
        public static bool isPlaying => true;
        public static string version => "1.0";
        public static int targetFrameRate { get; set; } = -1;
        public static ThreadPriority backgroundLoadingPriority { get; set; } = ThreadPriority.BelowNormal;

        /// <summary>
        /// Nothing is opened: the URL is only recorded in EngineHost.OpenedUrls and logged, where
        /// Unity hands it to the system.
        /// </summary>
        public static void OpenURL(string url)
        {
            EngineHost.OpenedUrls.Add(url);
            Debug.Log("Application.OpenURL: " + url);
        }
        public static void Quit() => Quit(0);
        /// <summary>
        /// exitCode is ignored and quitting is left to EngineHost.RaiseQuit, whereas Unity ends the
        /// player with this exit code.
        /// </summary>
        public static void Quit(int exitCode)
        {
            Debug.Log("Application.Quit");
            EngineHost.RaiseQuit();
        }
        internal static void RaiseLog(string message, string stack, LogType type) => logMessageReceived?.Invoke(message, stack, type);
    }

    public static class Debug
    {
        static void Write(LogType type, object message)
        {
            var text = message is null ? "Null" : message.ToString();
            string prefix = type switch { LogType.Warning => "Warning: ", LogType.Error => "Error: ", LogType.Assert => "Assertion failed: ", LogType.Exception => "Exception: ", _ => "" };
            Console.WriteLine(prefix + text);
            // Listeners get an empty stack trace, where Unity passes the caller's. An exception a
            // listener throws is dropped.
            try { Application.RaiseLog(text, "", type); } catch { }
        }
        public static void Log(object message) => Write(LogType.Log, message);
        public static void LogWarning(object message) => Write(LogType.Warning, message);
        public static void LogError(object message) => Write(LogType.Error, message);
        /// <summary>
        /// context is ignored; Unity uses it to link the message to that object in the Editor.
        /// </summary>
        public static void LogError(object message, Object context) => Write(LogType.Error, message);
        public static void LogException(Exception exception) => Write(LogType.Exception, exception);
        public static void Assert(bool condition) { if (!condition) Write(LogType.Assert, "Assertion failed"); }
        /// <summary>
        /// Draws nothing; Unity draws the line in the Scene view for duration seconds.
        /// </summary>
        public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration = 0, bool depthTest = true) { }
    }

    /// <summary>Keys of three kinds in one JSON file "PlayerPrefs.json" in persistentDataPath, written on every change.</summary>
    public static class PlayerPrefs
    {
        class Store { public Dictionary<string, int> ints { get; set; } = new(); public Dictionary<string, float> floats { get; set; } = new(); public Dictionary<string, string> strings { get; set; } = new(); }
        static Store store;
        static string loadedFrom;
        static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");

        static Store S
        {
            get
            {
                var path = FilePath;
                if (store == null || loadedFrom != path)
                {
                    loadedFrom = path;
                    store = null;
                    try { if (File.Exists(path)) store = JsonSerializer.Deserialize<Store>(File.ReadAllText(path)); }
                    catch (Exception e) { Debug.LogWarning("PlayerPrefs file unreadable, starting empty: " + e.Message); }
                    store ??= new Store();
                }
                return store;
            }
        }
        internal static void Unload() { store = null; loadedFrom = null; }
        static void Remove(string key) { S.ints.Remove(key); S.floats.Remove(key); S.strings.Remove(key); }

        public static void SetInt(string key, int value) { Remove(key); S.ints[key] = value; Save(); }
        /// <summary>
        /// No GetFloat is defined here, so a float saved this way shows only through HasKey;
        /// Unity's PlayerPrefs.GetFloat reads it back.
        /// </summary>
        public static void SetFloat(string key, float value) { Remove(key); S.floats[key] = value; Save(); }
        public static void SetString(string key, string value) { Remove(key); S.strings[key] = value ?? ""; Save(); }
        public static int GetInt(string key, int defaultValue = 0) => S.ints.TryGetValue(key, out var v) ? v : defaultValue;
        public static string GetString(string key, string defaultValue = "") => S.strings.TryGetValue(key, out var v) ? v : defaultValue;
        public static bool HasKey(string key) => S.ints.ContainsKey(key) || S.floats.ContainsKey(key) || S.strings.ContainsKey(key);
        public static void DeleteKey(string key) { Remove(key); Save(); }
        public static void DeleteAll() { store = new Store(); loadedFrom = FilePath; Save(); }
        public static void Save()
        {
            var s = S;
            try { File.WriteAllText(loadedFrom, JsonSerializer.Serialize(s)); }
            catch (Exception e) { Debug.LogError("PlayerPrefs could not be saved: " + e.Message); }
        }
    }

    /// <summary>JSON of the fields Unity serializes: public and [SerializeField] ones, nested [Serializable] classes, arrays and List&lt;T&gt;.</summary>
    public static class JsonUtility
    {
        public static string ToJson(object obj) => ToJson(obj, false);
        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null) return "";
            using var ms = new MemoryStream();
            using (var w = new Utf8JsonWriter(ms, new JsonWriterOptions { Indented = prettyPrint, Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping }))
                WriteObject(w, obj, 0);
            return Encoding.UTF8.GetString(ms.ToArray());
        }
        public static T FromJson<T>(string json) => (T)FromJson(json, typeof(T));
        public static object FromJson(string json, Type type)
        {
            if (string.IsNullOrEmpty(json)) return default;
            if (typeof(Object).IsAssignableFrom(type)) throw new ArgumentException($"Cannot deserialize JSON to new instances of type '{type.Name}'.");
            var o = Activator.CreateInstance(type, true);
            FromJsonOverwrite(json, o);
            return o;
        }
        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            if (string.IsNullOrEmpty(json) || objectToOverwrite == null) return;
            try
            {
                using var doc = JsonDocument.Parse(json, new JsonDocumentOptions { AllowTrailingCommas = true });
                ReadObject(doc.RootElement, objectToOverwrite);
            }
            catch (JsonException e) { throw new ArgumentException("JSON parse error: " + e.Message, e); }
        }

        static IEnumerable<FieldInfo> Fields(Type t)
        {
            var chain = new List<Type>();
            for (var x = t; x != null && x != typeof(object) && x != typeof(ValueType) && x != typeof(Object); x = x.BaseType)
            {
                if ((x == typeof(MonoBehaviour) || x == typeof(ScriptableObject)) || (x.Assembly == typeof(Object).Assembly && typeof(Object).IsAssignableFrom(x))) break;
                chain.Insert(0, x);
            }
            return chain.SelectMany(x => x.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)).Where(Engine.IsSerialized);
        }

        static void WriteObject(Utf8JsonWriter w, object o, int depth)
        {
            w.WriteStartObject();
            if (depth < 10)
                foreach (var f in Fields(o.GetType()))
                {
                    w.WritePropertyName(f.Name);
                    WriteValue(w, f.FieldType, f.GetValue(o), depth);
                }
            w.WriteEndObject();
        }

        static void WriteValue(Utf8JsonWriter w, Type t, object v, int depth)
        {
            if (t == typeof(string)) { w.WriteStringValue((string)v ?? ""); return; }
            if (t == typeof(bool)) { w.WriteBooleanValue((bool)v); return; }
            if (t.IsEnum) { w.WriteNumberValue(Convert.ToInt64(v)); return; }
            if (t == typeof(float)) { var f = (float)v; w.WriteNumberValue(float.IsFinite(f) ? f : 0f); return; }
            if (t == typeof(double)) { var d = (double)v; w.WriteNumberValue(double.IsFinite(d) ? d : 0d); return; }
            if (t == typeof(ulong)) { w.WriteNumberValue((ulong)v); return; }
            if (t.IsPrimitive) { w.WriteNumberValue(Convert.ToInt64(v)); return; }
            if (t == typeof(decimal)) { w.WriteNumberValue((decimal)v); return; }
            if (typeof(Object).IsAssignableFrom(t))
            {
                w.WriteStartObject(); w.WriteNumber("instanceID", v is Object o && o ? o.GetInstanceID() : 0); w.WriteEndObject();
                return;
            }
            if (t.IsArray || (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)))
            {
                var et = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
                w.WriteStartArray();
                if (v != null) foreach (var x in (IEnumerable)v) WriteValue(w, et, x, depth + 1);
                w.WriteEndArray();
                return;
            }
            WriteObject(w, v ?? Activator.CreateInstance(t, true), depth + 1);
        }

        static void ReadObject(JsonElement e, object o)
        {
            if (e.ValueKind != JsonValueKind.Object) return;
            foreach (var f in Fields(o.GetType()))
                if (e.TryGetProperty(f.Name, out var p))
                    f.SetValue(o, ReadValue(p, f.FieldType, f.GetValue(o)));
        }

        static object ReadValue(JsonElement p, Type t, object existing)
        {
            switch (p.ValueKind)
            {
                case JsonValueKind.Null: return t == typeof(string) ? "" : existing;
                case JsonValueKind.True: case JsonValueKind.False: if (t == typeof(bool)) return p.GetBoolean(); return existing;
                case JsonValueKind.String:
                    if (t == typeof(string)) return p.GetString();
                    if (t.IsEnum) return Enum.Parse(t, p.GetString(), true);
                    return existing;
                case JsonValueKind.Number:
                    if (t.IsEnum) return Enum.ToObject(t, p.TryGetInt64(out var l) ? l : (long)p.GetDouble());
                    if (t.IsPrimitive || t == typeof(decimal))
                    {
                        if (t == typeof(bool)) return p.GetDouble() != 0;
                        object n = p.TryGetInt64(out var li) ? (object)li : p.GetDouble();
                        return Convert.ChangeType(n, t, CultureInfo.InvariantCulture);
                    }
                    return existing;
                case JsonValueKind.Array:
                    if (t.IsArray)
                    {
                        var et = t.GetElementType();
                        var items = p.EnumerateArray().Select(x => ReadValue(x, et, Default(et))).ToArray();
                        var a = Array.CreateInstance(et, items.Length);
                        for (int i = 0; i < items.Length; i++) a.SetValue(items[i], i);
                        return a;
                    }
                    if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
                    {
                        var et = t.GetGenericArguments()[0];
                        var list = (IList)Activator.CreateInstance(t);
                        foreach (var x in p.EnumerateArray()) list.Add(ReadValue(x, et, Default(et)));
                        return list;
                    }
                    return existing;
                case JsonValueKind.Object:
                    if (typeof(Object).IsAssignableFrom(t) || t == typeof(string) || t.IsPrimitive) return existing;
                    var inst = existing ?? Engine.CreateRaw(t);
                    ReadObject(p, inst);
                    return inst;
            }
            return existing;
        }
        static object Default(Type t) => t.IsValueType ? Activator.CreateInstance(t) : null;
    }

    /// <summary>Keys and mouse buttons held by the host (EngineHost.SetKey/SetMouseButton); a press counts as held, and as down, for the next frame.</summary>
    public static class Input
    {
        static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), pendingDown = new HashSet<KeyCode>();
        static HashSet<KeyCode> down = new HashSet<KeyCode>();
        internal static Vector3 mousePos;

        internal static void Set(KeyCode key, bool isDown)
        {
            if (isDown && held.Add(key)) pendingDown.Add(key);
            else if (!isDown) held.Remove(key);
        }
        internal static void BeginFrame()
        {
            down = new HashSet<KeyCode>(pendingDown);
            pendingDown.Clear();
        }
        internal static void Reset() { held.Clear(); pendingDown.Clear(); down.Clear(); mousePos = default; }

        public static bool GetKey(KeyCode key) => held.Contains(key) || down.Contains(key);
        public static bool GetMouseButton(int button) => GetKey(KeyCode.Mouse0 + button);
        public static bool GetMouseButtonDown(int button) => down.Contains(KeyCode.Mouse0 + button);
        public static Vector3 mousePosition => mousePos;
    }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Clear = 12, Return = 13, Pause = 19, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z, Delete = 127,
        Keypad0 = 256, Keypad1, Keypad2, Keypad3, Keypad4, Keypad5, Keypad6, Keypad7, Keypad8, Keypad9, KeypadEnter = 271,
        UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276, Insert = 277, Home = 278, End = 279, PageUp = 280, PageDown = 281,
        F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
        RightShift = 303, LeftShift = 304, RightControl = 305, LeftControl = 306, RightAlt = 307, LeftAlt = 308,
        Mouse0 = 323, Mouse1, Mouse2, Mouse3, Mouse4, Mouse5, Mouse6, JoystickButton0 = 330
    }

    public static class SleepTimeout { public const int NeverSleep = -1; public const int SystemSetting = -2; }

    public static class Screen
    {
        internal static int w = 1920, h = 1080;
        public static int width => w;
        public static int height => h;
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
    }
}
