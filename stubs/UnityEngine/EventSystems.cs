// Stand-in of the Unity engine's event system: the host moves the pointer onto a UI object (or into the
// 3D view) and presses it; enter, exit, down, up and click go to event triggers and pointer handlers.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler { }
    public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
    public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }

    public class BaseEventData { }

    /// <summary>
    /// Only the two objects this stub sets are held, and it is built with no arguments, unlike
    /// Unity, whose PointerEventData takes the EventSystem in its constructor and also carries
    /// position, delta, button and raycast results.
    /// </summary>
    public class PointerEventData : BaseEventData
    {
        public GameObject pointerEnter, pointerPress;
    }

    public enum EventTriggerType { PointerEnter, PointerExit, PointerDown, PointerUp, PointerClick }

    public class EventTrigger : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerDownHandler, IPointerUpHandler, IPointerClickHandler
    {
        [Serializable] public class TriggerEvent : UnityEvent<BaseEventData> { }

        [Serializable]
        public class Entry
        {
            public EventTriggerType eventID = EventTriggerType.PointerClick;
            public TriggerEvent callback = new TriggerEvent();
        }

        [SerializeField] List<Entry> m_Delegates = new List<Entry>();

        public List<Entry> triggers { get { return m_Delegates; } }

        void Execute(EventTriggerType id, BaseEventData eventData)
        {
            foreach (Entry entry in m_Delegates.ToArray())
                if (entry.eventID == id) entry.callback.Invoke(eventData);
        }

        public void OnPointerEnter(PointerEventData eventData) { Execute(EventTriggerType.PointerEnter, eventData); }
        public void OnPointerExit(PointerEventData eventData) { Execute(EventTriggerType.PointerExit, eventData); }
        public void OnPointerDown(PointerEventData eventData) { Execute(EventTriggerType.PointerDown, eventData); }
        public void OnPointerUp(PointerEventData eventData) { Execute(EventTriggerType.PointerUp, eventData); }
        public void OnPointerClick(PointerEventData eventData) { Execute(EventTriggerType.PointerClick, eventData); }
    }

    public class EventSystem : MonoBehaviour
    {
        GameObject m_Over, m_Pressed;

        public static EventSystem current { get; private set; }

        void OnEnable() { current = this; }

        /// <summary>The object under the pointer, null in the 3D view or once it is hidden.</summary>
        public GameObject pointerObject { get { return m_Over != null && m_Over.activeInHierarchy ? m_Over : null; } }

        /// <summary>
        /// The answer comes from the object last given to MovePointerTo, not from a raycast by the
        /// current input module as in Unity.
        /// </summary>
        public bool IsPointerOverGameObject() { return pointerObject != null; }

        static List<GameObject> Chain(GameObject go)
        {
            var chain = new List<GameObject>();
            for (Transform t = go != null ? go.transform : null; t != null; t = t.parent) chain.Add(t.gameObject);
            return chain;
        }

        /// <summary>Exit goes to the objects left, enter to those entered, as the pointer moves.</summary>
        public void MovePointerTo(GameObject target)
        {
            // Unity has no such method; there the input module finds the object under the pointer
            // each frame and sends the enters and exits itself.
            var data = new PointerEventData { pointerEnter = target };
            List<GameObject> old = Chain(m_Over), now = Chain(target);
            m_Over = target;
            foreach (GameObject go in old.Where(g => g != null && !now.Contains(g)))
                Execute<IPointerExitHandler>(go, h => h.OnPointerExit(data));
            foreach (GameObject go in now.Where(g => !old.Contains(g)).Reverse())
                Execute<IPointerEnterHandler>(go, h => h.OnPointerEnter(data));
        }

        public void PointerDown()
        {
            GameObject over = pointerObject;
            var data = new PointerEventData { pointerEnter = over };
            m_Pressed = ExecuteHierarchy<IPointerDownHandler>(over, h => h.OnPointerDown(data)) ?? GetEventHandler<IPointerClickHandler>(over);
        }

        public void PointerUp()
        {
            GameObject pressed = m_Pressed;
            m_Pressed = null;
            var data = new PointerEventData { pointerEnter = pointerObject, pointerPress = pressed };
            ExecuteHierarchy<IPointerUpHandler>(pressed, h => h.OnPointerUp(data));
            GameObject clicked = GetEventHandler<IPointerClickHandler>(pointerObject);
            if (clicked != null && (clicked == pressed || clicked == GetEventHandler<IPointerClickHandler>(pressed)))
                Execute<IPointerClickHandler>(clicked, h => h.OnPointerClick(data));
        }

        static GameObject GetEventHandler<T>(GameObject go)
        {
            return Chain(go).FirstOrDefault(g => g.activeInHierarchy && g.GetComponents<T>().Any(h => ((Behaviour)(object)h).isActiveAndEnabled));
        }

        static GameObject ExecuteHierarchy<T>(GameObject go, Action<T> call)
        {
            GameObject handler = GetEventHandler<T>(go);
            if (handler != null) Execute(handler, call);
            return handler;
        }

        static void Execute<T>(GameObject go, Action<T> call)
        {
            foreach (T handler in go.GetComponents<T>())
            {
                if (!((Behaviour)(object)handler).isActiveAndEnabled) continue;
                try { call(handler); }
                catch (Exception e) { Debug.LogException(e); }
            }
        }
    }
}
