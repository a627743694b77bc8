// Stand-in for UnityEngine's rendering, audio, particles, lights, canvases, video (UnityEngine.Video) and
// timelines (UnityEngine.Playables): each keeps its state (enabled, colour, sprite, isPlaying, time) and nothing is
// drawn or heard. Camera.main gives an orthographic view; renderers entering or leaving it get OnBecameVisible/Invisible.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum SpriteDrawMode { Simple, Sliced, Tiled }
    public enum SpriteMaskInteraction { None, VisibleInsideMask, VisibleOutsideMask }

    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
    }
    public class Texture2D : Texture
    {
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
    }

    public class Sprite : Object
    {
        public Rect rect { get; private set; }
        public float pixelsPerUnit { get; private set; } = 100f;
        /// <summary>
        /// Sprite bounds are always centred on the origin here, whatever the pivot, unlike Unity,
        /// where the pivot shifts the bounds' centre.
        /// </summary>
        public Bounds bounds => new Bounds(Vector3.zero, new Vector3(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit, 0));
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => Create(texture, rect, pivot, 100f);
        /// <summary>
        /// The pivot and the texture itself are dropped; only the rect, the pixels per unit and the
        /// texture's name are kept. Unity's Sprite.Create keeps the pivot and the texture.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit) =>
            new Sprite { rect = rect, pixelsPerUnit = pixelsPerUnit, name = texture != null ? texture.name : "" };
    }

    public class Shader : Object
    {
    }

    public class Material : Object
    {
        readonly Dictionary<string, object> props = new Dictionary<string, object>();
        /// <summary>
        /// The shader is ignored, unlike Unity, where a Material is built from its shader.
        /// </summary>
        public Material(Shader shader) { }
        public Vector2 mainTextureOffset { get => Get("_MainTex_ST", Vector2.zero); set => props["_MainTex_ST"] = value; }
        T Get<T>(string n, T d) => props.TryGetValue(n, out var v) && v is T t ? t : d;
    }

    public class Mesh : Object
    {
        public Vector3[] vertices { get; set; } = Array.Empty<Vector3>();
        public Bounds bounds { get; set; }
    }
    public class MeshFilter : Component
    {
        public Mesh mesh { get; set; }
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
        /// <summary>
        /// True only when the bounds overlapped Camera.main's orthographic view at the last frame's
        /// check. In Unity, being seen by any camera counts.
        /// </summary>
        public bool isVisible => wasVisible;
        public int sortingOrder { get; set; }
        public string sortingLayerName { get; set; } = "Default";
        public int sortingLayerID { get; set; }
        public Material material { get => m_Material ??= new Material((Shader)null); set => m_Material = value; }
        internal virtual Vector3 LocalSize => Vector3.one;
        public Bounds bounds
        {
            get
            {
                // The box is centred on the transform position and ignores rotation. Unity's
                // renderer bounds are a world-space box that takes rotation into account. For
                // example, local size (1,2,0) at lossyScale (-2,1,1) gives size (2,2,0).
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
        public int pixelWidth => Screen.width;
        public int pixelHeight => Screen.height;
        public float aspect => (float)pixelWidth / pixelHeight;

        internal static readonly List<Camera> cameras = new List<Camera>();
        internal override void EngineEnable() { if (!cameras.Contains(this)) cameras.Add(this); }
        internal override void EngineDisable() => cameras.Remove(this);
        /// <summary>The first enabled camera tagged "MainCamera".</summary>
        public static Camera main => cameras.FirstOrDefault(c => c.enabledState && !c.m_Destroyed && c.CompareTag("MainCamera"));

        float HalfH => orthographicSize;
        float HalfW => orthographicSize * aspect;
        /// <summary>
        /// Orthographic maths is used even when orthographic is false, and the camera's rotation is
        /// ignored. Unity projects through the perspective frustum in that case.
        /// </summary>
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
        public Vector3 ScreenToWorldPoint(Vector3 s) => ViewportToWorldPoint(ScreenToViewportPoint(s));
        public Ray ScreenPointToRay(Vector3 s) { var w = ScreenToWorldPoint(s); return new Ray(new Vector3(w.x, w.y, transform.position.z), Vector3.forward); }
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
        public int sortingOrder { get; set; }
        public int sortingLayerID { get; set; }
        public bool overrideSorting { get; set; }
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
        public float intensity { get; set; } = 1f;
    }

    public static class ColorUtility
    {
        static string Hex(float v) => ((int)Math.Round(Math.Clamp(v, 0f, 1f) * 255)).ToString("X2");
        public static string ToHtmlStringRGB(Color c) => Hex(c.r) + Hex(c.g) + Hex(c.b);
    }

    public static class Gizmos
    {
        public static Color color { get; set; } = Color.white;
        /// <summary>
        /// Empty here, unlike Unity, where this draws a wire sphere in the editor's scene view.
        /// </summary>
        public static void DrawWireSphere(Vector3 center, float radius) { }
    }

    // ---------------- audio ----------------
    public class AudioClip : Object
    {
        public int samples { get; private set; }
        public int frequency { get; private set; } = 44100;
        public float length => frequency > 0 ? (float)samples / frequency : 0f;
        /// <summary>
        /// The channels and stream arguments are ignored, unlike Unity, where the clip keeps its
        /// channel count.
        /// </summary>
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
            new AudioClip { name = name, samples = lengthSamples, frequency = frequency };
    }

    /// <summary>Plays nothing; isPlaying is true from Play() until the clip's length has passed (or until Stop, if looping).</summary>
    public class AudioSource : Behaviour
    {
        bool playing;
        float startedAt;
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

        float Now => Time.unscaledTime;
        /// <summary>
        /// With no clip, isPlaying stays true after Play until Stop, whereas Unity does not start
        /// playing without a clip. A pitch near 0 is raised to 0.01, so a 2 s clip ends after 200 s
        /// instead of staying paused as it would in Unity.
        /// </summary>
        float ClipTime => clip == null || clip.length <= 0 ? float.MaxValue : clip.length / Math.Max(0.01f, Math.Abs(pitch));
        public bool isPlaying => playing && (loop || Now - startedAt < ClipTime);
        public void Play() { playing = true; startedAt = Now; }
        public void Stop() { playing = false; }
        internal override void EngineEnable() { if (playOnAwake && clip != null) Play(); }
        internal override void EngineDisable() => Stop();
    }
    public enum AudioRolloffMode { Logarithmic, Linear, Custom }
    public class AudioListener : Behaviour
    {
    }

    // ---------------- particles ----------------
    public enum ParticleSystemStopBehavior { StopEmittingAndClear, StopEmitting }

    /// <summary>Emits nothing; isPlaying holds from Play() for duration + start lifetime (scaled time), or until Stop when looping.</summary>
    public class ParticleSystem : Component
    {
        public struct MinMaxCurve
        {
            public float constantMax { get; set; }
            public MinMaxCurve(float constant) : this() { constantMax = constant; }
            /// <summary>
            /// The minimum is discarded, unlike Unity, where it is kept as constantMin.
            /// </summary>
            public MinMaxCurve(float min, float max) : this() { constantMax = max; }
            public static implicit operator MinMaxCurve(float constant) => new MinMaxCurve(constant);
        }
        public struct MinMaxGradient
        {
            public Color color { get; set; }
            public MinMaxGradient(Color color) : this() { this.color = color; }
            public static implicit operator MinMaxGradient(Color color) => new MinMaxGradient(color);
        }
        [Serializable]
        internal class Settings
        {
            public float duration = 5f, simulationSpeed = 1f;
            public bool loop = true, playOnAwake = true, useUnscaledTime;
            public MinMaxCurve startLifetime = 5f, startSpeed = 5f;
            public MinMaxGradient startColor = Color.white;
            public float radiusThickness = 1f;
            public MinMaxCurve velX, velY, forceX, forceY;
        }
        internal Settings s = new Settings();

        public struct MainModule
        {
            readonly Settings s;
            internal MainModule(Settings s) { this.s = s; }
            public float duration { get => s.duration; set => s.duration = value; }
            public MinMaxCurve startSpeed { get => s.startSpeed; set => s.startSpeed = value; }
            public MinMaxGradient startColor { get => s.startColor; set => s.startColor = value; }
        }
        public struct ShapeModule
        {
            readonly Settings s;
            internal ShapeModule(Settings s) { this.s = s; }
            public float radiusThickness { get => s.radiusThickness; set => s.radiusThickness = value; }
        }

        public struct VelocityOverLifetimeModule
        {
            readonly Settings s;
            internal VelocityOverLifetimeModule(Settings s) { this.s = s; }
            public MinMaxCurve x { get => s.velX; set => s.velX = value; }
            public MinMaxCurve y { get => s.velY; set => s.velY = value; }
        }
        public struct ForceOverLifetimeModule
        {
            readonly Settings s;
            internal ForceOverLifetimeModule(Settings s) { this.s = s; }
            public MinMaxCurve x { get => s.forceX; set => s.forceX = value; }
            public MinMaxCurve y { get => s.forceY; set => s.forceY = value; }
        }

        bool playing, paused;
        float startedAt, pausedAt;

        public MainModule main => new MainModule(s);
        public ShapeModule shape => new ShapeModule(s);
        public VelocityOverLifetimeModule velocityOverLifetime => new VelocityOverLifetimeModule(s);
        public ForceOverLifetimeModule forceOverLifetime => new ForceOverLifetimeModule(s);

        float Now => s.useUnscaledTime ? Time.unscaledTime : Time.time;
        float Elapsed => ((paused ? pausedAt : Now) - startedAt) * s.simulationSpeed;
        public bool isPlaying => playing && !paused && (s.loop || Elapsed < s.duration + s.startLifetime.constantMax);

        IEnumerable<ParticleSystem> Systems(bool withChildren) => withChildren && go != null ? GetComponentsInChildren<ParticleSystem>(true) : new[] { this };
        public void Play() => Play(true);
        public void Play(bool withChildren) { foreach (var p in Systems(withChildren)) p.Start(); }
        void Start() { if (paused) { paused = false; startedAt += Now - pausedAt; return; } if (isPlaying) return; playing = true; startedAt = Now; }
        public void Stop() => Stop(true, ParticleSystemStopBehavior.StopEmitting);
        /// <summary>
        /// stopBehavior is ignored: both values simply stop the system, unlike Unity, where
        /// StopEmittingAndClear also removes live particles.
        /// </summary>
        public void Stop(bool withChildren, ParticleSystemStopBehavior stopBehavior) { foreach (var p in Systems(withChildren)) p.playing = p.paused = false; }
        public void Simulate(float t, bool withChildren, bool restart) { foreach (var p in Systems(withChildren)) { if (restart) p.startedAt = p.Now; p.startedAt -= t; p.playing = true; p.paused = true; p.pausedAt = p.Now; } }
        internal override void EngineEnable() { if (s.playOnAwake) Start(); }
        internal override void EngineDisable() { playing = paused = false; }
    }
}

namespace UnityEngine.Audio
{
    internal static class Placeholder { }
}

namespace UnityEngine.Rendering
{
    public class SortingGroup : Behaviour
    {
        public int sortingOrder { get; set; }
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
        public event Action<PlayableDirector> played, stopped;

        public void Play() { state = PlayState.Playing; Register(); played?.Invoke(this); }
        public void Stop() { bool was = state == PlayState.Playing; state = PlayState.Paused; time = initialTime; if (was) stopped?.Invoke(this); }
        void Register() { if (!Engine.tickers.Contains(this)) Engine.tickers.Add(this); }
        internal override void EngineEnable() { Register(); if (playOnAwake) { time = initialTime; Play(); } }
        internal override void EngineDisable() { if (state == PlayState.Playing) Stop(); }
        internal override void EngineTick()
        {
            if (state != PlayState.Playing || timeUpdateMode == DirectorUpdateMode.Manual) return;
            // DSPClock advances by unscaled frame time here, not by the audio clock as in Unity.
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
    public enum VideoSource { VideoClip, Url }
    public class VideoClip : Object { public double length { get; set; } }

    /// <summary>Plays nothing: time runs while playing; at the clip's length loopPointReached is raised (and it stops unless looping).</summary>
    public class VideoPlayer : Behaviour
    {
        public delegate void EventHandler(VideoPlayer source);
        public event EventHandler loopPointReached, prepareCompleted;
        public VideoClip clip { get; set; }
        public string url { get; set; }
        public VideoSource source { get; set; }
        public bool isLooping { get; set; }
        public bool playOnAwake { get; set; } = true;
        public float playbackSpeed { get; set; } = 1f;
        public double time { get; set; }
        public bool isPlaying { get; private set; }
        public bool isPrepared { get; private set; }
        /// <summary>
        /// Only the clip's length counts: with a url source the length is 0, so time runs on and
        /// loopPointReached is never raised. Unity would play the url.
        /// </summary>
        public double length => clip != null ? clip.length : 0;

        /// <summary>
        /// Preparation completes at once and prepareCompleted fires inside this call, whereas Unity
        /// prepares asynchronously and raises the event later.
        /// </summary>
        public void Prepare() { isPrepared = true; prepareCompleted?.Invoke(this); }
        public void Play() { if (!isPrepared) Prepare(); isPlaying = true; if (!Engine.tickers.Contains(this)) Engine.tickers.Add(this); }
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
