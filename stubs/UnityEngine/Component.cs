// Stand-ins for UnityEngine.Component, Behaviour and MonoBehaviour: Unity's messages (Awake,
// OnEnable, Start, Update, ...) are found by name, private ones included, and sent by the engine.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject _gameObject;

        public GameObject gameObject
        {
            get { return _gameObject; }
        }

        public Transform transform
        {
            get { return _gameObject._transform; }
        }

        public T GetComponent<T>()
        {
            return _gameObject.GetComponent<T>();
        }

        public Component GetComponent(Type type)
        {
            return _gameObject.GetComponent(type);
        }

        public T[] GetComponents<T>()
        {
            return _gameObject.GetComponents<T>();
        }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            return _gameObject.GetComponentInChildren<T>(includeInactive);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            return _gameObject.GetComponentsInChildren<T>(includeInactive);
        }

        internal virtual void DestroyComponent()
        {
            _destroyed = true;
            _gameObject._components.Remove(this);
        }
    }

    public class Behaviour : Component
    {
        internal enum Message { Awake, OnEnable, Start, Update, LateUpdate, OnDisable, OnDestroy, OnApplicationFocus, OnApplicationQuit }

        private static readonly Dictionary<Type, MethodInfo[]> _messages = new Dictionary<Type, MethodInfo[]>();

        internal bool _enabled = true;
        internal bool _awoken;
        internal bool _onEnabled;
        internal bool _started;

        public bool enabled
        {
            get { return _enabled; }
            set
            {
                if (_enabled == value) return;
                _enabled = value;
                if (!(_gameObject is null) && _gameObject._live) RefreshState();
            }
        }

        public bool isActiveAndEnabled
        {
            get { return _onEnabled && !_destroyed; }
        }

        // Awake when the object is first active in the hierarchy, then OnEnable/OnDisable on changes.
        internal void RefreshState()
        {
            if (_destroyed) return;
            if (!_awoken && _gameObject.activeInHierarchy)
            {
                _awoken = true;
                Send(Message.Awake);
            }
            bool objectActive = _gameObject.activeInHierarchy;
            bool want = _awoken && _enabled && objectActive && !_destroyed;
            if (want && !_onEnabled)
            {
                _onEnabled = true;
                Send(Message.OnEnable);
            }
            else if (!want && _onEnabled)
            {
                _onEnabled = false;
                Send(Message.OnDisable);
            }
            if (!objectActive) Engine.StopCoroutines(this);
        }

        internal override void DestroyComponent()
        {
            if (_destroyed) return;
            if (_onEnabled)
            {
                _onEnabled = false;
                Send(Message.OnDisable);
            }
            if (_awoken) Send(Message.OnDestroy);
            Engine.StopCoroutines(this);
            base.DestroyComponent();
        }

        internal void Send(Message message, params object[] args)
        {
            Type type = GetType();
            if (!_messages.TryGetValue(type, out MethodInfo[] methods))
            {
                methods = new MethodInfo[Enum.GetValues(typeof(Message)).Length];
                foreach (Message m in Enum.GetValues(typeof(Message)))
                {
                    methods[(int)m] = FindMessage(type, m.ToString(), m == Message.OnApplicationFocus ? 1 : 0);
                }
                _messages[type] = methods;
            }
            MethodInfo method = methods[(int)message];
            if (method == null) return;
            object result = method.Invoke(this, BindingFlags.DoNotWrapExceptions, null, args, null);
            // An exception thrown by a message reaches the caller here, whereas Unity logs it and
            // carries on. A message that returns an IEnumerator is started as a coroutine whatever
            // its name, where Unity accepts only some messages, such as Start, as coroutines.
            if (result is IEnumerator routine && this is MonoBehaviour mb) mb.StartCoroutine(routine);
        }

        private static MethodInfo FindMessage(Type type, string name, int parameterCount)
        {
            for (Type t = type; t != null && t != typeof(Behaviour); t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.Name == name && m.GetParameters().Length == parameterCount) return m;
                }
            }
            return null;
        }
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            return Engine.StartCoroutine(this, routine);
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (!(routine is null)) routine._done = true;
        }

        public void StopCoroutine(IEnumerator routine)
        {
            Engine.StopCoroutines(this, routine);
        }

        public void StopAllCoroutines()
        {
            Engine.StopCoroutines(this);
        }
    }
}
