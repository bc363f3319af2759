// Stand-in for the Unity engine: UnityEvent, with runtime listeners and the persistent listeners that a
// scene set-up wires (copied, with their targets remapped, when an object is instantiated).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
    public delegate void UnityAction<T0, T1, T2>(T0 arg0, T1 arg1, T2 arg2);
    public enum UnityEventCallState { Off, EditorAndRuntime, RuntimeOnly }
    public enum PersistentListenerMode { EventDefined, Void, Object, Int, Float, String, Bool }

    [Serializable]
    public abstract class UnityEventBase
    {
        internal List<Delegate> runtime = new List<Delegate>();
        internal List<(Object target, string method, object[] args)> persistent = new List<(Object, string, object[])>();

        /// <summary>What the editor stores in a scene: a call of a method on an object, with fixed arguments or the event's own.</summary>
        public void AddPersistentListener(Object target, string method, params object[] args) => persistent.Add((target, method, args));
        public int GetPersistentEventCount() => persistent.Count;
        public Object GetPersistentTarget(int i) => persistent[i].target;
        public string GetPersistentMethodName(int i) => persistent[i].method;
        /// <summary>
        /// The state is ignored in this stub, so a listener set to Off still runs when the event is
        /// invoked, unlike Unity, which skips it.
        /// </summary>
        public void SetPersistentListenerState(int i, UnityEventCallState state) { }
        public void RemoveAllListeners() => runtime.Clear();

        protected void InvokeAll(object[] eventArgs)
        {
            foreach (var (target, method, args) in persistent.ToArray())
            {
                if (target == null) continue;
                var call = args.Length > 0 ? args : eventArgs;
                var m = target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                    .FirstOrDefault(x => x.Name == method && x.GetParameters().Length == call.Length)
                    ?? target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).First(x => x.Name == method && x.GetParameters().Length == 0);
                m.Invoke(target, m.GetParameters().Length == 0 ? null : call);
            }
            foreach (var d in runtime.ToArray()) d.DynamicInvoke(eventArgs);
        }

        internal UnityEventBase CloneFor(Dictionary<Object, Object> map)
        {
            var copy = (UnityEventBase)MemberwiseClone();
            copy.runtime = new List<Delegate>();
            copy.persistent = persistent.Select(p => (p.target != null && map.TryGetValue(p.target, out var n) ? n : p.target, p.method, p.args)).ToList();
            return copy;
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => runtime.Add(call);
        public void RemoveListener(UnityAction call) => runtime.Remove(call);
        public void Invoke() => InvokeAll(new object[0]);
    }
    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => runtime.Add(call);
        public void RemoveListener(UnityAction<T0> call) => runtime.Remove(call);
        public void Invoke(T0 a) => InvokeAll(new object[] { a });
    }
    [Serializable]
    public class UnityEvent<T0, T1> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1> call) => runtime.Add(call);
        public void RemoveListener(UnityAction<T0, T1> call) => runtime.Remove(call);
        public void Invoke(T0 a, T1 b) => InvokeAll(new object[] { a, b });
    }
    [Serializable]
    public class UnityEvent<T0, T1, T2> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1, T2> call) => runtime.Add(call);
        public void RemoveListener(UnityAction<T0, T1, T2> call) => runtime.Remove(call);
        public void Invoke(T0 a, T1 b, T2 c) => InvokeAll(new object[] { a, b, c });
    }
}
