// Stand-in of the Unity engine: cameras, box colliders and ray casts, layers, input, time and screen.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        static readonly List<Camera> s_Cameras = new List<Camera>();

        [SerializeField] float m_FieldOfView = 60f;

        public Camera() { s_Cameras.Add(this); }

        public float fieldOfView { get { return m_FieldOfView; } set { m_FieldOfView = value; } }

        /// <summary>The first enabled camera tagged MainCamera.</summary>
        public static Camera main
        {
            get
            {
                s_Cameras.RemoveAll(c => c.m_Destroyed);
                return s_Cameras.FirstOrDefault(c => c.isActiveAndEnabled && c.gameObject.CompareTag("MainCamera"));
            }
        }

        float TanHalfFov { get { return (float)Math.Tan(m_FieldOfView * 0.5f * Mathf.Deg2Rad); } }
        static float Aspect { get { return (float)Screen.width / Screen.height; } }

        public Ray ScreenPointToRay(Vector3 position)
        {
            float nx = 2f * position.x / Screen.width - 1f, ny = 2f * position.y / Screen.height - 1f;
            var direction = new Vector3(nx * TanHalfFov * Aspect, ny * TanHalfFov, 1f);
            return new Ray(transform.position, transform.rotation * direction);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float nx = local.x / (local.z * TanHalfFov * Aspect), ny = local.y / (local.z * TanHalfFov);
            return new Vector3((nx + 1f) * 0.5f * Screen.width, (ny + 1f) * 0.5f * Screen.height, local.z);
        }
    }

    public class Collider : Component
    {
        [SerializeField] bool m_Enabled = true;

        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }

        public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
    }

    public class BoxCollider : Collider
    {
        internal static readonly List<BoxCollider> s_Colliders = new List<BoxCollider>();

        public Vector3 center = Vector3.zero;
        public Vector3 size = Vector3.one;

        public BoxCollider() { s_Colliders.Add(this); }

        public override Bounds bounds { get { return new Bounds(transform.TransformPoint(center), Vector3.Scale(transform.lossyScale, size)); } }

        /// <summary>Slab test in the box's own space, the box grown by margin on every side.</summary>
        internal bool Intersect(Ray ray, float margin, out float distance)
        {
            distance = 0f;
            Vector3 origin = transform.InverseTransformPoint(ray.origin);
            Vector3 direction = transform.InverseTransformVector(ray.direction);
            Vector3 min = center - size * 0.5f - Vector3.one * margin, max = center + size * 0.5f + Vector3.one * margin;
            float near = float.NegativeInfinity, far = float.PositiveInfinity;
            for (int axis = 0; axis < 3; axis++)
            {
                float o = axis == 0 ? origin.x : axis == 1 ? origin.y : origin.z;
                float d = axis == 0 ? direction.x : axis == 1 ? direction.y : direction.z;
                float lo = axis == 0 ? min.x : axis == 1 ? min.y : min.z;
                float hi = axis == 0 ? max.x : axis == 1 ? max.y : max.z;
                if (Math.Abs(d) < 1e-9f)
                {
                    if (o < lo || o > hi) return false;
                    continue;
                }
                float t1 = (lo - o) / d, t2 = (hi - o) / d;
                near = Math.Max(near, Math.Min(t1, t2));
                far = Math.Min(far, Math.Max(t1, t2));
            }
            // A ray that starts inside the box hits at distance 0 here, since near is clamped to
            // 0; Unity's Physics.Raycast does not detect a collider that contains the ray's
            // origin.
            if (far < Math.Max(near, 0f)) return false;
            distance = (transform.TransformPoint(origin + direction * Math.Max(near, 0f)) - ray.origin).magnitude;
            return true;
        }
    }

    public struct RaycastHit
    {
        public Collider collider { get; internal set; }
        public float distance { get; internal set; }
    }

    public static class Physics
    {
        static IEnumerable<RaycastHit> Hits(Ray ray, float radius, float maxDistance, int layerMask)
        {
            // Only box colliders are tested; Unity's ray and sphere casts cover every collider
            // type.
            foreach (BoxCollider box in BoxCollider.s_Colliders.ToArray())
            {
                if (box.m_Destroyed || !box.enabled || !box.gameObject.activeInHierarchy) continue;
                if ((layerMask & (1 << box.gameObject.layer)) == 0) continue;
                if (box.Intersect(ray, radius, out float distance) && distance <= maxDistance)
                    yield return new RaycastHit { collider = box, distance = distance };
            }
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            RaycastHit[] hits = Hits(ray, 0f, maxDistance, layerMask).OrderBy(h => h.distance).Take(1).ToArray();
            hitInfo = hits.FirstOrDefault();
            return hits.Length > 0;
        }

        public static RaycastHit[] SphereCastAll(Ray ray, float radius, float maxDistance, int layerMask)
        {
            // The sphere is modeled by growing each box by the radius on every side, so near a
            // box's edges and corners this reports hits that a real sphere sweep in Unity would
            // miss.
            return Hits(ray, radius, maxDistance, layerMask).ToArray();
        }
    }

    public static class LayerMask
    {
        static readonly Dictionary<string, int> s_Layers = new Dictionary<string, int>();

        /// <summary>A name gets the next free user layer, from 8, the first time it is asked for.</summary>
        public static int NameToLayer(string layerName)
        {
            // Unity returns -1 for a layer name that is not set up in its settings; here any new
            // name is given a layer instead.
            if (!s_Layers.TryGetValue(layerName, out int layer))
                s_Layers[layerName] = layer = 8 + s_Layers.Count;
            return layer;
        }

        public static int GetMask(params string[] layerNames)
        {
            int mask = 0;
            foreach (string name in layerNames) mask |= 1 << NameToLayer(name);
            return mask;
        }
    }

    public enum KeyCode { None = 0, Space = 32, Mouse0 = 323, Mouse1 = 324, Mouse2 = 325 }

    /// <summary>The state of the mouse, keys and axes, set by the host for a frame.</summary>
    public static class Input
    {
        static readonly HashSet<int> s_ButtonsDown = new HashSet<int>(), s_ButtonsUp = new HashSet<int>();
        static readonly HashSet<KeyCode> s_KeysDown = new HashSet<KeyCode>();
        static readonly Dictionary<string, float> s_Axes = new Dictionary<string, float>();

        public static Vector3 mousePosition { get; set; }

        public static bool GetMouseButtonDown(int button) { return s_ButtonsDown.Contains(button); }
        public static bool GetMouseButtonUp(int button) { return s_ButtonsUp.Contains(button); }

        public static bool GetKeyDown(KeyCode key)
        {
            return key >= KeyCode.Mouse0 && key <= KeyCode.Mouse2 ? GetMouseButtonDown(key - KeyCode.Mouse0) : s_KeysDown.Contains(key);
        }

        /// <summary>
        /// An axis that was never set gives 0 here; Unity throws an ArgumentException for an axis
        /// name that is not set up.
        /// </summary>
        public static float GetAxis(string axisName) { return s_Axes.TryGetValue(axisName, out float value) ? value : 0f; }

        // ----- Host -----

        public static void PressMouseButton(int button) { s_ButtonsDown.Add(button); }
        public static void ReleaseMouseButton(int button) { s_ButtonsUp.Add(button); }
        public static void PressKey(KeyCode key) { s_KeysDown.Add(key); }
        public static void SetAxis(string axisName, float value) { s_Axes[axisName] = value; }

        internal static void EndFrame()
        {
            s_ButtonsDown.Clear();
            s_ButtonsUp.Clear();
            s_KeysDown.Clear();
        }

        internal static void Reset()
        {
            EndFrame();
            s_Axes.Clear();
            mousePosition = Vector3.zero;
        }
    }

    public static class Time
    {
        public static float deltaTime { get; private set; }
        public static float time { get; private set; }
        public static float timeSinceLevelLoad { get; private set; }
        public static int frameCount { get; private set; }

        internal static void BeginFrame(float dt, bool levelJustLoaded)
        {
            frameCount++;
            deltaTime = dt;
            time += dt;
            timeSinceLevelLoad = levelJustLoaded ? 0f : timeSinceLevelLoad + dt;
        }

        internal static void Reset() { deltaTime = time = timeSinceLevelLoad = 0f; }
    }

    public static class Screen
    {
        /// <summary>
        /// Fixed at 1280 by 720, and Camera's ray and screen math use these values too; Unity
        /// reports the real size of the window.
        /// </summary>
        public static int width { get; } = 1280;
        public static int height { get; } = 720;
    }

    public enum CursorMode { Auto, ForceSoftware }

    public static class Cursor
    {
        /// <summary>The texture shown as cursor; null for the system's default.</summary>
        public static Texture2D texture { get; private set; }

        /// <summary>
        /// Keeps only the texture: hotspot and cursor mode are ignored, while Unity uses them to
        /// place and draw the cursor.
        /// </summary>
        public static void SetCursor(Texture2D texture, Vector2 hotspot, CursorMode cursorMode) { Cursor.texture = texture; }
    }

    public static class GUIUtility
    {
        /// <summary>
        /// Always 0 and read-only here; in Unity it holds the id of the control in use and can be
        /// set.
        /// </summary>
        public static int hotControl { get { return 0; } }
    }
}
