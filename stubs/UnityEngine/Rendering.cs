// Stand-in for UnityEngine's rendering, audio, particles, lights, canvases, video (UnityEngine.Video) and
// timelines (UnityEngine.Playables): each keeps its state (enabled, colour, sprite, isPlaying, time) and nothing is
// drawn or heard. Camera.main gives an orthographic view; renderers entering or leaving it get OnBecameVisible/Invisible.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum FilterMode { Point, Bilinear, Trilinear }
    public enum TextureWrapMode { Repeat, Clamp, Mirror, MirrorOnce }
    public enum TextureFormat { Alpha8 = 1, RGB24 = 3, RGBA32 = 4, ARGB32 = 5, DXT1 = 10, DXT5 = 12 }
    public enum SpriteDrawMode { Simple, Sliced, Tiled }
    public enum SpriteMaskInteraction { None, VisibleInsideMask, VisibleOutsideMask }
    public enum RenderMode { ScreenSpaceOverlay, ScreenSpaceCamera, WorldSpace }
    public enum CameraClearFlags { Skybox = 1, SolidColor = 2, Depth = 3, Nothing = 4 }
    public enum LightType { Spot, Directional, Point, Area }

    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
        public TextureWrapMode wrapMode { get; set; }
    }
    public class Texture2D : Texture
    {
        Color[] pixels;
        public Texture2D(int width, int height) { this.width = width; this.height = height; pixels = new Color[Math.Max(0, width * height)]; }
        public Texture2D(int width, int height, TextureFormat format, bool mipChain) : this(width, height) { this.format = format; }
        public TextureFormat format { get; } = TextureFormat.RGBA32;
        public static Texture2D whiteTexture => new Texture2D(4, 4);
        public void SetPixel(int x, int y, Color c) { if (x >= 0 && y >= 0 && x < width && y < height) pixels[y * width + x] = c; }
        public Color GetPixel(int x, int y) => x >= 0 && y >= 0 && x < width && y < height ? pixels[y * width + x] : default;
        public Color[] GetPixels() => (Color[])pixels.Clone();
        public void SetPixels(Color[] colors) { if (colors.Length == pixels.Length) pixels = (Color[])colors.Clone(); }
        public void Apply() { }
        /// <summary>Stands in for ImageConversion.LoadImage: the bytes are kept, the size comes from a PNG header if there is one.</summary>
        public bool LoadImage(byte[] data)
        {
            if (data == null || data.Length == 0) return false;
            if (data.Length >= 24 && data[1] == 'P' && data[2] == 'N' && data[3] == 'G')
            {
                width = (data[16] << 24) | (data[17] << 16) | (data[18] << 8) | data[19];
                height = (data[20] << 24) | (data[21] << 16) | (data[22] << 8) | data[23];
            }
            pixels = new Color[Math.Max(0, width * height)];
            return true;
        }
        public byte[] EncodeToPNG() => Array.Empty<byte>();
    }
    public class RenderTexture : Texture { public RenderTexture(int width, int height, int depth) { this.width = width; this.height = height; } }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Vector2 pivot { get; private set; }
        public float pixelsPerUnit { get; private set; } = 100f;
        public Rect border { get; private set; }
        public Bounds bounds => new Bounds(Vector3.zero, new Vector3(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit, 0));
        public Rect textureRect => rect;
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => Create(texture, rect, pivot, 100f);
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit) =>
            new Sprite { texture = texture, rect = rect, pivot = pivot, pixelsPerUnit = pixelsPerUnit, name = texture != null ? texture.name : "" };
        /// <summary>A blank placeholder sprite of the given size in world units.</summary>
        internal static Sprite Blank(string name, float w = 1, float h = 1) => new Sprite { name = name, rect = new Rect(0, 0, w * 100, h * 100) };
    }

    public class Shader : Object
    {
        static readonly Dictionary<string, int> ids = new Dictionary<string, int>();
        public static Shader Find(string name) => new Shader { name = name };
        public static int PropertyToID(string name) { if (!ids.TryGetValue(name, out var id)) ids[name] = id = ids.Count + 1; return id; }
    }

    public class Material : Object
    {
        readonly Dictionary<string, object> props = new Dictionary<string, object>();
        public Material(Shader shader) { this.shader = shader; }
        public Material(Material source) { shader = source.shader; name = source.name; props = new Dictionary<string, object>(source.props); }
        public Shader shader { get; set; }
        public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
        public Texture mainTexture { get => GetTexture("_MainTex"); set => SetTexture("_MainTex", value); }
        public Vector2 mainTextureOffset { get => Get("_MainTex_ST", Vector2.zero); set => props["_MainTex_ST"] = value; }
        public Vector2 mainTextureScale { get; set; } = Vector2.one;
        public int renderQueue { get; set; } = 2000;
        T Get<T>(string n, T d) => props.TryGetValue(n, out var v) && v is T t ? t : d;
        public bool HasProperty(string n) => props.ContainsKey(n);
        public void SetFloat(string n, float v) => props[n] = v;
        public float GetFloat(string n) => Get(n, 0f);
        public void SetInt(string n, int v) => props[n] = (float)v;
        public int GetInt(string n) => (int)Get(n, 0f);
        public void SetColor(string n, Color v) => props[n] = v;
        public Color GetColor(string n) => Get(n, Color.white);
        public void SetTexture(string n, Texture v) => props[n] = v;
        public Texture GetTexture(string n) => Get<Texture>(n, null);
        public void SetTextureOffset(string n, Vector2 v) => props[n + "_ST"] = v;
        public Vector2 GetTextureOffset(string n) => Get(n + "_ST", Vector2.zero);
        public void SetFloat(int id, float v) => props["#" + id] = v;
        public float GetFloat(int id) => Get("#" + id, 0f);
        public void EnableKeyword(string k) { }
        public void DisableKeyword(string k) { }
    }

    public class Mesh : Object
    {
        public Vector3[] vertices { get; set; } = Array.Empty<Vector3>();
        public int[] triangles { get; set; } = Array.Empty<int>();
        public Vector2[] uv { get; set; } = Array.Empty<Vector2>();
        public Color[] colors { get; set; } = Array.Empty<Color>();
        public Bounds bounds { get; set; }
        public void Clear() { vertices = Array.Empty<Vector3>(); triangles = Array.Empty<int>(); uv = Array.Empty<Vector2>(); }
        public void RecalculateBounds()
        {
            if (vertices.Length == 0) { bounds = default; return; }
            var b = new Bounds(vertices[0], Vector3.zero);
            foreach (var v in vertices) b.Encapsulate(v);
            bounds = b;
        }
        public void RecalculateNormals() { }
    }
    public class MeshFilter : Component
    {
        public Mesh mesh { get; set; }
        public Mesh sharedMesh { get => mesh; set => mesh = value; }
    }

    /// <summary>Renderer bounds follow the transform: a local size (sprite size, mesh bounds or set by the host) times lossyScale.</summary>
    public class Renderer : Component
    {
        bool m_Enabled = true;
        Vector3? localSize;
        internal bool wasVisible;
        Material m_Material;
        internal override bool EnabledFlag => m_Enabled;
        public bool enabled { get => m_Enabled; set { if (m_Enabled == value) return; m_Enabled = value; if (go != null) Engine.UpdateState(this); } }
        public bool isVisible => wasVisible;
        public int sortingOrder { get; set; }
        public string sortingLayerName { get; set; } = "Default";
        public int sortingLayerID { get; set; }
        public Material material { get => m_Material ??= new Material((Shader)null); set => m_Material = value; }
        public Material sharedMaterial { get => material; set => material = value; }
        public Material[] materials { get => new[] { material }; set => m_Material = value?.FirstOrDefault(); }
        public Material[] sharedMaterials { get => materials; set => materials = value; }
        public bool receiveShadows { get; set; }
        internal virtual Vector3 LocalSize => Vector3.one;
        public Bounds bounds
        {
            get
            {
                var s = Vector3.Scale(localSize ?? LocalSize, transform.lossyScale);
                return new Bounds(transform.position, new Vector3(Math.Abs(s.x), Math.Abs(s.y), Math.Abs(s.z)));
            }
            set
            {
                var ls = transform.lossyScale;
                localSize = new Vector3(ls.x == 0 ? 0 : value.size.x / ls.x, ls.y == 0 ? 0 : value.size.y / ls.y, ls.z == 0 ? 0 : value.size.z / ls.z);
            }
        }
        internal override void EngineEnable() { if (!Camera.renderers.Contains(this)) Camera.renderers.Add(this); }
        internal override void EngineDisable() => Camera.SetVisible(this, false);
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
        public bool flipX { get; set; }
        public bool flipY { get; set; }
        public SpriteDrawMode drawMode { get; set; }
        public Vector2 size { get; set; } = Vector2.one;
        public SpriteMaskInteraction maskInteraction { get; set; }
        internal override Vector3 LocalSize => drawMode != SpriteDrawMode.Simple ? (Vector3)size : sprite != null ? sprite.bounds.size : Vector3.one;
    }
    public class MeshRenderer : Renderer
    {
        internal override Vector3 LocalSize { get { var m = GetComponent<MeshFilter>()?.mesh; return m != null && m.vertices.Length > 0 ? m.bounds.size : Vector3.one; } }
    }
    public class ParticleSystemRenderer : Renderer { }
    public class LineRenderer : Renderer { public int positionCount { get; set; } public void SetPosition(int i, Vector3 p) { } }

    public struct Ray
    {
        public Vector3 origin, direction;
        public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction.normalized; }
        public Vector3 GetPoint(float distance) => origin + direction * distance;
    }

    public class Camera : Behaviour
    {
        internal static readonly List<Renderer> renderers = new List<Renderer>();
        public bool orthographic { get; set; } = true;
        public float orthographicSize { get; set; } = 5f;
        public float fieldOfView { get; set; } = 60f;
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000f;
        public float depth { get; set; }
        public int cullingMask { get; set; } = -1;
        public Color backgroundColor { get; set; }
        public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.SolidColor;
        public RenderTexture targetTexture { get; set; }
        public int pixelWidth => Screen.width;
        public int pixelHeight => Screen.height;
        public float aspect => (float)pixelWidth / pixelHeight;
        public Rect rect { get; set; } = new Rect(0, 0, 1, 1);

        internal static readonly List<Camera> cameras = new List<Camera>();
        internal override void EngineEnable() { if (!cameras.Contains(this)) cameras.Add(this); }
        internal override void EngineDisable() => cameras.Remove(this);
        /// <summary>The first enabled camera tagged "MainCamera".</summary>
        public static Camera main => cameras.FirstOrDefault(c => c.enabledState && !c.m_Destroyed && c.CompareTag("MainCamera"));
        public static Camera[] allCameras => cameras.Where(c => c.enabledState && !c.m_Destroyed).ToArray();
        public static int allCamerasCount => allCameras.Length;

        float HalfH => orthographicSize;
        float HalfW => orthographicSize * aspect;
        public Vector3 ViewportToWorldPoint(Vector3 v)
        {
            var p = transform.position;
            return new Vector3(p.x + (v.x - 0.5f) * 2 * HalfW, p.y + (v.y - 0.5f) * 2 * HalfH, p.z + v.z);
        }
        public Vector3 WorldToViewportPoint(Vector3 w)
        {
            var p = transform.position;
            return new Vector3((w.x - p.x) / (2 * HalfW) + 0.5f, (w.y - p.y) / (2 * HalfH) + 0.5f, w.z - p.z);
        }
        public Vector3 ScreenToViewportPoint(Vector3 s) => new Vector3(s.x / pixelWidth, s.y / pixelHeight, s.z);
        public Vector3 ViewportToScreenPoint(Vector3 v) => new Vector3(v.x * pixelWidth, v.y * pixelHeight, v.z);
        public Vector3 ScreenToWorldPoint(Vector3 s) => ViewportToWorldPoint(ScreenToViewportPoint(s));
        public Vector3 WorldToScreenPoint(Vector3 w) => ViewportToScreenPoint(WorldToViewportPoint(w));
        public Ray ScreenPointToRay(Vector3 s) { var w = ScreenToWorldPoint(s); return new Ray(new Vector3(w.x, w.y, transform.position.z), Vector3.forward); }
        public Ray ViewportPointToRay(Vector3 v) { var w = ViewportToWorldPoint(v); return new Ray(new Vector3(w.x, w.y, transform.position.z), Vector3.forward); }
        /// <summary>The camera's view in world units (x/y).</summary>
        internal Rect View { get { var p = transform.position; return new Rect(p.x - HalfW, p.y - HalfH, 2 * HalfW, 2 * HalfH); } }

        internal static void SetVisible(Renderer r, bool visible)
        {
            if (r.wasVisible == visible) return;
            r.wasVisible = visible;
            if (r.go == null || r.m_Destroyed) return;
            foreach (var mb in r.go.GetComponents<MonoBehaviour>())
                Engine.Send(mb, visible ? "OnBecameVisible" : "OnBecameInvisible", null, false);
        }
        /// <summary>Once a frame: compares each active renderer's bounds with Camera.main's view.</summary>
        internal static void UpdateVisibility()
        {
            renderers.RemoveAll(r => r.m_Destroyed);
            var cam = main;
            var view = cam != null ? cam.View : default;
            foreach (var r in renderers.ToArray())
            {
                if (!r.enabledState) continue;
                var b = r.bounds;
                bool vis = cam != null && b.min.x <= view.xMax && b.max.x >= view.xMin && b.min.y <= view.yMax && b.max.y >= view.yMin;
                SetVisible(r, vis);
            }
        }
    }

    public class Canvas : Behaviour
    {
        public RenderMode renderMode { get; set; }
        public int sortingOrder { get; set; }
        public string sortingLayerName { get; set; } = "Default";
        public int sortingLayerID { get; set; }
        public bool overrideSorting { get; set; }
        public Camera worldCamera { get; set; }
        public float planeDistance { get; set; } = 100f;
        public float scaleFactor { get; set; } = 1f;
        public bool pixelPerfect { get; set; }
        public bool isRootCanvas => transform.parent == null || transform.parent.GetComponentInParent<Canvas>() == null;
        public Canvas rootCanvas { get { Canvas c = this; foreach (var x in GetComponentsInParent<Canvas>(true)) c = x; return c; } }
        public Rect pixelRect => new Rect(0, 0, Screen.width, Screen.height);
        public static void ForceUpdateCanvases() { }
    }
    public class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;
        public bool interactable { get; set; } = true;
        public bool blocksRaycasts { get; set; } = true;
        public bool ignoreParentGroups { get; set; }
    }
    public class Light : Behaviour
    {
        public LightType type { get; set; } = LightType.Point;
        public Color color { get; set; } = Color.white;
        public float intensity { get; set; } = 1f;
        public float range { get; set; } = 10f;
        public float spotAngle { get; set; } = 30f;
    }

    public static class ColorUtility
    {
        static string Hex(float v) => ((int)Math.Round(Math.Clamp(v, 0f, 1f) * 255)).ToString("X2");
        public static string ToHtmlStringRGB(Color c) => Hex(c.r) + Hex(c.g) + Hex(c.b);
        public static string ToHtmlStringRGBA(Color c) => ToHtmlStringRGB(c) + Hex(c.a);
        public static bool TryParseHtmlString(string s, out Color color)
        {
            color = Color.white;
            if (string.IsNullOrEmpty(s) || s[0] != '#' || (s.Length != 7 && s.Length != 9)) return false;
            if (!uint.TryParse(s.Substring(1), System.Globalization.NumberStyles.HexNumber, null, out var v)) return false;
            if (s.Length == 7) v = (v << 8) | 0xFF;
            color = new Color((v >> 24 & 255) / 255f, (v >> 16 & 255) / 255f, (v >> 8 & 255) / 255f, (v & 255) / 255f);
            return true;
        }
    }

    public static class Gizmos
    {
        public static Color color { get; set; } = Color.white;
        public static Matrix4x4 matrix { get; set; } = Matrix4x4.identity;
        public static void DrawWireSphere(Vector3 center, float radius) { }
        public static void DrawSphere(Vector3 center, float radius) { }
        public static void DrawWireCube(Vector3 center, Vector3 size) { }
        public static void DrawCube(Vector3 center, Vector3 size) { }
        public static void DrawLine(Vector3 from, Vector3 to) { }
        public static void DrawRay(Vector3 from, Vector3 direction) { }
        public static void DrawIcon(Vector3 center, string name) { }
    }

    // ---------------- audio ----------------
    public class AudioClip : Object
    {
        public int samples { get; private set; }
        public int frequency { get; private set; } = 44100;
        public int channels { get; private set; } = 1;
        public float length => frequency > 0 ? (float)samples / frequency : 0f;
        public bool LoadAudioData() => true;
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
            new AudioClip { name = name, samples = lengthSamples, channels = channels, frequency = frequency };
    }

    /// <summary>Plays nothing; isPlaying is true from Play() until the clip's length has passed (or until Stop, if looping).</summary>
    public class AudioSource : Behaviour
    {
        bool playing, paused;
        float startedAt, pausedAt, oneShotEnd = -1;
        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public bool loop { get; set; }
        public bool mute { get; set; }
        public bool playOnAwake { get; set; } = true;
        public float spatialBlend { get; set; }
        public AudioRolloffMode rolloffMode { get; set; }
        public float minDistance { get; set; } = 1f;
        public float maxDistance { get; set; } = 500f;
        public float spread { get; set; }
        public float dopplerLevel { get; set; } = 1f;
        public int priority { get; set; } = 128;
        public bool ignoreListenerPause { get; set; }
        public bool ignoreListenerVolume { get; set; }
        public bool bypassEffects { get; set; }
        public Audio.AudioMixerGroup outputAudioMixerGroup { get; set; }

        float Now => Time.unscaledTime;
        float ClipTime => clip == null || clip.length <= 0 ? float.MaxValue : clip.length / Math.Max(0.01f, Math.Abs(pitch));
        public bool isPlaying => (playing && !paused && (loop || Now - startedAt < ClipTime)) || (oneShotEnd >= 0 && Now < oneShotEnd);
        public float time
        {
            get { if (!playing) return 0; float t = (paused ? pausedAt : Now) - startedAt; return clip != null && clip.length > 0 ? t % clip.length : t; }
            set => startedAt = Now - value;
        }
        public void Play() { playing = true; paused = false; startedAt = Now; }
        public void Play(ulong delay) => Play();
        public void PlayDelayed(float delay) { Play(); startedAt += delay; }
        public void PlayOneShot(AudioClip c) => PlayOneShot(c, 1f);
        public void PlayOneShot(AudioClip c, float volumeScale)
        {
            if (c == null) return;
            oneShotEnd = Math.Max(oneShotEnd, Now + (c.length > 0 ? c.length : 0.1f));
        }
        public void Stop() { playing = false; paused = false; oneShotEnd = -1; }
        public void Pause() { if (playing && !paused) { paused = true; pausedAt = Now; } }
        public void UnPause() { if (paused) { paused = false; startedAt += Now - pausedAt; } }
        public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume = 1f) { }
        internal override void EngineEnable() { if (playOnAwake && clip != null) Play(); }
        internal override void EngineDisable() => Stop();
    }
    public enum AudioRolloffMode { Logarithmic, Linear, Custom }
    public class AudioListener : Behaviour
    {
        public static float volume { get; set; } = 1f;
        public static bool pause { get; set; }
    }

    // ---------------- particles ----------------
    public enum ParticleSystemStopBehavior { StopEmittingAndClear, StopEmitting }
    public enum ParticleSystemSimulationSpace { Local, World, Custom }
    public enum ParticleSystemStopAction { None, Disable, Destroy, Callback }
    public enum ParticleSystemShapeType { Sphere = 0, Hemisphere = 2, Cone = 4, Box = 5, Circle = 10, Edge = 12, Rectangle = 18 }
    public enum ParticleSystemCurveMode { Constant, Curve, TwoCurves, TwoConstants }

    /// <summary>Emits nothing; isPlaying holds from Play() for duration + start lifetime (scaled time), or until Stop when looping.</summary>
    public class ParticleSystem : Component
    {
        public struct MinMaxCurve
        {
            public ParticleSystemCurveMode mode { get; set; }
            public float constant { get => constantMax; set { constantMin = constantMax = value; mode = ParticleSystemCurveMode.Constant; } }
            public float constantMin { get; set; }
            public float constantMax { get; set; }
            public float curveMultiplier { get; set; }
            public MinMaxCurve(float constant) : this() { this.constant = constant; }
            public MinMaxCurve(float min, float max) : this() { constantMin = min; constantMax = max; mode = ParticleSystemCurveMode.TwoConstants; }
            public static implicit operator MinMaxCurve(float constant) => new MinMaxCurve(constant);
        }
        public struct MinMaxGradient
        {
            public Color color { get; set; }
            public Color colorMin { get; set; }
            public Color colorMax { get; set; }
            public MinMaxGradient(Color color) : this() { this.color = colorMin = colorMax = color; }
            public MinMaxGradient(Color min, Color max) : this() { colorMin = min; colorMax = max; color = max; }
            public static implicit operator MinMaxGradient(Color color) => new MinMaxGradient(color);
        }
        [Serializable]
        internal class Settings
        {
            public float duration = 5f, simulationSpeed = 1f, gravityModifierMultiplier;
            public bool loop = true, playOnAwake = true, prewarm, useUnscaledTime;
            public MinMaxCurve startLifetime = 5f, startSpeed = 5f, startSize = 1f, startDelay = 0f, startRotation = 0f, gravityModifier = 0f, rateOverTime = 10f;
            public MinMaxGradient startColor = Color.white;
            public int maxParticles = 1000;
            public ParticleSystemSimulationSpace simulationSpace;
            public ParticleSystemStopAction stopAction;
            public bool emissionEnabled = true, shapeEnabled = true;
            public ParticleSystemShapeType shapeType = ParticleSystemShapeType.Cone;
            public float radius = 1f, angle = 25f, arc = 360f, radiusThickness = 1f;
            public bool velocityEnabled, forceEnabled;
            public MinMaxCurve velX, velY, velZ, forceX, forceY, forceZ;
            public Vector3 shapePosition, shapeRotation, shapeScale = Vector3.one;
        }
        internal Settings s = new Settings();

        public struct MainModule
        {
            readonly Settings s;
            internal MainModule(Settings s) { this.s = s; }
            public float duration { get => s.duration; set => s.duration = value; }
            public bool loop { get => s.loop; set => s.loop = value; }
            public bool playOnAwake { get => s.playOnAwake; set => s.playOnAwake = value; }
            public bool prewarm { get => s.prewarm; set => s.prewarm = value; }
            public bool useUnscaledTime { get => s.useUnscaledTime; set => s.useUnscaledTime = value; }
            public float simulationSpeed { get => s.simulationSpeed; set => s.simulationSpeed = value; }
            public MinMaxCurve startLifetime { get => s.startLifetime; set => s.startLifetime = value; }
            public float startLifetimeMultiplier { get => s.startLifetime.constantMax; set => s.startLifetime = value; }
            public MinMaxCurve startSpeed { get => s.startSpeed; set => s.startSpeed = value; }
            public float startSpeedMultiplier { get => s.startSpeed.constantMax; set => s.startSpeed = value; }
            public MinMaxCurve startSize { get => s.startSize; set => s.startSize = value; }
            public float startSizeMultiplier { get => s.startSize.constantMax; set => s.startSize = value; }
            public MinMaxCurve startDelay { get => s.startDelay; set => s.startDelay = value; }
            public MinMaxCurve startRotation { get => s.startRotation; set => s.startRotation = value; }
            public MinMaxCurve gravityModifier { get => s.gravityModifier; set => s.gravityModifier = value; }
            public MinMaxGradient startColor { get => s.startColor; set => s.startColor = value; }
            public int maxParticles { get => s.maxParticles; set => s.maxParticles = value; }
            public ParticleSystemSimulationSpace simulationSpace { get => s.simulationSpace; set => s.simulationSpace = value; }
            public ParticleSystemStopAction stopAction { get => s.stopAction; set => s.stopAction = value; }
        }
        public struct EmissionModule
        {
            readonly Settings s;
            internal EmissionModule(Settings s) { this.s = s; }
            public bool enabled { get => s.emissionEnabled; set => s.emissionEnabled = value; }
            public MinMaxCurve rateOverTime { get => s.rateOverTime; set => s.rateOverTime = value; }
            public float rateOverTimeMultiplier { get => s.rateOverTime.constantMax; set => s.rateOverTime = value; }
        }
        public struct ShapeModule
        {
            readonly Settings s;
            internal ShapeModule(Settings s) { this.s = s; }
            public bool enabled { get => s.shapeEnabled; set => s.shapeEnabled = value; }
            public ParticleSystemShapeType shapeType { get => s.shapeType; set => s.shapeType = value; }
            public float radius { get => s.radius; set => s.radius = value; }
            public float angle { get => s.angle; set => s.angle = value; }
            public float arc { get => s.arc; set => s.arc = value; }
            public float radiusThickness { get => s.radiusThickness; set => s.radiusThickness = value; }
            public Vector3 position { get => s.shapePosition; set => s.shapePosition = value; }
            public Vector3 rotation { get => s.shapeRotation; set => s.shapeRotation = value; }
            public Vector3 scale { get => s.shapeScale; set => s.shapeScale = value; }
        }

        public struct VelocityOverLifetimeModule
        {
            readonly Settings s;
            internal VelocityOverLifetimeModule(Settings s) { this.s = s; }
            public bool enabled { get => s.velocityEnabled; set => s.velocityEnabled = value; }
            public MinMaxCurve x { get => s.velX; set => s.velX = value; }
            public MinMaxCurve y { get => s.velY; set => s.velY = value; }
            public MinMaxCurve z { get => s.velZ; set => s.velZ = value; }
        }
        public struct ForceOverLifetimeModule
        {
            readonly Settings s;
            internal ForceOverLifetimeModule(Settings s) { this.s = s; }
            public bool enabled { get => s.forceEnabled; set => s.forceEnabled = value; }
            public MinMaxCurve x { get => s.forceX; set => s.forceX = value; }
            public MinMaxCurve y { get => s.forceY; set => s.forceY = value; }
            public MinMaxCurve z { get => s.forceZ; set => s.forceZ = value; }
        }

        bool playing, paused;
        float startedAt, pausedAt;
        int emitted;

        public MainModule main => new MainModule(s);
        public EmissionModule emission => new EmissionModule(s);
        public ShapeModule shape => new ShapeModule(s);
        public VelocityOverLifetimeModule velocityOverLifetime => new VelocityOverLifetimeModule(s);
        public ForceOverLifetimeModule forceOverLifetime => new ForceOverLifetimeModule(s);
        [Obsolete] public float duration => s.duration;
        [Obsolete] public bool loop { get => s.loop; set => s.loop = value; }
        [Obsolete] public Color startColor { get => s.startColor.color; set => s.startColor = value; }

        float Now => s.useUnscaledTime ? Time.unscaledTime : Time.time;
        float Elapsed => ((paused ? pausedAt : Now) - startedAt) * s.simulationSpeed;
        public bool isPlaying => playing && !paused && (s.loop || Elapsed < s.duration + s.startLifetime.constantMax);
        public bool isEmitting => isPlaying && (s.loop || Elapsed < s.duration);
        public bool isStopped => !playing || (!s.loop && !paused && Elapsed >= s.duration + s.startLifetime.constantMax);
        public bool isPaused => paused;
        public int particleCount => isPlaying ? Math.Max(1, emitted) : 0;
        public float time { get => playing ? (s.loop ? Elapsed % Math.Max(0.0001f, s.duration) : Math.Min(Elapsed, s.duration)) : 0; set => startedAt = Now - value; }

        IEnumerable<ParticleSystem> Systems(bool withChildren) => withChildren && go != null ? GetComponentsInChildren<ParticleSystem>(true) : new[] { this };
        public void Play() => Play(true);
        public void Play(bool withChildren) { foreach (var p in Systems(withChildren)) p.Start(); }
        void Start() { if (paused) { paused = false; startedAt += Now - pausedAt; return; } if (isPlaying) return; playing = true; startedAt = Now; emitted = 0; }
        public void Stop() => Stop(true, ParticleSystemStopBehavior.StopEmitting);
        public void Stop(bool withChildren) => Stop(withChildren, ParticleSystemStopBehavior.StopEmitting);
        public void Stop(bool withChildren, ParticleSystemStopBehavior stopBehavior) { foreach (var p in Systems(withChildren)) { p.playing = p.paused = false; p.emitted = 0; } }
        public void Pause() => Pause(true);
        public void Pause(bool withChildren) { foreach (var p in Systems(withChildren)) if (p.playing && !p.paused) { p.paused = true; p.pausedAt = p.Now; } }
        public void Clear() => Clear(true);
        public void Clear(bool withChildren) { foreach (var p in Systems(withChildren)) p.emitted = 0; }
        public void Emit(int count) { emitted += count; if (!playing) { playing = true; startedAt = Now; } }
        public void Simulate(float t) => Simulate(t, true, true);
        public void Simulate(float t, bool withChildren, bool restart) { foreach (var p in Systems(withChildren)) { if (restart) p.startedAt = p.Now; p.startedAt -= t; p.playing = true; p.paused = true; p.pausedAt = p.Now; } }
        internal override void EngineEnable() { if (s.playOnAwake) Start(); }
        internal override void EngineDisable() { playing = paused = false; }
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        readonly Dictionary<string, float> values = new Dictionary<string, float>();
        public AudioMixerGroup outputAudioMixerGroup { get; set; }
        public bool SetFloat(string name, float value) { values[name] = value; return true; }
        public bool GetFloat(string name, out float value) => values.TryGetValue(name, out value);
        public bool ClearFloat(string name) => values.Remove(name);
        public AudioMixerGroup[] FindMatchingGroups(string subPath) => Array.Empty<AudioMixerGroup>();
        public AudioMixerSnapshot FindSnapshot(string name) => new AudioMixerSnapshot { name = name };
    }
    public class AudioMixerGroup : Object { public AudioMixer audioMixer { get; set; } }
    public class AudioMixerSnapshot : Object { public void TransitionTo(float timeToReach) { } }
}

namespace UnityEngine.Rendering
{
    public class SortingGroup : Behaviour
    {
        public int sortingOrder { get; set; }
        public string sortingLayerName { get; set; } = "Default";
        public int sortingLayerID { get; set; }
    }
}

namespace UnityEngine.Playables
{
    public enum PlayState { Paused, Playing, Delayed }
    public enum DirectorWrapMode { Hold, Loop, None }
    public enum DirectorUpdateMode { DSPClock, GameTime, UnscaledGameTime, Manual }
    public class PlayableAsset : ScriptableObject { public virtual double duration { get; set; } }

    /// <summary>A timeline that only keeps time: it plays for its asset's duration, then stops (or loops/holds) and raises stopped.</summary>
    public class PlayableDirector : Behaviour
    {
        public PlayableAsset playableAsset { get; set; }
        public bool playOnAwake { get; set; } = true;
        public DirectorWrapMode extrapolationMode { get; set; } = DirectorWrapMode.None;
        public DirectorUpdateMode timeUpdateMode { get; set; } = DirectorUpdateMode.GameTime;
        public double time { get; set; }
        public double initialTime { get; set; }
        public double duration => playableAsset != null ? playableAsset.duration : 0;
        public PlayState state { get; private set; } = PlayState.Paused;
        public event Action<PlayableDirector> played, paused, stopped;

        public void Play() { state = PlayState.Playing; Register(); played?.Invoke(this); }
        public void Play(PlayableAsset asset) { playableAsset = asset; time = initialTime; Play(); }
        public void Pause() { if (state != PlayState.Playing) return; state = PlayState.Paused; paused?.Invoke(this); }
        public void Resume() { if (state == PlayState.Paused) Play(); }
        public void Stop() { bool was = state == PlayState.Playing; state = PlayState.Paused; time = initialTime; if (was) stopped?.Invoke(this); }
        public void Evaluate() { }
        void Register() { if (!Engine.tickers.Contains(this)) Engine.tickers.Add(this); }
        internal override void EngineEnable() { Register(); if (playOnAwake) { time = initialTime; Play(); } }
        internal override void EngineDisable() { if (state == PlayState.Playing) Stop(); }
        internal override void EngineTick()
        {
            if (state != PlayState.Playing || timeUpdateMode == DirectorUpdateMode.Manual) return;
            time += timeUpdateMode == DirectorUpdateMode.GameTime ? Time.deltaTime : Time.unscaledDeltaTime;
            if (time < duration) return;
            if (extrapolationMode == DirectorWrapMode.Loop && duration > 0) time %= duration;
            else if (extrapolationMode == DirectorWrapMode.Hold) time = duration;
            else Stop();
        }
    }
}

namespace UnityEngine.Video
{
    public enum VideoRenderMode { CameraFarPlane, CameraNearPlane, RenderTexture, MaterialOverride, APIOnly }
    public enum VideoSource { VideoClip, Url }
    public class VideoClip : Object { public double length { get; set; } public ulong frameCount { get; set; } public double frameRate { get; set; } = 30; }

    /// <summary>Plays nothing: time runs while playing; at the clip's length loopPointReached is raised (and it stops unless looping).</summary>
    public class VideoPlayer : Behaviour
    {
        public delegate void EventHandler(VideoPlayer source);
        public delegate void ErrorEventHandler(VideoPlayer source, string message);
        public event EventHandler loopPointReached, prepareCompleted, started;
        public event ErrorEventHandler errorReceived;
        public VideoClip clip { get; set; }
        public string url { get; set; }
        public VideoSource source { get; set; }
        public bool isLooping { get; set; }
        public bool playOnAwake { get; set; } = true;
        public bool waitForFirstFrame { get; set; } = true;
        public bool skipOnDrop { get; set; } = true;
        public VideoRenderMode renderMode { get; set; }
        public RenderTexture targetTexture { get; set; }
        public Camera targetCamera { get; set; }
        public float playbackSpeed { get; set; } = 1f;
        public double time { get; set; }
        public bool isPlaying { get; private set; }
        public bool isPaused => !isPlaying;
        public bool isPrepared { get; private set; }
        public double length => clip != null ? clip.length : 0;
        public long frame => (long)(time * (clip?.frameRate ?? 30));
        public ulong frameCount => clip?.frameCount ?? 0;
        public Texture texture => targetTexture;

        public void Prepare() { isPrepared = true; prepareCompleted?.Invoke(this); }
        public void Play() { if (!isPrepared) Prepare(); isPlaying = true; if (!Engine.tickers.Contains(this)) Engine.tickers.Add(this); started?.Invoke(this); }
        public void Pause() => isPlaying = false;
        public void Stop() { isPlaying = false; time = 0; isPrepared = false; }
        internal override void EngineEnable() { if (playOnAwake) Play(); }
        internal override void EngineDisable() => Stop();
        internal override void EngineTick()
        {
            if (!isPlaying) return;
            time += Time.deltaTime * playbackSpeed;
            if (length <= 0 || time < length) return;
            if (isLooping) time %= length; else { isPlaying = false; time = length; }
            loopPointReached?.Invoke(this);
        }
    }
}
