// Stand-in for UnityEngine's object model: Object (fake null, Instantiate, Destroy, Find*), GameObject,
// Component, Behaviour, MonoBehaviour, ScriptableObject and the inspector attributes.
// The lifecycle, frame loop and cloning live in Runtime.cs (Engine).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public class Object
    {
        static int nextId;
        internal bool m_Destroyed;
        readonly int id = ++nextId;
        string m_Name = "";

        public virtual string name { get => m_Name; set => m_Name = value ?? ""; }
        public int GetInstanceID() => id;
        public override int GetHashCode() => id;
        public override bool Equals(object other) => other is Object o ? this == o : other == null && !this;
        public override string ToString() => $"{name} ({GetType().FullName})";

        static bool Dead(Object o) => o is null || o.m_Destroyed;
        public static bool operator ==(Object a, Object b)
        {
            bool an = Dead(a), bn = Dead(b);
            if (an || bn) return an && bn;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !Dead(o);

        // ---- Instantiate ----
        public static Object Instantiate(Object original) => Engine.Clone(original, null, true);
        public static Object Instantiate(Object original, Transform parent) => Engine.Clone(original, parent, false);
        public static Object Instantiate(Object original, Transform parent, bool instantiateInWorldSpace) => Engine.Clone(original, parent, instantiateInWorldSpace);
        public static T Instantiate<T>(T original) where T : Object => (T)Instantiate((Object)original);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Instantiate((Object)original, parent);
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object => (T)Instantiate((Object)original, parent, worldPositionStays);

        // ---- Destroy ----
        public static void Destroy(Object obj) => Destroy(obj, 0f);
        public static void Destroy(Object obj, float t) => Engine.ScheduleDestroy(obj, t);
        public static void DontDestroyOnLoad(Object target) => SceneManager.MoveToDontDestroy(target);

        // ---- Find ----
        public static T FindObjectOfType<T>() where T : Object => FindObjectOfType<T>(false);
        public static T FindObjectOfType<T>(bool includeInactive) where T : Object => (T)Engine.FindObjects(typeof(T), includeInactive).FirstOrDefault();
        public static T[] FindObjectsOfType<T>() where T : Object => FindObjectsOfType<T>(false);
        public static T[] FindObjectsOfType<T>(bool includeInactive) where T : Object => Engine.FindObjects(typeof(T), includeInactive).Cast<T>().ToArray();
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool activeSelfFlag = true;
        internal bool isAsset;          // a prefab made by the host: no lifecycle, not found by Find*
        internal int sceneHandle;
        string m_Tag = "Untagged";

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, Type.EmptyTypes) { }
        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            sceneHandle = SceneManager.HandleForNewObject();
            bool rect = components != null && components.Any(t => typeof(RectTransform).IsAssignableFrom(t));
            var tr = rect ? new RectTransform() : new Transform();
            tr.go = this;
            this.components.Add(tr);
            Engine.Register(this);
            if (components != null)
                foreach (var t in components)
                    if (!typeof(Transform).IsAssignableFrom(t)) AddComponent(t);
        }

        public Transform transform => (Transform)components[0];
        public GameObject gameObject => this;
        public bool activeSelf => activeSelfFlag;
        /// <summary>Active itself and all its parents (whether or not the object is a prefab asset).</summary>
        internal bool ActiveChain
        {
            get
            {
                for (var t = transform; t != null; t = t.parentTr)
                    if (!t.go.activeSelfFlag) return false;
                return true;
            }
        }
        internal GameObject Root => transform.root.gameObject;
        internal bool IsAsset => Root.isAsset;
        public bool activeInHierarchy => !m_Destroyed && ActiveChain && !IsAsset;
        public bool isStatic { get; set; }
        /// <summary>
        /// Any int is stored in this stub, while Unity accepts only layers 0 to 31 and logs an
        /// error for any other value.
        /// </summary>
        public int layer { get; set; }
        /// <summary>
        /// Any non-empty string is stored here, and null or empty becomes Untagged, while Unity
        /// throws for a tag not defined in its tag manager; CompareTag here is a plain string match
        /// and gives no error for an undefined tag.
        /// </summary>
        public string tag { get => m_Tag; set => m_Tag = string.IsNullOrEmpty(value) ? "Untagged" : value; }
        public bool CompareTag(string t) => m_Tag == t;

        public void SetActive(bool value)
        {
            if (activeSelfFlag == value || m_Destroyed) return;
            activeSelfFlag = value;
            Engine.RefreshTree(this);
        }

        // ---- components ----
        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type) => Engine.AddComponent(this, type);

        internal IEnumerable<Component> Live => components.Where(c => !c.m_Destroyed);

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
        public Component GetComponent(Type type) => Live.FirstOrDefault(type.IsInstanceOfType);
        public T[] GetComponents<T>() => Live.OfType<T>().ToArray();

        internal IEnumerable<GameObject> Subtree(bool includeInactive)
        {
            if (!includeInactive && !ActiveChain) yield break;
            yield return this;
            foreach (var c in transform.children.ToArray())
                foreach (var g in c.go.Subtree(includeInactive)) yield return g;
        }
        internal IEnumerable<GameObject> Parents()
        {
            for (var t = transform; t != null; t = t.parentTr) yield return t.go;
        }

        public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);
        public T GetComponentInChildren<T>(bool includeInactive) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);
        public T[] GetComponentsInChildren<T>(bool includeInactive) => Subtree(includeInactive).SelectMany(g => g.Live.OfType<T>()).ToArray();
        public T GetComponentInParent<T>() => GetComponentInParent<T>(false);
        public T GetComponentInParent<T>(bool includeInactive) => GetComponentsInParent<T>(includeInactive).FirstOrDefault();
        public T[] GetComponentsInParent<T>() => GetComponentsInParent<T>(false);
        public T[] GetComponentsInParent<T>(bool includeInactive) =>
            Parents().Where(g => includeInactive || g.ActiveChain).SelectMany(g => g.Live.OfType<T>()).ToArray();
    }

    public class Component : Object
    {
        internal GameObject go;
        internal bool awoken, enabledState, m_Started;

        public GameObject gameObject => go;
        public Transform transform => go?.transform;
        public override string name { get => go != null ? go.name : base.name; set { if (go != null) go.name = value; else base.name = value; } }
        public string tag { get => go?.tag; set => go.tag = value; }
        public bool CompareTag(string t) => go != null && go.CompareTag(t);

        /// <summary>The component's own enabled flag (Behaviour.enabled, Renderer.enabled); true for the rest.</summary>
        internal virtual bool EnabledFlag => true;
        // Hooks for the engine's own components (audio, particles, animator...).
        internal virtual void EngineAwake() { }
        internal virtual void EngineEnable() { }
        internal virtual void EngineDisable() { }
        internal virtual void EngineTick() { }

        public T GetComponent<T>() => go.GetComponent<T>();
        public Component GetComponent(Type type) => go.GetComponent(type);
        public T[] GetComponents<T>() => go.GetComponents<T>();
        public T GetComponentInChildren<T>() => go.GetComponentInChildren<T>();
        public T GetComponentInChildren<T>(bool includeInactive) => go.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>() => go.GetComponentsInChildren<T>();
        public T[] GetComponentsInChildren<T>(bool includeInactive) => go.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>() => go.GetComponentInParent<T>();
        public T GetComponentInParent<T>(bool includeInactive) => go.GetComponentInParent<T>(includeInactive);
        /// <summary>
        /// Unlike Unity's Component, this stub has no GetComponentsInParent overload that takes
        /// includeInactive.
        /// </summary>
        public T[] GetComponentsInParent<T>() => go.GetComponentsInParent<T>();
    }

    public class Behaviour : Component
    {
        bool m_Enabled = true;
        internal override bool EnabledFlag => m_Enabled;
        public bool enabled
        {
            get => m_Enabled;
            set { if (m_Enabled == value) return; m_Enabled = value; if (go != null) Engine.UpdateState(this); }
        }
        public bool isActiveAndEnabled => enabledState;
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine);
        public void StopCoroutine(Coroutine routine) => Engine.StopCoroutines(this, c => c == routine);
        public void StopAllCoroutines() => Engine.StopCoroutines(this, c => true);

        /// <summary>
        /// Only this single Invoke exists here; Unity's MonoBehaviour also offers InvokeRepeating,
        /// CancelInvoke and IsInvoking.
        /// </summary>
        public void Invoke(string methodName, float time) => Engine.AddInvoke(this, methodName, time, -1f);
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));
        public static ScriptableObject CreateInstance(Type type)
        {
            var so = (ScriptableObject)Activator.CreateInstance(type, true);
            Engine.InitSerializedFields(so);
            so.name = "";
            Engine.Send(so, "Awake", null, false);
            Engine.Send(so, "OnEnable", null, false);
            return so;
        }
    }

    // ---- inspector and scripting attributes (no behaviour beyond marking fields for serialization) ----
    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
    public class PropertyAttribute : Attribute { }
    /// <summary>
    /// These attribute constructors ignore their arguments in this stub, while Unity keeps them in
    /// public fields such as header, tooltip, min and max.
    /// </summary>
    public sealed class HeaderAttribute : PropertyAttribute { public HeaderAttribute(string header) { } }
    public sealed class TooltipAttribute : PropertyAttribute { public TooltipAttribute(string tooltip) { } }
    public sealed class RangeAttribute : PropertyAttribute { public RangeAttribute(float min, float max) { } }
    public sealed class SpaceAttribute : PropertyAttribute { }
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type m_Type0;
        /// <summary>
        /// Only a single-type constructor exists here; Unity's RequireComponent also has
        /// constructors taking two or three component types.
        /// </summary>
        public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
    }
    [AttributeUsage(AttributeTargets.Class)] public sealed class DisallowMultipleComponent : Attribute { }
}

namespace UnityEngine.Serialization
{
    internal static class Placeholder { }
}
