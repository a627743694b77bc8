// Stand-in for UnityEngine.Animator: keeps parameters (by name and hash) and a current state. The host may give it
// an AnimatorClipTable (EngineHost.SetAnimatorClips) that maps parameter values and triggers to states and lists each
// state's animation events (time, method); the animator calls those methods on its object's scripts as time passes.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum AnimatorUpdateMode { Normal, AnimatePhysics, UnscaledTime }

    public struct AnimatorStateInfo
    {
        internal string name;
        public int shortNameHash => Animator.StringToHash(name ?? "");
        public int fullPathHash => Animator.StringToHash("Base Layer." + name);
        public int nameHash => fullPathHash;
        public float normalizedTime { get; internal set; }
        public float length { get; internal set; }
        public float speed { get; internal set; }
        /// <summary>
        /// speedMultiplier is fixed at 1, tagHash at 0 and IsTag at false; Unity gives the state's
        /// multiplier parameter and compares against the state's tag.
        /// </summary>
        public float speedMultiplier => 1f;
        public bool loop { get; internal set; }
        public int tagHash => 0;
        public bool IsName(string n) => n == name || n == "Base Layer." + name;
        public bool IsTag(string tag) => false;
    }

    /// <summary>The host's description of an animator controller: states with length, loop and events, and the rules that enter them.</summary>
    public class AnimatorClipTable
    {
        internal class State { public string name; public float length; public bool loop; public string next; public List<(float time, string method)> events = new List<(float, string)>(); }
        internal class Rule { public string param; public object value; public string state; }
        internal readonly Dictionary<string, State> states = new Dictionary<string, State>();
        internal readonly List<Rule> rules = new List<Rule>();
        public string defaultState { get; set; }

        /// <summary>A state of the given clip length; a non-looping state goes on to `next` (if any) when it ends.</summary>
        public AnimatorClipTable AddState(string name, float length, bool loop, string next, params (float time, string method)[] events)
        {
            states[name] = new State { name = name, length = length, loop = loop, next = next, events = events.OrderBy(e => e.time).ToList() };
            defaultState ??= name;
            return this;
        }
        /// <summary>Enter `state` whenever the int parameter takes this value.</summary>
        public AnimatorClipTable WhenInt(string param, int value, string state) { rules.Add(new Rule { param = param, value = value, state = state }); return this; }
        /// <summary>Enter `state` when the trigger is set (the trigger is used up).</summary>
        public AnimatorClipTable WhenTrigger(string trigger, string state) { rules.Add(new Rule { param = trigger, value = null, state = state }); return this; }
        internal State Get(string name) => name != null && states.TryGetValue(name, out var s) ? s : null;
    }

    public class Animator : Behaviour
    {
        readonly Dictionary<int, object> values = new Dictionary<int, object>();
        readonly Dictionary<int, string> names = new Dictionary<int, string>();
        readonly HashSet<int> triggers = new HashSet<int>();
        internal AnimatorClipTable table;
        string state;
        float stateTime;
        readonly HashSet<AnimatorClipTable.Rule> matched = new HashSet<AnimatorClipTable.Rule>();

        public float speed { get; set; } = 1f;
        public AnimatorUpdateMode updateMode { get; set; }
        public bool keepAnimatorControllerStateOnDisable { get; set; }
        /// <summary>The current state's name (for the host's display and tests).</summary>
        public string currentStateName => state;

        public static int StringToHash(string name)
        {
            unchecked
            {
                uint h = 2166136261;
                foreach (char c in name ?? "") h = (h ^ c) * 16777619;
                return (int)h;
            }
        }
        int Hash(string n) { int h = StringToHash(n); names[h] = n; return h; }
        T Get<T>(int h) => values.TryGetValue(h, out var v) && v is T t ? t : default;
        bool changed;
        // Unity takes parameter changes at the animator's update, not at once: a value set and set back within a frame enters nothing.
        void Set(int h, object v) { values[h] = v; changed = true; }

        public void SetFloat(int id, float v) => Set(id, v);
        public float GetFloat(int id) => Get<float>(id);
        public void SetInteger(int id, int v) => Set(id, v);
        public int GetInteger(string n) => Get<int>(Hash(n));
        public int GetInteger(int id) => Get<int>(id);
        public void SetBool(int id, bool v) => Set(id, v);
        /// <summary>
        /// The trigger takes effect at once through Evaluate, so the state can change before this
        /// call returns. In Unity it waits for the next animator update, as the other Set calls
        /// here wait for EngineTick.
        /// </summary>
        public void SetTrigger(int id) { triggers.Add(id); values[id] = true; Evaluate(); }
        public void ResetTrigger(int id) { triggers.Add(id); values[id] = false; }

        /// <summary>
        /// The layer argument is ignored. A name the table lacks still becomes the current state,
        /// and a hash it lacks becomes its digits; Unity instead warns that the state could not be
        /// found.
        /// </summary>
        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity) => Enter(stateName, null, normalizedTime);
        public void Play(int stateNameHash, int layer = -1, float normalizedTime = float.NegativeInfinity) => Enter(NameOf(stateNameHash), null, normalizedTime);
        public bool HasState(int layer, int stateId) => table?.states.Keys.Any(n => StringToHash(n) == stateId) ?? false;
        public void Rebind() { state = table?.defaultState; stateTime = 0; matched.Clear(); }
        public void Update(float deltaTime) => Advance(deltaTime);
        /// <summary>
        /// Always false, because states switch instantly with no blend; in Unity it is true while a
        /// transition blends. GetNextAnimatorStateInfo likewise always gives empty info.
        /// </summary>
        public bool IsInTransition(int layer) => false;
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layer)
        {
            var s = table?.Get(state);
            float len = s?.length ?? 1f;
            // A non-looping state stops at 1 and a looping one wraps below 1, since Advance caps
            // or winds back stateTime. Unity's normalizedTime keeps growing, and its integer part
            // counts the loops done.
            return new AnimatorStateInfo { name = state, length = len, speed = speed, loop = s?.loop ?? false, normalizedTime = len > 0 ? stateTime / len : 0 };
        }
        public AnimatorStateInfo GetNextAnimatorStateInfo(int layer) => default;
        string NameOf(int hash) => table?.states.Keys.FirstOrDefault(n => StringToHash(n) == hash || StringToHash("Base Layer." + n) == hash) ?? hash.ToString();

        internal void SetTable(AnimatorClipTable t) { table = t; Rebind(); Evaluate(); }

        void Enter(string name, AnimatorClipTable.Rule rule, float normalizedTime = float.NegativeInfinity)
        {
            state = name;
            var s = table?.Get(name);
            stateTime = normalizedTime > float.NegativeInfinity && s != null ? normalizedTime * s.length : 0f;
            if (s != null && stateTime == 0) Fire(s, -1f, 0f);
        }

        /// <summary>Follows the table's rules: a set trigger is used up; an int/bool rule enters its state when its value comes to match.</summary>
        void Evaluate()
        {
            if (table == null || !enabledState) return;
            foreach (var r in table.rules)
            {
                int h = StringToHash(r.param);
                if (r.value == null)
                {
                    if (Get<bool>(h)) { values[h] = false; Enter(r.state, r); }
                }
                else if (values.TryGetValue(h, out var v) && v.Equals(r.value)) { if (matched.Add(r)) Enter(r.state, r); }
                else matched.Remove(r);
            }
        }

        void Fire(AnimatorClipTable.State s, float from, float to)
        {
            foreach (var (t, method) in s.events)
                if (t > from && t <= to && !m_Destroyed && go != null && go.activeInHierarchy)
                {
                    bool any = false;
                    foreach (var mb in go.GetComponents<MonoBehaviour>()) any |= Engine.Send(mb, method, null, false);
                    if (!any) Debug.LogError($"'{go.name}' AnimationEvent '{method}' has no receiver!");
                }
        }

        void Advance(float dt)
        {
            var s = table?.Get(state);
            if (s == null || dt <= 0) { stateTime += Math.Max(0, dt); return; }
            float from = stateTime, to = stateTime + dt;
            if (s.length <= 0) { stateTime = to; return; }
            if (s.loop)
            {
                while (to >= s.length && state == s.name)
                {
                    Fire(s, from, s.length);
                    to -= s.length; from = -1f;
                    Fire(s, -1f, 0f);
                    from = 0f;
                }
                if (state != s.name) return;
                Fire(s, from, to);
                stateTime = to;
                return;
            }
            Fire(s, from, Math.Min(to, s.length));
            if (state != s.name) return;
            stateTime = Math.Min(to, s.length);
            if (to >= s.length && s.next != null) { Enter(s.next, null); Evaluate(); }
        }

        internal override void EngineEnable()
        {
            if (!Engine.tickers.Contains(this)) Engine.tickers.Add(this);
            if (!keepAnimatorControllerStateOnDisable || state == null) Rebind();
            if (state != null && table?.Get(state) is AnimatorClipTable.State s) Fire(s, -1f, 0f);
            Evaluate();
        }
        internal override void EngineTick()
        {
            if (changed) { changed = false; Evaluate(); }
            // AnimatePhysics is stepped here with the frame's scaled delta, as Normal is; Unity
            // updates such an animator in the physics loop with the fixed step.
            Advance((updateMode == AnimatorUpdateMode.UnscaledTime ? Time.unscaledDeltaTime : Time.deltaTime) * speed);
        }
    }
}
