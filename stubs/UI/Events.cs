// Plain stand-in for UnityEngine.Events (UnityEvent), which can't be had here.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    public abstract class UnityEventBase : IEngineCloneable
    {
        readonly List<Delegate> persistent = new List<Delegate>(), runtime = new List<Delegate>();

        protected void Add(Delegate d, bool isPersistent) { if (d != null) (isPersistent ? persistent : runtime).Add(d); }
        /// <summary>
        /// Removes only the first equal runtime entry; Unity removes every runtime listener with
        /// that target and method.
        /// </summary>
        protected void Remove(Delegate d) => runtime.Remove(d);
        public void RemoveAllListeners() => runtime.Clear();
        protected Delegate[] Calls() { var all = new List<Delegate>(persistent); all.AddRange(runtime); return all.ToArray(); }

        public object CloneFor(Func<Object, Object> remap)
        {
            var clone = (UnityEventBase)Activator.CreateInstance(GetType());
            foreach (var d in persistent)
            {
                var bound = d;
                if (d.Target is Object old)
                {
                    var now = remap(old);
                    if (!ReferenceEquals(now, null) && !ReferenceEquals(now, old))
                        bound = Delegate.CreateDelegate(d.GetType(), now, d.Method);
                }
                clone.persistent.Add(bound);
            }
            return clone;
        }
    }

    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => Add(call, false);
        public void RemoveListener(UnityAction call) => Remove(call);
        public void AddPersistentListener(UnityAction call) => Add(call, true);
        public void Invoke() { foreach (var d in Calls()) ((UnityAction)d)(); }
    }

    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => Add(call, false);
        public void RemoveListener(UnityAction<T0> call) => Remove(call);
        public void AddPersistentListener(UnityAction<T0> call) => Add(call, true);
        public void AddPersistentListener(UnityAction call) => Add(call, true);
        public void Invoke(T0 arg0)
        {
            foreach (var d in Calls())
                if (d is UnityAction a) a(); else ((UnityAction<T0>)d)(arg0);
        }
    }
}
