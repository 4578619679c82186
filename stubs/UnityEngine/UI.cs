// Stand-in of the Unity engine's UI: graphics, selectables, buttons, toggles and their groups, canvas
// groups and layout groups. Nothing is drawn: the host reads their state to show the screen.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public abstract class Graphic : MonoBehaviour
    {
        [SerializeField] Color m_Color = Color.white;

        public virtual Color color { get { return m_Color; } set { m_Color = value; } }
    }

    public class Image : Graphic
    {
        [SerializeField] Sprite m_Sprite;

        public Sprite sprite { get { return m_Sprite; } set { m_Sprite = value; } }
    }

    public class Text : Graphic
    {
        [SerializeField] string m_Text = "";

        public virtual string text { get { return m_Text; } set { m_Text = value ?? ""; } }
    }

    public class CanvasGroup : Behaviour
    {
        [SerializeField] bool m_Interactable = true;

        public bool interactable { get { return m_Interactable; } set { m_Interactable = value; } }
    }

    public class Selectable : MonoBehaviour
    {
        [SerializeField] bool m_Interactable = true;

        public bool interactable { get { return m_Interactable; } set { m_Interactable = value; } }

        /// <summary>Not interactable under a canvas group that is not.</summary>
        public bool IsInteractable()
        {
            if (!m_Interactable) return false;
            // Every enabled canvas group up to the root counts; Unity stops climbing at a group
            // whose ignoreParentGroups is set, which this stub's CanvasGroup lacks.
            for (Transform t = transform; t != null; t = t.parent)
                foreach (CanvasGroup group in t.GetComponents<CanvasGroup>())
                    if (group.enabled && !group.interactable) return false;
            return true;
        }
    }

    public class Button : Selectable, IPointerClickHandler
    {
        [Serializable] public class ButtonClickedEvent : UnityEvent { }

        [SerializeField] ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

        public ButtonClickedEvent onClick { get { return m_OnClick; } }

        /// <summary>
        /// Any pointer button clicks here, since eventData is never read; Unity's Button acts only
        /// on the left button.
        /// </summary>
        public void OnPointerClick(PointerEventData eventData)
        {
            if (isActiveAndEnabled && IsInteractable()) m_OnClick.Invoke();
        }
    }

    public class Toggle : Selectable, IPointerClickHandler
    {
        [Serializable] public class ToggleEvent : UnityEvent<bool> { }

        [SerializeField] bool m_IsOn;
        [SerializeField] ToggleGroup m_Group;
        public ToggleEvent onValueChanged = new ToggleEvent();

        public ToggleGroup group
        {
            get { return m_Group; }
            set
            {
                if (m_Group != null) m_Group.m_Toggles.Remove(this);
                m_Group = value;
                if (m_Group != null && isActiveAndEnabled) m_Group.m_Toggles.Add(this);
            }
        }

        void OnEnable() { if (m_Group != null && !m_Group.m_Toggles.Contains(this)) m_Group.m_Toggles.Add(this); }

        void OnDisable() { if (m_Group != null) m_Group.m_Toggles.Remove(this); }

        /// <summary>onValueChanged fires only on a change; a group that may not be all off keeps this one on.</summary>
        public bool isOn
        {
            get { return m_IsOn; }
            set
            {
                bool was = m_IsOn;
                m_IsOn = value;
                if (m_Group != null && isActiveAndEnabled && (m_IsOn || (!m_Group.AnyTogglesOn() && !m_Group.allowSwitchOff)))
                {
                    m_IsOn = true;
                    m_Group.NotifyToggleOn(this);
                }
                if (was != m_IsOn) onValueChanged.Invoke(m_IsOn);
            }
        }

        /// <summary>
        /// As with Button, every pointer button flips the toggle here, where Unity reacts only to
        /// the left one.
        /// </summary>
        public void OnPointerClick(PointerEventData eventData)
        {
            if (isActiveAndEnabled && IsInteractable()) isOn = !isOn;
        }
    }

    public class ToggleGroup : MonoBehaviour
    {
        internal readonly List<Toggle> m_Toggles = new List<Toggle>();

        public bool allowSwitchOff;

        internal void NotifyToggleOn(Toggle toggle)
        {
            foreach (Toggle other in m_Toggles.ToArray())
                if (other != toggle) other.isOn = false;
        }

        public bool AnyTogglesOn() { return m_Toggles.Any(t => t.isOn); }

        public void SetAllTogglesOff()
        {
            bool allowed = allowSwitchOff;
            allowSwitchOff = true;
            foreach (Toggle toggle in m_Toggles.ToArray()) toggle.isOn = false;
            allowSwitchOff = allowed;
        }
    }

    /// <summary>The four layout methods run each frame for an active group.</summary>
    public abstract class LayoutGroup : MonoBehaviour
    {
        protected DrivenRectTransformTracker m_Tracker;
        readonly float[] m_Min = new float[2], m_Preferred = new float[2], m_Flexible = new float[2];

        public virtual void CalculateLayoutInputHorizontal() { }
        public abstract void CalculateLayoutInputVertical();
        public abstract void SetLayoutHorizontal();
        public abstract void SetLayoutVertical();

        public float preferredWidth { get { return m_Preferred[0]; } }
        public float preferredHeight { get { return m_Preferred[1]; } }

        internal void RunLayout()
        {
            CalculateLayoutInputHorizontal();
            SetLayoutHorizontal();
            CalculateLayoutInputVertical();
            SetLayoutVertical();
        }

        protected void SetLayoutInputForAxis(float totalMin, float totalPreferred, float totalFlexible, int axis)
        {
            m_Min[axis] = totalMin;
            m_Preferred[axis] = totalPreferred;
            m_Flexible[axis] = totalFlexible;
        }

        /// <summary>Places the child at pos from the group's top left along the axis, size wide.</summary>
        protected void SetChildAlongAxis(RectTransform rect, int axis, float pos, float size)
        {
            // Unity's version also pins the child's anchors to the top left and records it in
            // m_Tracker; this one only writes size and anchored position, so they are read against
            // whatever anchors the child already has.
            if (rect == null) return;
            Vector2 sizeDelta = rect.sizeDelta, position = rect.anchoredPosition;
            sizeDelta[axis] = size;
            position[axis] = axis == 0 ? pos + size * rect.pivot[0] : -pos - size * (1f - rect.pivot[1]);
            rect.sizeDelta = sizeDelta;
            rect.anchoredPosition = position;
        }
    }
}
