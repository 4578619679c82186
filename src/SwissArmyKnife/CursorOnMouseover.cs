/*
 * Switches the shared SmartCursor to a given cursor while the pointer is over this UI element and
 * clears it on exit. It does this by adding pointer enter and exit entries to an EventTrigger in
 * Awake.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace SwissArmyKnife
{
    public class CursorOnMouseover : MonoBehaviour
    {
        public string _cursorID;

        private void Awake()
        {
            // A trigger on this object or any parent is reused, so the entries may land on an
            // ancestor's trigger; a new one is added only when none is found.
            EventTrigger eventTrigger = GetComponentInParent<EventTrigger>();
            if (eventTrigger == null)
            {
                eventTrigger = gameObject.AddComponent<EventTrigger>();
            }

            EventTrigger.Entry entry1 = new EventTrigger.Entry();
            entry1.eventID = EventTriggerType.PointerEnter;
            entry1.callback.AddListener((data) => {
                OnCursorEnter();
            });
            eventTrigger.triggers.Add(entry1);

            EventTrigger.Entry entry2 = new EventTrigger.Entry();
            entry2.eventID = EventTriggerType.PointerExit;
            entry2.callback.AddListener((data) => {
                OnCursorExit();
            });
            eventTrigger.triggers.Add(entry2);
        }

        private void OnCursorEnter()
        {
            SmartCursor.Instance.SetCursor(_cursorID, SmartCursor.Priority.Mouseover);
        }

        private void OnCursorExit()
        {
            SmartCursor.Instance.ClearCursor(SmartCursor.Priority.Mouseover);
        }
    }
}
