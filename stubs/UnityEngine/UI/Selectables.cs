// Stand-in for the game engine's interactive UI controls. Plain state holders: a click is delivered by calling
// onClick.Invoke() (or OnPointerClick); Toggle.isOn and Slider.value notify their listeners when they change.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public struct ColorBlock
    {
        public Color normalColor { get; set; }
        public Color highlightedColor { get; set; }
        public Color pressedColor { get; set; }
        public Color disabledColor { get; set; }
        public float colorMultiplier { get; set; }
        public float fadeDuration { get; set; }

        public static ColorBlock defaultColorBlock => new ColorBlock
        {
            normalColor = new Color(1f, 1f, 1f, 1f),
            highlightedColor = new Color(0.9607843f, 0.9607843f, 0.9607843f, 1f),
            pressedColor = new Color(0.78431374f, 0.78431374f, 0.78431374f, 1f),
            disabledColor = new Color(0.78431374f, 0.78431374f, 0.78431374f, 0.5f),
            colorMultiplier = 1f,
            fadeDuration = 0.1f,
        };
    }

    public class Selectable : UIBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler, IMoveHandler, IDeselectHandler
    {
        public ColorBlock colors { get; set; } = ColorBlock.defaultColorBlock;
        public bool interactable { get; set; } = true;
        public Graphic targetGraphic { get; set; }
        public Image image { get => targetGraphic as Image; set => targetGraphic = value; }
        protected bool isPointerInside { get; private set; }
        protected bool isPointerDown { get; private set; }

        public virtual bool IsInteractable()
        {
            // Every CanvasGroup up to the root can block interaction here. The engine stops
            // climbing at a group with ignoreParentGroups set, which this stub never reads.
            for (Transform t = transform; t != null; t = t.parent)
            {
                CanvasGroup group = t.GetComponent<CanvasGroup>();
                if (group && !group.interactable) return false;
            }
            return interactable;
        }

        public virtual void OnMove(AxisEventData eventData) { }
        public virtual void OnDeselect(BaseEventData eventData) { }
        public virtual void OnPointerDown(PointerEventData eventData) { isPointerDown = true; }
        public virtual void OnPointerUp(PointerEventData eventData) { isPointerDown = false; }
        public virtual void OnPointerEnter(PointerEventData eventData) { isPointerInside = true; }
        public virtual void OnPointerExit(PointerEventData eventData) { isPointerInside = false; }
    }

    public class Button : Selectable, IPointerClickHandler
    {
        [Serializable] public class ButtonClickedEvent : UnityEvent { }

        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            // eventData is ignored, so any pointer button clicks. The engine's Button and Toggle
            // react only to the left button.
            if (IsActive() && IsInteractable()) onClick.Invoke();
        }
    }

    public class Toggle : Selectable, IPointerClickHandler
    {
        [Serializable] public class ToggleEvent : UnityEvent<bool> { }

        public ToggleEvent onValueChanged = new ToggleEvent();
        private bool m_isOn;
        private ToggleGroup m_group;

        public bool isOn
        {
            get => m_isOn;
            set
            {
                if (m_isOn == value) return;
                m_isOn = value;
                // Turning a grouped toggle off always succeeds here. The engine keeps the last
                // toggle of a group on unless the group allows switching off.
                if (value && m_group != null) m_group.NotifyToggleOn(this);
                onValueChanged.Invoke(value);
            }
        }

        public ToggleGroup group
        {
            get => m_group;
            set
            {
                m_group?.m_toggles.Remove(this);
                m_group = value;
                if (value == null) return;
                value.m_toggles.Add(this);
                if (m_isOn) value.NotifyToggleOn(this);
            }
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (IsActive() && IsInteractable()) isOn = !isOn;
        }
    }

    // Keeps at most one of its toggles on.
    public class ToggleGroup : UIBehaviour
    {
        internal readonly List<Toggle> m_toggles = new List<Toggle>();

        public void NotifyToggleOn(Toggle toggle)
        {
            foreach (Toggle t in m_toggles.ToArray()) if (t != toggle) t.isOn = false;
        }
    }

    public class Slider : Selectable, IDragHandler
    {
        [Serializable] public class SliderEvent : UnityEvent<float> { }

        public SliderEvent onValueChanged = new SliderEvent();
        private float m_value;
        public float minValue { get; set; }
        public float maxValue { get; set; } = 1f;
        public bool wholeNumbers { get; set; }

        public float value
        {
            get => m_value;
            set
            {
                float v = Mathf.Clamp(value, minValue, maxValue);
                if (wholeNumbers) v = Mathf.Round(v);
                if (m_value == v) return;
                m_value = v;
                onValueChanged.Invoke(v);
            }
        }


        /// <summary>
        /// Dragging does nothing in this stub. The engine's Slider sets value from the pointer
        /// position.
        /// </summary>
        public virtual void OnDrag(PointerEventData eventData) { }
    }

    public class InputField : Selectable
    {
        public string text { get; set; } = "";
        public bool isFocused { get; private set; }
        /// <summary>
        /// Focus is set at once here, while the engine defers activating an input field to its next
        /// update.
        /// </summary>
        public void ActivateInputField() { isFocused = true; }
        public void DeactivateInputField() { isFocused = false; }
    }

    // Holds the scroll state; without layout, normalizedPosition is stored as set, and released inertia decays.
    public class ScrollRect : UIBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        public enum MovementType { Unrestricted, Elastic, Clamped }
        [Serializable] public class ScrollRectEvent : UnityEvent<Vector2> { }

        public RectTransform content;
        public bool horizontal = true, vertical = true, inertia = true;
        public float decelerationRate = 0.135f;
        public ScrollRectEvent onValueChanged { get; set; } = new ScrollRectEvent();
        public MovementType movementType { get; set; } = MovementType.Elastic;
        public Vector2 velocity { get; set; }
        private Vector2 m_normalizedPosition;
        private bool m_dragging;

        public Vector2 normalizedPosition
        {
            get => m_normalizedPosition;
            set
            {
                if (m_normalizedPosition == value) return;
                m_normalizedPosition = value;
                onValueChanged.Invoke(value);
            }
        }

        public virtual void OnBeginDrag(PointerEventData eventData) { m_dragging = true; velocity = Vector2.zero; }
        /// <summary>
        /// Dragging never moves content in this stub. The engine scrolls content and updates
        /// normalizedPosition and velocity as the pointer moves.
        /// </summary>
        public virtual void OnDrag(PointerEventData eventData) { }
        public virtual void OnEndDrag(PointerEventData eventData) { m_dragging = false; }

        protected virtual void LateUpdate()
        {
            if (!m_dragging && velocity != Vector2.zero)
                velocity = inertia ? velocity * Mathf.Pow(decelerationRate, Time.unscaledDeltaTime) : Vector2.zero;
        }
    }
}
