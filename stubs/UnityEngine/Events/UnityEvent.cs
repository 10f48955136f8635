// Stand-in for Unity's UnityEvent: persistent calls (serialized, set by views) then runtime listeners (not copied).
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<T0>(T0 arg0);

    [Serializable]
    public class PersistentCall
    {
        public Object target;
        public string methodName;
    }

    [Serializable]
    public abstract class UnityEventBase
    {
        [SerializeField]
        private List<PersistentCall> m_PersistentCalls = new List<PersistentCall>();

        [NonSerialized]
        private List<Delegate> _calls = new List<Delegate>();

        internal void AddPersistentCall(Object target, string methodName)
        {
            m_PersistentCalls.Add(new PersistentCall { target = target, methodName = methodName });
        }

        protected void AddCall(Delegate call)
        {
            _calls.Add(call);
        }

        protected void RemoveCall(Delegate call)
        {
            _calls.RemoveAll(c => c.Equals(call));
        }

        public void RemoveAllListeners()
        {
            _calls.Clear();
        }

        // Runs the persistent calls (a destroyed target is skipped) and returns a copy of the runtime listeners.
        protected Delegate[] InvokePersistentCalls(object[] args)
        {
            foreach (PersistentCall call in m_PersistentCalls.ToArray())
            {
                if (call.target == null) continue;
                foreach (MethodInfo method in call.target.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance))
                {
                    int count = method.GetParameters().Length;
                    if (method.Name != call.methodName || count > args.Length) continue;
                    // The first public method with this name and no more parameters than the event
                    // passes is called, with the event's argument if it takes one. Unity saves
                    // each call's argument mode and type, and it can pass a fixed stored value
                    // instead.
                    method.Invoke(call.target, BindingFlags.DoNotWrapExceptions, null, count == 0 ? null : args, null);
                    break;
                }
            }
            return _calls.ToArray();
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call)
        {
            AddCall(call);
        }

        public void RemoveListener(UnityAction call)
        {
            RemoveCall(call);
        }

        public void Invoke()
        {
            foreach (UnityAction call in InvokePersistentCalls(Array.Empty<object>())) call();
        }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call)
        {
            AddCall(call);
        }

        public void RemoveListener(UnityAction<T0> call)
        {
            RemoveCall(call);
        }

        public void Invoke(T0 arg0)
        {
            foreach (UnityAction<T0> call in InvokePersistentCalls(new object[] { arg0 })) call(arg0);
        }
    }
}
