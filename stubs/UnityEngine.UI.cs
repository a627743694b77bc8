// Stand-in for Unity UI (UnityEngine.UI) and the event system (UnityEngine.EventSystems).
// Components keep their state (colour, sprite, fill, value, scroll position, layout settings) and raise their events;
// nothing is drawn and nothing is laid out. The host clicks a Button with ExecuteEvents / OnPointerClick,
// which invokes onClick when the button is active and interactable.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
        public virtual bool IsActive() => isActiveAndEnabled;
    }

    public interface IEventSystemHandler { }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
    public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
    public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }
    public interface IDropHandler : IEventSystemHandler { void OnDrop(PointerEventData eventData); }

    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem) { this.eventSystem = eventSystem; }
        public readonly EventSystem eventSystem;
    }

    public struct RaycastResult
    {
        public GameObject gameObject;
        public Vector3 worldPosition;
        public Vector2 screenPosition;
    }

    public class PointerEventData : BaseEventData
    {
        public enum InputButton { Left = 0, Right = 1, Middle = 2 }

        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }

        public Vector2 position;
        public Vector2 delta;
        public InputButton button;
        public GameObject pointerEnter;
        public GameObject pointerDrag;
        public RaycastResult pointerCurrentRaycast;
    }

    /// <summary>current is the last enabled EventSystem.</summary>
    public class EventSystem : UIBehaviour
    {
        public static EventSystem current { get; set; }
        public int pixelDragThreshold = 10;

        protected virtual void OnEnable() { current = this; }
        protected virtual void OnDisable() { if (current == this) current = null; }
    }

    /// <summary>Sends a pointer event to the handlers on an object (Execute) or on the nearest object up the tree that has one (ExecuteHierarchy).</summary>
    public static class ExecuteEvents
    {
        public delegate void EventFunction<T>(T handler, BaseEventData eventData);

        static PointerEventData P(BaseEventData d) => d as PointerEventData;
        public static EventFunction<IPointerClickHandler> pointerClickHandler => (h, d) => h.OnPointerClick(P(d));
        public static EventFunction<IPointerDownHandler> pointerDownHandler => (h, d) => h.OnPointerDown(P(d));
        public static EventFunction<IPointerUpHandler> pointerUpHandler => (h, d) => h.OnPointerUp(P(d));
        public static EventFunction<IPointerEnterHandler> pointerEnterHandler => (h, d) => h.OnPointerEnter(P(d));
        public static EventFunction<IPointerExitHandler> pointerExitHandler => (h, d) => h.OnPointerExit(P(d));
        public static EventFunction<IBeginDragHandler> beginDragHandler => (h, d) => h.OnBeginDrag(P(d));
        public static EventFunction<IDragHandler> dragHandler => (h, d) => h.OnDrag(P(d));
        public static EventFunction<IEndDragHandler> endDragHandler => (h, d) => h.OnEndDrag(P(d));
        public static EventFunction<IDropHandler> dropHandler => (h, d) => h.OnDrop(P(d));

        static List<T> Handlers<T>(GameObject target) where T : IEventSystemHandler
        {
            var list = new List<T>();
            if (target == null || !target.activeInHierarchy) return list;
            foreach (var c in target.GetComponents<Component>())
                if (c is T h && (!(c is Behaviour b) || b.isActiveAndEnabled)) list.Add(h);
            return list;
        }

        public static bool Execute<T>(GameObject target, BaseEventData eventData, EventFunction<T> functor) where T : IEventSystemHandler
        {
            var handlers = Handlers<T>(target);
            foreach (var h in handlers)
            {
                try { functor(h, eventData); }
                catch (Exception e) { EngineHost.LogException(e); }
            }
            return handlers.Count > 0;
        }

        public static GameObject GetEventHandler<T>(GameObject root) where T : IEventSystemHandler
        {
            for (Transform t = root != null ? root.transform : null; t != null; t = t.parent)
                if (Handlers<T>(t.gameObject).Count > 0) return t.gameObject;
            return null;
        }

        public static GameObject ExecuteHierarchy<T>(GameObject root, BaseEventData eventData, EventFunction<T> functor) where T : IEventSystemHandler
        {
            GameObject go = GetEventHandler<T>(root);
            if (go != null) Execute(go, eventData, functor);
            return go;
        }
    }
}

namespace UnityEngine.UI
{
    public abstract class Graphic : UIBehaviour
    {
        [SerializeField] protected Color m_Color = Color.white;
        public virtual Color color { get => m_Color; set => m_Color = value; }
        public bool raycastTarget = true;
    }

    public abstract class MaskableGraphic : Graphic { }

    public class Image : MaskableGraphic
    {
        public Sprite sprite;
        [SerializeField] float m_FillAmount = 1f;
        public float fillAmount { get => m_FillAmount; set => m_FillAmount = Mathf.Clamp01(value); }
    }

    public class Selectable : UIBehaviour
    {
        [SerializeField] bool m_Interactable = true;
        public bool interactable { get => m_Interactable; set => m_Interactable = value; }
        /// <summary>As in Unity: the flag, and no enabled CanvasGroup up the tree (until one ignoring its parents) blocks interaction.</summary>
        public virtual bool IsInteractable()
        {
            if (!m_Interactable) return false;
            for (Transform t = transform; t != null; t = t.parent)
                foreach (var g in t.GetComponents<CanvasGroup>())
                {
                    if (g.enabled && !g.interactable) return false;
                    if (g.ignoreParentGroups) return true;
                }
            return true;
        }
    }

    public class Button : Selectable, IPointerClickHandler
    {
        [Serializable] public class ButtonClickedEvent : UnityEvent { }

        [SerializeField] ButtonClickedEvent m_OnClick = new ButtonClickedEvent();
        public ButtonClickedEvent onClick { get => m_OnClick; set => m_OnClick = value; }

        void Press()
        {
            if (!IsActive() || !IsInteractable()) return;
            m_OnClick.Invoke();
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            // A null eventData counts as a left click in this stub, while Unity's Button reads
            // eventData.button and so throws on null.
            if (eventData == null || eventData.button == PointerEventData.InputButton.Left) Press();
        }
    }

    public class Slider : Selectable
    {
        [Serializable] public class SliderEvent : UnityEvent<float> { }

        [SerializeField] float m_Value;
        /// <summary>
        /// These are plain fields in this stub, so changing minValue or maxValue does not clamp the
        /// current value again, while Unity's Slider applies the new range to its value.
        /// </summary>
        public float minValue = 0f;
        public float maxValue = 1f;
        public SliderEvent onValueChanged = new SliderEvent();

        public float value { get => m_Value; set => Set(value); }

        void Set(float input)
        {
            float v = minValue < maxValue ? Mathf.Clamp(input, minValue, maxValue) : Mathf.Clamp(input, maxValue, minValue);
            if (m_Value == v) return;
            m_Value = v;
            onValueChanged.Invoke(v);
        }
    }

    /// <summary>Holds the normalized scroll position (0..1 per axis) and raises onValueChanged when it moves.</summary>
    public class ScrollRect : UIBehaviour
    {
        [Serializable] public class ScrollRectEvent : UnityEvent<Vector2> { }

        public RectTransform content;
        public ScrollRectEvent onValueChanged = new ScrollRectEvent();
        /// <summary>
        /// The position is stored as set in this stub, while Unity's ScrollRect derives it from the
        /// content and viewport bounds and moves the content when it is set.
        /// </summary>
        [SerializeField] Vector2 position = new Vector2(0f, 1f);

        public Vector2 normalizedPosition
        {
            get => position;
            set
            {
                var p = new Vector2(Mathf.Clamp01(value.x), Mathf.Clamp01(value.y));
                if (p == position) return;
                position = p;
                onValueChanged.Invoke(p);
            }
        }
        public float horizontalNormalizedPosition { get => position.x; set => normalizedPosition = new Vector2(value, position.y); }
    }

    public abstract class LayoutGroup : UIBehaviour { }

    /// <summary>
    /// This stub has none of Unity's layout settings, such as spacing, padding or child alignment.
    /// </summary>
    public class HorizontalLayoutGroup : LayoutGroup
    {
    }

    public class GridLayoutGroup : LayoutGroup
    {
        public enum Axis { Horizontal, Vertical }
        public enum Constraint { Flexible, FixedColumnCount, FixedRowCount }

        public Axis startAxis;
        public Vector2 cellSize = new Vector2(100, 100);
        public Vector2 spacing;
        /// <summary>
        /// Unlike Unity's GridLayoutGroup, this stub has no constraintCount or startCorner, so a
        /// fixed column or row constraint carries no count.
        /// </summary>
        public Constraint constraint;
    }
}
