// Stand-in of the Unity engine: UnityEvent with runtime listeners and persistent listeners (a target, a
// method name and optionally one constant argument, as the editor wires a scene).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    [Serializable]
    public abstract class UnityEventBase
    {
        class PersistentCall
        {
            public Object target;
            public string methodName;
            public bool hasArgument;
            public object argument;
        }

        List<PersistentCall> m_PersistentCalls = new List<PersistentCall>();

        public void AddPersistentListener(Object target, string methodName)
        {
            m_PersistentCalls.Add(new PersistentCall { target = target, methodName = methodName });
        }

        public void AddPersistentListener(Object target, string methodName, object argument)
        {
            m_PersistentCalls.Add(new PersistentCall { target = target, methodName = methodName, hasArgument = true, argument = argument });
        }

        /// <summary>A copy with the persistent listeners only, their targets (and object arguments) remapped.</summary>
        internal UnityEventBase CloneWith(Func<Object, Object> remap)
        {
            var copy = (UnityEventBase)Activator.CreateInstance(GetType(), true);
            foreach (PersistentCall call in m_PersistentCalls)
                copy.m_PersistentCalls.Add(new PersistentCall
                {
                    target = remap(call.target),
                    methodName = call.methodName,
                    hasArgument = call.hasArgument,
                    argument = call.argument is Object o ? remap(o) : call.argument
                });
            return copy;
        }

        protected void InvokeAll(object[] dynamicArguments, IEnumerable<Delegate> runtimeCalls)
        {
            foreach (PersistentCall call in m_PersistentCalls.ToArray())
            {
                if (call.target == null) continue;
                // The method is looked up by name among the target's public instance methods each
                // time the event fires, preferring the most parameters that fit, whereas Unity
                // binds each persistent call to a method and argument type stored with the scene.
                MethodInfo method = call.target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public)
                    .Where(m => m.Name == call.methodName)
                    .OrderByDescending(m => m.GetParameters().Length)
                    .FirstOrDefault(m => m.GetParameters().Length == (call.hasArgument ? 1 : dynamicArguments.Length) || m.GetParameters().Length == 0);
                if (method == null)
                {
                    Debug.LogError("Missing method " + call.methodName + " on " + call.target.name);
                    continue;
                }
                object[] arguments = method.GetParameters().Length == 0 ? null
                    : call.hasArgument ? new[] { Convert.ChangeType(call.argument, method.GetParameters()[0].ParameterType) }
                    : dynamicArguments;
                Call(() => method.Invoke(call.target, arguments));
            }
            foreach (Delegate runtimeCall in runtimeCalls.ToArray())
                Call(() => runtimeCall.DynamicInvoke(dynamicArguments));
        }

        /// <summary>
        /// A listener that throws is logged and the remaining listeners still run, unlike Unity,
        /// where the exception leaves Invoke.
        /// </summary>
        static void Call(Action call)
        {
            try { call(); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        readonly List<UnityAction> m_Calls = new List<UnityAction>();

        public void AddListener(UnityAction call) { m_Calls.Add(call); }
        public void Invoke() { InvokeAll(new object[0], m_Calls); }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        readonly List<UnityAction<T0>> m_Calls = new List<UnityAction<T0>>();

        public void AddListener(UnityAction<T0> call) { m_Calls.Add(call); }
        public void Invoke(T0 arg0) { InvokeAll(new object[] { arg0 }, m_Calls); }
    }
}
