// Stand-in of the Unity engine: the player loop (messages, lifecycle, coroutines, Instantiate, Destroy,
// scene loading) and the calls by which a host program registers scenes and runs frames.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.Events;

namespace UnityEngine
{
    public static class Engine
    {
        class Scene { public int index; public string name; public Action build; }

        static readonly List<GameObject> s_GameObjects = new List<GameObject>();
        static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
        static readonly List<Object> s_ToDestroy = new List<Object>();
        static List<MonoBehaviour> s_Pending = new List<MonoBehaviour>();
        static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
        static readonly List<Scene> s_Scenes = new List<Scene>();
        static readonly Dictionary<(Type, string, int), MethodInfo> s_Messages = new Dictionary<(Type, string, int), MethodInfo>();
        static int s_Suspended;
        static long s_NextId;
        static int? s_SceneToLoad;
        static bool s_LevelJustLoaded;

        internal static int ActiveSceneIndex { get; private set; } = -1;
        internal static string ActiveSceneName { get; private set; } = "";

        /// <summary>Set by Application.Quit: the host stops running frames.</summary>
        public static bool QuitRequested { get; internal set; }

        // ----- Host -----

        public static void RegisterScene(int buildIndex, string name, Action build)
        {
            s_Scenes.RemoveAll(s => s.index == buildIndex);
            s_Scenes.Add(new Scene { index = buildIndex, name = name, build = build });
        }

        /// <summary>Destroys every object (those kept on load too) and forgets the scenes.</summary>
        public static void Reset()
        {
            DestroyBatch(s_GameObjects.Where(g => g.transform.m_Parent == null).ToList<Object>());
            s_ToDestroy.Clear();
            s_Pending.Clear();
            s_Coroutines.Clear();
            s_Scenes.Clear();
            s_SceneToLoad = null;
            s_Suspended = 0;
            QuitRequested = false;
            ActiveSceneIndex = -1;
            ActiveSceneName = "";
            Time.Reset();
            Input.Reset();
        }

        public static void LoadScene(int buildIndex)
        {
            Scene scene = s_Scenes.FirstOrDefault(s => s.index == buildIndex);
            if (scene == null)
            {
                Debug.LogError("Scene with build index " + buildIndex + " couldn't be loaded because it has not been added to the build settings");
                return;
            }
            DestroyBatch(s_GameObjects.Where(g => g.transform.m_Parent == null && !g.m_DontDestroyOnLoad).ToList<Object>());
            ActiveSceneIndex = scene.index;
            ActiveSceneName = scene.name;
            s_Suspended++;
            try { scene.build(); }
            finally { Resume(); }
            s_LevelJustLoaded = true;
            LoadedScenes++;
        }

        /// <summary>How many scenes have been loaded, so the host can tell that a frame loaded one.</summary>
        public static int LoadedScenes { get; private set; }

        internal static int SceneIndexOf(string name)
        {
            Scene scene = s_Scenes.FirstOrDefault(s => s.name == name);
            return scene != null ? scene.index : -1;
        }

        internal static void RequestLoad(int buildIndex) { s_SceneToLoad = buildIndex; }

        /// <summary>Runs one frame of dt seconds of game time.</summary>
        public static void RunFrame(float dt)
        {
            Time.BeginFrame(dt, s_LevelJustLoaded);
            s_LevelJustLoaded = false;
            // This frame loop sends no FixedUpdate or OnGUI, which Unity's player loop does.
            MonoBehaviour[] behaviours = s_Behaviours.ToArray();
            foreach (MonoBehaviour b in behaviours)
                if (b.m_Awoken && !b.m_Started && b.isActiveAndEnabled)
                {
                    b.m_Started = true;
                    Send(b, "Start");
                }
            foreach (MonoBehaviour b in behaviours)
                if (b.m_Started && b.isActiveAndEnabled) Send(b, "Update");
            StepCoroutines(false);
            foreach (MonoBehaviour b in behaviours)
                if (b.m_Started && b.isActiveAndEnabled) Send(b, "LateUpdate");
            foreach (MonoBehaviour b in behaviours)
                if (b is UI.LayoutGroup group && b.isActiveAndEnabled) group.RunLayout();
            StepCoroutines(true);
            List<Object> toDestroy = s_ToDestroy.ToList();
            s_ToDestroy.Clear();
            DestroyBatch(toDestroy);
            Input.EndFrame();
            if (s_SceneToLoad.HasValue)
            {
                int index = s_SceneToLoad.Value;
                s_SceneToLoad = null;
                LoadScene(index);
            }
        }

        internal static IEnumerable<GameObject> LiveGameObjects() { return s_GameObjects.Where(g => !g.m_Destroyed); }

        // ----- Messages and lifecycle -----

        internal static void Register(GameObject go)
        {
            go.m_Id = s_NextId++;
            s_GameObjects.Add(go);
        }

        internal static void OnComponentAdded(Component c)
        {
            c.m_Id = s_NextId++;
            if (!(c is MonoBehaviour b)) return;
            s_Behaviours.Add(b);
            if (s_Suspended > 0) s_Pending.Add(b);
            else if (b.gameObject.activeInHierarchy) Awaken(b);
        }

        static void Awaken(MonoBehaviour b)
        {
            if (b.m_Awoken || b.m_Destroyed) return;
            b.m_Awoken = true;
            Send(b, "Awake");
            if (b.enabled && !b.m_Destroyed && b.gameObject.activeInHierarchy && !b.m_OnEnableCalled)
            {
                b.m_OnEnableCalled = true;
                Send(b, "OnEnable");
            }
        }

        static void Resume()
        {
            if (--s_Suspended > 0) return;
            List<MonoBehaviour> pending = s_Pending;
            s_Pending = new List<MonoBehaviour>();
            foreach (MonoBehaviour b in pending.OrderBy(p => p.m_Id))
                if (!b.m_Destroyed && b.gameObject.activeInHierarchy) Awaken(b);
        }

        internal static void OnActiveChanged(GameObject go, bool active)
        {
            var behaviours = new List<MonoBehaviour>();
            CollectBehaviours(go.transform, behaviours);
            foreach (MonoBehaviour b in behaviours)
            {
                if (active)
                {
                    if (s_Suspended > 0) { s_Pending.Add(b); continue; }
                    if (!b.gameObject.activeInHierarchy) continue;
                    if (!b.m_Awoken) Awaken(b);
                    else if (b.enabled && !b.m_OnEnableCalled) { b.m_OnEnableCalled = true; Send(b, "OnEnable"); }
                }
                else if (b.m_OnEnableCalled)
                {
                    b.m_OnEnableCalled = false;
                    Send(b, "OnDisable");
                }
            }
        }

        static void CollectBehaviours(Transform t, List<MonoBehaviour> into)
        {
            into.AddRange(t.gameObject.m_Components.OfType<MonoBehaviour>().Where(b => !b.m_Destroyed));
            foreach (Transform child in t.m_Children.ToArray()) CollectBehaviours(child, into);
        }

        internal static void OnEnabledChanged(MonoBehaviour b)
        {
            if (!b.m_Awoken || !b.gameObject.activeInHierarchy) return;
            if (b.enabled && !b.m_OnEnableCalled) { b.m_OnEnableCalled = true; Send(b, "OnEnable"); }
            else if (!b.enabled && b.m_OnEnableCalled) { b.m_OnEnableCalled = false; Send(b, "OnDisable"); }
        }

        /// <summary>
        /// Calls the message on the most derived class that declares it, whatever its visibility;
        /// an exception is logged and the caller goes on.
        /// </summary>
        internal static bool Send(MonoBehaviour target, string message, object argument = null)
        {
            MethodInfo method = FindMessage(target.GetType(), message, argument == null ? 0 : 1)
                ?? (argument != null ? FindMessage(target.GetType(), message, 0) : null);
            if (method == null) return false;
            try
            {
                method.Invoke(target, method.GetParameters().Length == 0 ? null : new[] { argument });
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
            return true;
        }

        static MethodInfo FindMessage(Type type, string message, int parameters)
        {
            var key = (type, message, parameters);
            if (!s_Messages.TryGetValue(key, out MethodInfo found))
            {
                for (Type t = type; found == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                    found = t.GetMethods(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                        .FirstOrDefault(m => m.Name == message && m.GetParameters().Length == parameters);
                s_Messages[key] = found;
            }
            return found;
        }

        // ----- Coroutines -----

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var coroutine = new Coroutine { owner = owner, routine = routine };
            if (Step(coroutine)) s_Coroutines.Add(coroutine);
            return coroutine;
        }

        /// <summary>Runs the routine to its next yield; false when it has ended.</summary>
        static bool Step(Coroutine c)
        {
            try
            {
                if (!c.routine.MoveNext()) return false;
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                return false;
            }
            object yielded = c.routine.Current;
            // Any yield other than WaitForEndOfFrame or WaitForSeconds resumes on the next frame.
            // That includes a Coroutine or a WWW, for which Unity waits until the nested coroutine
            // ends or the download completes.
            c.endOfFrame = yielded is WaitForEndOfFrame;
            c.resumeTime = yielded is WaitForSeconds wait ? Time.time + wait.m_Seconds : 0f;
            c.resumeFrame = Time.frameCount + 1;
            return true;
        }

        static void StepCoroutines(bool endOfFrame)
        {
            foreach (Coroutine c in s_Coroutines.ToArray())
            {
                if (c.owner.m_Destroyed || !c.owner.gameObject.activeInHierarchy)
                {
                    s_Coroutines.Remove(c);
                    continue;
                }
                bool due = endOfFrame ? c.endOfFrame : !c.endOfFrame && Time.frameCount >= c.resumeFrame && Time.time >= c.resumeTime;
                if (due && !Step(c)) s_Coroutines.Remove(c);
            }
        }

        // ----- Destroy -----

        internal static void Destroy(Object obj, bool immediate)
        {
            if (obj == null) return;
            if (immediate) DestroyBatch(new List<Object> { obj });
            else if (!obj.m_PendingDestroy)
            {
                obj.m_PendingDestroy = true;
                s_ToDestroy.Add(obj);
            }
        }

        /// <summary>OnDisable and OnDestroy run for the whole batch before any of it reads as destroyed.</summary>
        static void DestroyBatch(List<Object> objects)
        {
            var doomed = new List<Object>();
            foreach (Object obj in objects)
            {
                if (obj == null) continue;
                if (obj is GameObject go) CollectHierarchy(go.transform, doomed);
                else if (obj is Transform) Debug.LogError("Destroying the transform component is not permitted.");
                else doomed.Add(obj);
            }
            foreach (MonoBehaviour b in doomed.OfType<MonoBehaviour>().ToList())
            {
                if (b.m_OnEnableCalled) { b.m_OnEnableCalled = false; Send(b, "OnDisable"); }
                if (b.m_Awoken) Send(b, "OnDestroy");
            }
            foreach (Object obj in objects)
            {
                if (obj is GameObject go && go.transform.m_Parent != null) go.transform.m_Parent.m_Children.Remove(go.transform);
                else if (obj is Component c && !(c is Transform)) c.gameObject.m_Components.Remove(c);
            }
            foreach (Object obj in doomed)
            {
                obj.m_Destroyed = true;
                if (obj is GameObject go) s_GameObjects.Remove(go);
                if (obj is MonoBehaviour b) s_Behaviours.Remove(b);
            }
        }

        static void CollectHierarchy(Transform t, List<Object> into)
        {
            into.Add(t.gameObject);
            into.AddRange(t.gameObject.m_Components);
            foreach (Transform child in t.m_Children) CollectHierarchy(child, into);
        }

        // ----- Instantiate -----

        /// <summary>
        /// Clones the whole hierarchy with the serialization rules: public and [SerializeField] fields
        /// are copied, Unity objects by reference (remapped inside the clone), serializable classes,
        /// structs, arrays and lists by value. The clone wakes once it is complete.
        /// </summary>
        internal static Object Clone(Object original)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject source = original as GameObject ?? ((Component)original).gameObject;
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            s_Suspended++;
            GameObject clone;
            try
            {
                clone = CloneStructure(source, null, map);
                foreach (KeyValuePair<object, object> pair in map.ToList())
                    if (pair.Key is Component)
                        CopyFields(pair.Key, pair.Value, map);
                clone.name = source.name + "(Clone)";
            }
            finally { Resume(); }
            return (Object)map[original];
        }

        static GameObject CloneStructure(GameObject source, Transform parent, Dictionary<object, object> map)
        {
            var transform = (Transform)Activator.CreateInstance(source.transform.GetType(), true);
            var clone = new GameObject(source.name, transform) { layer = source.layer, tag = source.tag };
            clone.m_ActiveSelf = source.m_ActiveSelf;
            map[source] = clone;
            map[source.transform] = transform;
            if (parent != null)
            {
                transform.m_Parent = parent;
                parent.m_Children.Add(transform);
            }
            foreach (Component c in source.m_Components)
                if (!(c is Transform) && !c.m_Destroyed)
                {
                    var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                    map[c] = copy;
                    clone.Attach(copy);
                }
            foreach (Transform child in source.transform.m_Children)
                CloneStructure(child.gameObject, transform, map);
            return clone;
        }

        static readonly object Skip = new object();

        static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                    if (!f.IsDefined(typeof(NonSerializedAttribute), false) && !f.IsInitOnly && (f.IsPublic || f.IsDefined(typeof(SerializeField), true)))
                        yield return f;
        }

        static void CopyFields(object source, object target, Dictionary<object, object> map)
        {
            foreach (FieldInfo f in SerializedFields(source.GetType()))
            {
                object value = CopyValue(f.GetValue(source), f.FieldType, map);
                if (value != Skip) f.SetValue(target, value);
            }
        }

        static object CopyValue(object value, Type type, Dictionary<object, object> map)
        {
            if (typeof(Object).IsAssignableFrom(type))
                return value != null && map.TryGetValue(value, out object mapped) ? mapped : value;
            if (type.IsPrimitive || type.IsEnum || type == typeof(string)) return value;
            // A null array, list or serializable class stays null in the clone, where Unity's
            // serializer gives such a field an empty or default instance.
            if (value == null) return null;
            if (type.IsArray)
            {
                var array = (Array)value;
                Type element = type.GetElementType();
                Array copy = Array.CreateInstance(element, array.Length);
                for (int i = 0; i < array.Length; i++) copy.SetValue(CopyValue(array.GetValue(i), element, map), i);
                return copy;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                Type element = type.GetGenericArguments()[0];
                var copy = (IList)Activator.CreateInstance(type);
                foreach (object item in (IList)value) copy.Add(CopyValue(item, element, map));
                return copy;
            }
            if (value is UnityEventBase unityEvent) return unityEvent.CloneWith(o => (Object)CopyValue(o, typeof(Object), map));
            bool serializable = type.IsDefined(typeof(SerializableAttribute), false);
            // A struct that is not [Serializable], or has no serialized fields, is copied whole,
            // private fields included. Unity serializes only [Serializable] custom structs, so an
            // unmarked custom struct field would come out at its default there.
            if (type.IsValueType && (!serializable || !SerializedFields(type).Any())) return value;
            if (!serializable || type.IsInterface || type.IsAbstract) return Skip;
            object instance = type.IsValueType ? Activator.CreateInstance(type) : Activator.CreateInstance(type, true);
            CopyFields(value, instance, map);
            return instance;
        }
    }

    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal bool endOfFrame;
        internal float resumeTime;
        internal int resumeFrame;
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_Seconds;
        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }
}
