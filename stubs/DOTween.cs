// Stand-in for DOTween (DG.Tweening): tweens and sequences that advance with the engine's frame loop
// (EngineHost.TweenUpdate; scaled time, or unscaled with SetUpdate(true)), with ease, delay, relative
// values, OnStart/OnUpdate/OnComplete, Kill/Complete/DOKill, and the shortcut tweens the game calls.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening.Plugins
{
    internal static class Placeholder { }
}

namespace DG.Tweening
{
    public delegate void TweenCallback();
    public delegate void TweenCallback<in T>(T value);
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);

    public enum Ease
    {
        Unset, Linear, InSine, OutSine, InOutSine, InQuad, OutQuad, InOutQuad, InCubic, OutCubic, InOutCubic,
        InQuart, OutQuart, InOutQuart, InQuint, OutQuint, InOutQuint, InExpo, OutExpo, InOutExpo,
        InCirc, OutCirc, InOutCirc, InElastic, OutElastic, InOutElastic, InBack, OutBack, InOutBack,
        InBounce, OutBounce, InOutBounce
    }

    public enum PathType { Linear, CatmullRom }
    public enum PathMode { Ignore, Full3D, TopDown2D, Sidescroller2D }

    /// <summary>A tween or a sequence. Top-level tweens are advanced by DOTween each frame; nested ones by their sequence.</summary>
    public abstract class Tween
    {
        internal object target;
        internal float delay, duration, position, delayElapsed, seqStart;
        internal Ease ease;
        internal bool isIndependentUpdate, isRelative, started, completed, playing = true;
        internal Sequence parent;
        internal TweenCallback onStart, onUpdate, onComplete;

        /// <summary>False once the tween is killed (or completed and auto-killed).</summary>
        public bool active { get; internal set; } = true;

        internal Tween(object target, float duration, Ease ease)
        {
            this.target = target;
            this.duration = Math.Max(0f, duration);
            this.ease = ease;
            DOTween.Add(this);
        }

        internal bool TargetDead => target is UnityEngine.Object o && o == null;

        internal abstract void Startup();
        internal abstract void Apply(float pos);
        internal virtual void Deactivate() => active = false;

        internal static void Call(TweenCallback cb)
        {
            if (cb == null) return;
            try { cb(); }
            catch (Exception e) { Debug.LogException(e); }
        }

        void DoStartup()
        {
            started = true;
            Startup();
            Call(onStart);
        }

        /// <summary>One frame of a top-level tween: delay first, then position along the duration.</summary>
        internal void Advance(float dt)
        {
            if (!playing || completed) return;
            if (!started)
            {
                delayElapsed += dt;
                if (delayElapsed < delay) return;
                dt = delayElapsed - delay;
                DoStartup();
                if (!active) return;
            }
            position = Math.Min(position + dt, duration);
            Apply(position);
            Call(onUpdate);
            if (active && position >= duration) Finish();
        }

        /// <summary>Moves a nested tween to a local time given by its sequence.</summary>
        internal void GotoInSequence(float local)
        {
            if (!active || completed || TargetDead) return;
            if (!started) DoStartup();
            position = local;
            Apply(local);
            Call(onUpdate);
            if (local >= duration)
            {
                completed = true;
                Call(onComplete);
            }
        }

        void Finish()
        {
            completed = true;
            Call(onComplete);
            Deactivate();
        }

        internal void DoComplete()
        {
            if (!active || completed || parent != null) return;
            if (!started) DoStartup();
            if (!active) return;
            position = duration;
            Apply(duration);
            Call(onUpdate);
            if (active) Finish();
        }

        internal void DoKill(bool complete)
        {
            if (parent != null) return;
            if (complete) DoComplete();
            Deactivate();
        }
    }

    /// <summary>A tween of one value: the setup captures the start value (at startup, after the delay) and returns the setter of the eased fraction.</summary>
    public class Tweener : Tween
    {
        readonly Func<Tweener, Action<float>> setup;
        Action<float> apply;

        internal Tweener(object target, float duration, Func<Tweener, Action<float>> setup) : base(target, duration, Ease.OutQuad)
        {
            this.setup = setup;
        }

        internal override void Startup() => apply = setup(this);

        internal override void Apply(float pos)
        {
            apply?.Invoke(EaseMath.Evaluate(ease, duration > 0 ? pos / duration : 1f));
        }
    }

    /// <summary>A timeline of nested tweens; its ease maps the sequence time (Linear by default).</summary>
    public class Sequence : Tween
    {
        readonly List<Tween> children = new List<Tween>();

        internal Sequence() : base(null, 0f, Ease.Linear) { }

        public Sequence Append(Tween t) => Insert(duration, t);

        public Sequence Insert(float atPosition, Tween t)
        {
            if (t == null || started || t.parent != null) return this;
            t.parent = this;
            t.seqStart = atPosition + t.delay;
            t.delay = 0;
            children.Add(t);
            duration = Math.Max(duration, t.seqStart + t.duration);
            return this;
        }

        internal override void Startup() { }

        internal override void Apply(float pos)
        {
            float p = duration > 0 ? EaseMath.Evaluate(ease, pos / duration) * duration : pos;
            foreach (var child in children.ToArray())
            {
                if (p >= child.seqStart || child.started)
                    child.GotoInSequence(Math.Min(Math.Max(p - child.seqStart, 0f), child.duration));
            }
        }

        internal override void Deactivate()
        {
            base.Deactivate();
            foreach (var child in children) child.active = false;
        }
    }

    public static class DOTween
    {
        static readonly List<Tween> tweens = new List<Tween>();
        static bool hooked;

        internal static void Add(Tween t)
        {
            if (!hooked)
            {
                EngineHost.TweenUpdate += Update;
                hooked = true;
            }
            tweens.Add(t);
        }

        static void Update(float scaledDt, float unscaledDt)
        {
            foreach (var t in tweens.ToArray())
            {
                if (!t.active || t.parent != null) continue;
                if (t.TargetDead)
                {
                    t.Deactivate();
                    continue;
                }
                try { t.Advance(t.isIndependentUpdate ? unscaledDt : scaledDt); }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    t.Deactivate();
                }
            }
            tweens.RemoveAll(t => !t.active || t.parent != null);
        }

        /// <summary>Kills the top-level tweens whose target is the given object; returns how many.</summary>
        public static int Kill(object target, bool complete = false)
        {
            int n = 0;
            foreach (var t in tweens.ToArray())
            {
                if (!t.active || t.parent != null || !Equals(t.target, target)) continue;
                t.DoKill(complete);
                n++;
            }
            return n;
        }

        public static Sequence Sequence() => new Sequence();

        public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
        {
            return new Tweener(null, duration, tw =>
            {
                float from = getter(), to = tw.isRelative ? from + endValue : endValue;
                return k => setter(from + (to - from) * k);
            });
        }

        public static Tweener To(DOGetter<int> getter, DOSetter<int> setter, int endValue, float duration)
        {
            return new Tweener(null, duration, tw =>
            {
                int from = getter(), to = tw.isRelative ? from + endValue : endValue;
                return k => setter((int)Math.Round(from + (to - from) * k));
            });
        }

        public static Tweener To(DOSetter<float> setter, float startValue, float endValue, float duration)
        {
            return new Tweener(null, duration, tw => k => setter(startValue + (endValue - startValue) * k));
        }
    }

    public static class DOVirtual
    {
        public static Tweener Float(float from, float to, float duration, TweenCallback<float> onVirtualUpdate)
        {
            return new Tweener(null, duration, tw => k => onVirtualUpdate(from + (to - from) * k));
        }
    }

    /// <summary>Chained settings and controls (null-safe, as in DOTween).</summary>
    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { if (t != null) t.ease = ease; return t; }
        public static T SetDelay<T>(this T t, float delay) where T : Tween { if (t != null && !t.started) t.delay = delay; return t; }
        public static T SetUpdate<T>(this T t, bool isIndependentUpdate) where T : Tween { if (t != null) t.isIndependentUpdate = isIndependentUpdate; return t; }
        public static T SetRelative<T>(this T t, bool isRelative = true) where T : Tween { if (t != null && !t.started) t.isRelative = isRelative; return t; }
        public static T OnStart<T>(this T t, TweenCallback action) where T : Tween { if (t != null) t.onStart = action; return t; }
        public static T OnUpdate<T>(this T t, TweenCallback action) where T : Tween { if (t != null) t.onUpdate = action; return t; }
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { if (t != null) t.onComplete = action; return t; }
    }

    public static class TweenExtensions
    {
        public static T Play<T>(this T t) where T : Tween { if (t != null) t.playing = true; return t; }
        public static void Kill(this Tween t, bool complete = false) => t?.DoKill(complete);
        public static void Complete(this Tween t) => t?.DoComplete();
        public static bool IsPlaying(this Tween t) => t != null && t.active && t.playing && !t.completed;
    }

    /// <summary>Shortcut tweens on components; each tween's target is the component.</summary>
    public static class ShortcutExtensions
    {
        static Vector3 L(Vector3 a, Vector3 b, float k) => a + (b - a) * k;
        static float L(float a, float b, float k) => a + (b - a) * k;
        static Color L(Color a, Color b, float k) => new Color(L(a.r, b.r, k), L(a.g, b.g, k), L(a.b, b.b, k), L(a.a, b.a, k));
        static Vector3 End(Tweener tw, Vector3 from, Vector3 end) => tw.isRelative ? from + end : end;
        static float End(Tweener tw, float from, float end) => tw.isRelative ? from + end : end;
        static Color Alpha(Color c, float a) { c.a = a; return c; }

        static Tweener Make(object target, float duration, Func<Tweener, Action<float>> setup) => new Tweener(target, duration, setup);

        // Punch: oscillates around the start with decaying strength; elasticity scales the swing back past the start.
        static float Punch(float k, int vibrato, float elasticity)
        {
            if (k >= 1f) return 0f;
            float w = (float)Math.Sin(k * Math.PI * Math.Max(1, vibrato));
            if (w < 0) w *= Math.Min(Math.Max(elasticity, 0f), 1f);
            return w * (1f - k);
        }

        // Shake: a random direction per vibration step, fading out to the start.
        static Func<float, Vector3> Shake(float strength, int vibrato, bool fadeOut)
        {
            var rnd = new System.Random();
            int step = -1;
            Vector3 dir = Vector3.zero;
            return k =>
            {
                if (k >= 1f) return Vector3.zero;
                int s = (int)(k * Math.Max(1, vibrato));
                if (s != step)
                {
                    step = s;
                    dir = new Vector3((float)rnd.NextDouble() * 2 - 1, (float)rnd.NextDouble() * 2 - 1, (float)rnd.NextDouble() * 2 - 1);
                }
                return dir * (strength * (fadeOut ? 1f - k : 1f));
            };
        }

        public static int DOKill(this Component target, bool complete = false) => DOTween.Kill(target, complete);

        // Transform
        public static Tweener DOMove(this Transform t, Vector3 endValue, float duration, bool snapping = false) =>
            Make(t, duration, tw => { var a = t.position; var b = End(tw, a, endValue); return k => t.position = L(a, b, k); });

        /// <summary>
        /// The snapping flag is ignored here, and also in DOMove, DOLocalMove, DOLocalMoveX and
        /// DOPunchPosition. Values are set unrounded, whereas DOTween rounds them to whole numbers
        /// when snapping is true.
        /// </summary>
        public static Tweener DOMoveY(this Transform t, float endValue, float duration, bool snapping = false) =>
            Make(t, duration, tw =>
            {
                float a = t.position.y, b = End(tw, a, endValue);
                return k => { var p = t.position; p.y = L(a, b, k); t.position = p; };
            });

        public static Tweener DOLocalMove(this Transform t, Vector3 endValue, float duration, bool snapping = false) =>
            Make(t, duration, tw => { var a = t.localPosition; var b = End(tw, a, endValue); return k => t.localPosition = L(a, b, k); });

        public static Tweener DOLocalMoveX(this Transform t, float endValue, float duration, bool snapping = false) =>
            Make(t, duration, tw =>
            {
                float a = t.localPosition.x, b = End(tw, a, endValue);
                return k => { var p = t.localPosition; p.x = L(a, b, k); t.localPosition = p; };
            });

        public static Tweener DOScale(this Transform t, Vector3 endValue, float duration) =>
            Make(t, duration, tw => { var a = t.localScale; var b = End(tw, a, endValue); return k => t.localScale = L(a, b, k); });

        public static Tweener DOScale(this Transform t, float endValue, float duration) =>
            t.DOScale(new Vector3(endValue, endValue, endValue), duration);

        public static Tweener DOBlendableLocalMoveBy(this Transform t, Vector3 byValue, float duration, bool snapping = false) =>
            Make(t, duration, tw =>
            {
                var done = Vector3.zero;
                return k => { var v = byValue * k; t.localPosition += v - done; done = v; };
            });

        public static Tweener DOBlendableScaleBy(this Transform t, Vector3 byValue, float duration) =>
            Make(t, duration, tw =>
            {
                var done = Vector3.zero;
                return k => { var v = byValue * k; t.localScale += v - done; done = v; };
            });

        public static Tweener DOBlendableRotateBy(this Transform t, Vector3 byValue, float duration) =>
            Make(t, duration, tw =>
            {
                var done = Vector3.zero;
                return k => { var v = byValue * k; t.localRotation = t.localRotation * Quaternion.Euler(v - done); done = v; };
            });

        public static Tweener DOPunchScale(this Transform t, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1f) =>
            Make(t, duration, tw => { var a = t.localScale; return k => t.localScale = a + punch * Punch(k, vibrato, elasticity); });

        public static Tweener DOPunchPosition(this Transform t, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1f, bool snapping = false) =>
            Make(t, duration, tw => { var a = t.localPosition; return k => t.localPosition = a + punch * Punch(k, vibrato, elasticity); });

        public static Tweener DOPunchRotation(this Transform t, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1f) =>
            Make(t, duration, tw => { var a = t.localRotation; return k => t.localRotation = a * Quaternion.Euler(punch * Punch(k, vibrato, elasticity)); });

        /// <summary>
        /// The randomness argument is ignored here and in DOShakeRotation. Each vibration step
        /// takes a fully random direction in every axis, whereas DOTween uses randomness to limit
        /// how far the direction may change between shakes.
        /// </summary>
        public static Tweener DOShakePosition(this Transform t, float duration, float strength = 1f, int vibrato = 10, float randomness = 90f, bool snapping = false, bool fadeOut = true) =>
            Make(t, duration, tw => { var a = t.localPosition; var shake = Shake(strength, vibrato, fadeOut); return k => t.localPosition = a + shake(k); });

        public static Tweener DOShakeRotation(this Transform t, float duration, float strength = 90f, int vibrato = 10, float randomness = 90f, bool fadeOut = true) =>
            Make(t, duration, tw => { var a = t.localRotation; var shake = Shake(strength, vibrato, fadeOut); return k => t.localRotation = a * Quaternion.Euler(shake(k)); });

        /// <summary>Moves along the waypoints (world space) from the current position; CatmullRom gives a smooth curve.</summary>
        public static Tweener DOPath(this Transform t, Vector3[] path, float duration, PathType pathType = PathType.Linear, PathMode pathMode = PathMode.Full3D, int resolution = 10) =>
            Make(t, duration, tw =>
            {
                // The resolution and pathMode arguments are ignored. Time is split evenly between
                // waypoints, so short segments move slower than long ones, whereas DOTween samples
                // the path at that resolution and moves at a constant speed along its length.
                var pts = new List<Vector3> { t.position };
                if (path != null) pts.AddRange(path);
                return k => t.position = PathPoint(pts, Math.Min(Math.Max(k, 0f), 1f), pathType == PathType.CatmullRom);
            });

        static Vector3 PathPoint(List<Vector3> pts, float k, bool smooth)
        {
            int n = pts.Count - 1;
            if (n < 1) return pts[0];
            float f = k * n;
            int i = Math.Min((int)f, n - 1);
            float u = f - i;
            Vector3 p1 = pts[i], p2 = pts[i + 1];
            if (!smooth) return L(p1, p2, u);
            Vector3 p0 = pts[Math.Max(i - 1, 0)], p3 = pts[Math.Min(i + 2, n)];
            return (p1 * 2f + (p2 - p0) * u + (p0 * 2f - p1 * 5f + p2 * 4f - p3) * (u * u) + (p1 * 3f - p0 - p2 * 3f + p3) * (u * u * u)) * 0.5f;
        }

        public static Tweener DOLookAt(this Transform t, Vector3 towards, float duration) =>
            Make(t, duration, tw =>
            {
                var a = t.rotation;
                var dir = towards - t.position;
                var b = dir == Vector3.zero ? a : Quaternion.LookRotation(dir, Vector3.up);
                return k => t.rotation = Quaternion.Slerp(a, b, k);
            });

        // Graphic (Image, Text, TMP text), Image
        public static Tweener DOFade(this Graphic g, float endValue, float duration) =>
            Make(g, duration, tw => { float a = g.color.a, b = End(tw, a, endValue); return k => g.color = Alpha(g.color, L(a, b, k)); });

        public static Tweener DOFillAmount(this Image img, float endValue, float duration) =>
            Make(img, duration, tw => { float a = img.fillAmount, b = End(tw, a, endValue); return k => img.fillAmount = L(a, b, k); });

        // CanvasGroup, SpriteRenderer, AudioSource, Light
        public static Tweener DOFade(this CanvasGroup cg, float endValue, float duration) =>
            Make(cg, duration, tw => { float a = cg.alpha, b = End(tw, a, endValue); return k => cg.alpha = L(a, b, k); });

        public static Tweener DOFade(this SpriteRenderer sr, float endValue, float duration) =>
            Make(sr, duration, tw => { float a = sr.color.a, b = End(tw, a, endValue); return k => sr.color = Alpha(sr.color, L(a, b, k)); });

        public static Tweener DOColor(this SpriteRenderer sr, Color endValue, float duration) =>
            Make(sr, duration, tw => { var a = sr.color; return k => sr.color = L(a, endValue, k); });

        public static Tweener DOFade(this AudioSource src, float endValue, float duration) =>
            Make(src, duration, tw => { float a = src.volume, b = End(tw, a, endValue); return k => src.volume = Math.Min(Math.Max(L(a, b, k), 0f), 1f); });

        public static Tweener DOIntensity(this Light light, float endValue, float duration) =>
            Make(light, duration, tw => { float a = light.intensity, b = End(tw, a, endValue); return k => light.intensity = L(a, b, k); });
    }

    /// <summary>The standard easing curves (Penner), on a fraction 0..1.</summary>
    internal static class EaseMath
    {
        const float C1 = 1.70158f, C2 = C1 * 1.525f, C3 = C1 + 1f;
        const double PI = Math.PI;

        static float Pow(float x, float p) => (float)Math.Pow(x, p);
        static float In(float t, float p) => Pow(t, p);
        static float Out(float t, float p) => 1f - Pow(1f - t, p);
        static float InOut(float t, float p) => t < 0.5f ? Pow(2f, p - 1f) * Pow(t, p) : 1f - Pow(-2f * t + 2f, p) / 2f;

        static float OutBounce(float t)
        {
            const float n = 7.5625f, d = 2.75f;
            if (t < 1f / d) return n * t * t;
            if (t < 2f / d) { t -= 1.5f / d; return n * t * t + 0.75f; }
            if (t < 2.5f / d) { t -= 2.25f / d; return n * t * t + 0.9375f; }
            t -= 2.625f / d;
            return n * t * t + 0.984375f;
        }

        public static float Evaluate(Ease ease, float t)
        {
            if (t <= 0f) return 0f;
            if (t >= 1f) return 1f;
            switch (ease)
            {
                case Ease.Linear: return t;
                case Ease.InSine: return 1f - (float)Math.Cos(t * PI / 2);
                case Ease.OutSine: return (float)Math.Sin(t * PI / 2);
                case Ease.InOutSine: return -((float)Math.Cos(PI * t) - 1f) / 2f;
                case Ease.InQuad: return In(t, 2);
                case Ease.InOutQuad: return InOut(t, 2);
                case Ease.InCubic: return In(t, 3);
                case Ease.OutCubic: return Out(t, 3);
                case Ease.InOutCubic: return InOut(t, 3);
                case Ease.InQuart: return In(t, 4);
                case Ease.OutQuart: return Out(t, 4);
                case Ease.InOutQuart: return InOut(t, 4);
                case Ease.InQuint: return In(t, 5);
                case Ease.OutQuint: return Out(t, 5);
                case Ease.InOutQuint: return InOut(t, 5);
                case Ease.InExpo: return Pow(2f, 10f * t - 10f);
                case Ease.OutExpo: return 1f - Pow(2f, -10f * t);
                case Ease.InOutExpo: return t < 0.5f ? Pow(2f, 20f * t - 10f) / 2f : (2f - Pow(2f, -20f * t + 10f)) / 2f;
                case Ease.InCirc: return 1f - (float)Math.Sqrt(1f - t * t);
                case Ease.OutCirc: return (float)Math.Sqrt(1f - (t - 1f) * (t - 1f));
                case Ease.InOutCirc:
                    return t < 0.5f ? (1f - (float)Math.Sqrt(1f - 4f * t * t)) / 2f
                                    : ((float)Math.Sqrt(1f - Pow(-2f * t + 2f, 2)) + 1f) / 2f;
                case Ease.InElastic: return -Pow(2f, 10f * t - 10f) * (float)Math.Sin((t * 10f - 10.75f) * (2 * PI / 3));
                case Ease.OutElastic: return Pow(2f, -10f * t) * (float)Math.Sin((t * 10f - 0.75f) * (2 * PI / 3)) + 1f;
                case Ease.InOutElastic:
                    return t < 0.5f ? -(Pow(2f, 20f * t - 10f) * (float)Math.Sin((20f * t - 11.125f) * (2 * PI / 4.5))) / 2f
                                    : Pow(2f, -20f * t + 10f) * (float)Math.Sin((20f * t - 11.125f) * (2 * PI / 4.5)) / 2f + 1f;
                case Ease.InBack: return C3 * t * t * t - C1 * t * t;
                case Ease.OutBack: return 1f + C3 * Pow(t - 1f, 3) + C1 * Pow(t - 1f, 2);
                case Ease.InOutBack:
                    return t < 0.5f ? Pow(2f * t, 2) * ((C2 + 1f) * 2f * t - C2) / 2f
                                    : (Pow(2f * t - 2f, 2) * ((C2 + 1f) * (t * 2f - 2f) + C2) + 2f) / 2f;
                case Ease.InBounce: return 1f - OutBounce(1f - t);
                case Ease.OutBounce: return OutBounce(t);
                case Ease.InOutBounce: return t < 0.5f ? (1f - OutBounce(1f - 2f * t)) / 2f : (1f + OutBounce(2f * t - 1f)) / 2f;
                default: return Out(t, 2); // Unset and OutQuad: DOTween's default ease
            }
        }
    }
}
