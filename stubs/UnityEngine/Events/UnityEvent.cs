// Stand-in for UnityEngine.Events (engine is absent): UnityEvent and UnityAction with real runtime listener lists, and the
// persistent calls that the inspector stores with an event.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    [Serializable]
    public abstract class UnityEventBase
    {
        // Runtime listeners live outside the event's fields, so a copied (Instantiated) event starts without them, as in Unity.
        private static readonly ConditionalWeakTable<UnityEventBase, List<Delegate>> _listeners = new ConditionalWeakTable<UnityEventBase, List<Delegate>>();

        // A method wired in the inspector: stored with the event, so a copy (Instantiated) calls the copy's target.
        [Serializable]
        public class PersistentCall
        {
            public Object target;
            public MethodInfo method;
        }

        [SerializeField] private List<PersistentCall> m_PersistentCalls = new List<PersistentCall>();

        protected void AddPersistentCall(Delegate call)
        {
            m_PersistentCalls.Add(new PersistentCall { target = (Object)call.Target, method = call.Method });
        }

        // The persistent calls first, as Unity invokes them; a destroyed target is skipped.
        protected void InvokePersistent(params object[] args)
        {
            foreach (PersistentCall call in m_PersistentCalls.ToArray())
                if (call.target) call.method.Invoke(call.target, args);
        }

        private List<Delegate> Listeners
        {
            get { return _listeners.GetValue(this, e => new List<Delegate>()); }
        }

        protected void AddDelegate(Delegate call)
        {
            if (call != null) Listeners.Add(call);
        }

        // A copy, so listeners added or removed during Invoke take effect on the next Invoke.
        protected Delegate[] Snapshot()
        {
            return Listeners.ToArray();
        }

        public void RemoveAllListeners()
        {
            Listeners.Clear();
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) { AddDelegate(call); }

        public void Invoke()
        {
            foreach (Delegate d in Snapshot()) ((UnityAction)d)();
        }
    }

    [Serializable]
    public abstract class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) { AddDelegate(call); }

        // What the inspector stores when a method of an Object is wired to the event (the editor's AddPersistentListener).
        public void AddPersistentListener(UnityAction<T0> call) { AddPersistentCall(call); }

        public void Invoke(T0 arg0)
        {
            InvokePersistent(arg0);
            foreach (Delegate d in Snapshot()) ((UnityAction<T0>)d)(arg0);
        }
    }
}
