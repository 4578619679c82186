using System.Collections.Generic;
using UnityEngine;

namespace SwissArmyKnife
{
    /// <summary>
    /// Shows the cursor asked for at the highest priority still set, or the default one when none is.
    /// </summary>
    public class SmartCursor : Singleton<SmartCursor>
    {
        public enum Priority { Mouseover }

        [System.Serializable]
        public class CursorInfo
        {
            public string _id;
            public Texture2D _texture;
            public Vector2 _hotspot;
        }

        public CursorInfo[] _cursors;

        SortedDictionary<Priority, string> _requests = new SortedDictionary<Priority, string>();

        public void SetCursor(string id, Priority priority)
        {
            _requests[priority] = id;
            ShowCursor();
        }

        public void ClearCursor(Priority priority)
        {
            _requests.Remove(priority);
            ShowCursor();
        }

        void ShowCursor()
        {
            CursorInfo shown = null;
            // Requests are sorted by priority, so the last one found is the highest still set.
            foreach (string id in _requests.Values)
            {
                shown = System.Array.Find(_cursors, cursor => cursor._id == id);
            }
            if (shown != null)
            {
                Cursor.SetCursor(shown._texture, shown._hotspot, CursorMode.Auto);
            }
            else
            {
                Cursor.SetCursor(null, Vector2.zero, CursorMode.Auto);
            }
        }
    }
}
