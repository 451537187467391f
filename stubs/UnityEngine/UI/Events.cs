// Stand-in for UnityEngine.Events (UnityEvent and UnityAction) and the editor's UnityEventTools,
// with which a host wires scene buttons as Unity's inspector does (persistent listeners, which
// Instantiate copies; listeners added by code at run time are not copied).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    [Serializable]
    public abstract class UnityEventBase
    {
        internal sealed class Call
        {
            public Delegate Target;
            public bool HasArgument;
            public object Argument;
        }

        internal List<Call> m_Persistent = new List<Call>();
        [NonSerialized] internal List<Delegate> m_Runtime = new List<Delegate>();

        protected void AddCall(Delegate d) { m_Runtime.Add(d); }
        protected void RemoveCall(Delegate d) { m_Runtime.Remove(d); }
        public void RemoveAllListeners() { m_Runtime.Clear(); }

        internal void AddPersistent(Delegate d, bool hasArg, object arg)
        {
            m_Persistent.Add(new Call { Target = d, HasArgument = hasArg, Argument = arg });
        }

        protected void InvokeAll(object[] args)
        {
            foreach (var call in m_Persistent.ToList())
            {
                Invoke(call.Target, call.HasArgument ? new[] { call.Argument } : args);
            }
            foreach (var d in m_Runtime.ToList()) Invoke(d, args);
        }

        static void Invoke(Delegate d, object[] args)
        {
            object[] a = args.Take(d.Method.GetParameters().Length).ToArray();
            try { d.DynamicInvoke(a); }
            catch (TargetInvocationException e) { Engine.Rethrow(e.InnerException); }
        }

        /// <summary>Instantiate's copy: persistent calls re-pointed at the copied objects.</summary>
        internal UnityEventBase CloneWith(Func<object, object> remap)
        {
            var copy = (UnityEventBase)Activator.CreateInstance(GetType(), true);
            foreach (var call in m_Persistent)
            {
                Delegate d = call.Target;
                object target = d.Target;
                object mapped = target == null ? null : remap(target);
                if (!ReferenceEquals(mapped, target)) d = Delegate.CreateDelegate(d.GetType(), mapped, d.Method);
                copy.m_Persistent.Add(new Call
                {
                    Target = d,
                    HasArgument = call.HasArgument,
                    Argument = call.Argument == null ? null : remap(call.Argument)
                });
            }
            return copy;
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) { AddCall(call); }
        public void RemoveListener(UnityAction call) { RemoveCall(call); }
        public void Invoke() { InvokeAll(new object[0]); }
    }

    [Serializable]
    public abstract class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) { AddCall(call); }
        public void RemoveListener(UnityAction<T0> call) { RemoveCall(call); }
        public void Invoke(T0 arg0) { InvokeAll(new object[] { arg0 }); }
    }

    [Serializable]
    public abstract class UnityEvent<T0, T1> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1> call) { AddCall(call); }
        public void RemoveListener(UnityAction<T0, T1> call) { RemoveCall(call); }
        public void Invoke(T0 arg0, T1 arg1) { InvokeAll(new object[] { arg0, arg1 }); }
    }
}

namespace UnityEditor.Events
{
    using UnityEngine.Events;

    /// <summary>What the inspector does when a handler is picked for an event in a scene.</summary>
    public static class UnityEventTools
    {
        public static void AddPersistentListener(UnityEvent ev, UnityAction call) { ev.AddPersistent(call, false, null); }
        public static void AddPersistentListener<T0>(UnityEvent<T0> ev, UnityAction<T0> call) { ev.AddPersistent(call, false, null); }
        public static void AddVoidPersistentListener(UnityEventBase ev, UnityAction call) { ev.AddPersistent(call, false, null); }
        public static void AddObjectPersistentListener<T>(UnityEventBase ev, UnityAction<T> call, T argument) where T : UnityEngine.Object
        {
            ev.AddPersistent(call, true, argument);
        }
    }
}
