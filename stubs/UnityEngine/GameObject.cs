// Stand-in for UnityEngine.GameObject: activation (with Unity's Awake/OnEnable/OnDisable moments),
// components, and its RectTransform. Views loaded by Resources are assets: never live.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal bool _activeSelf = true;
        internal bool _live;
        internal readonly List<Component> _components = new List<Component>();
        /// <summary>
        /// Every object gets a RectTransform here, where Unity gives a plain Transform unless the
        /// object is created with a RectTransform.
        /// </summary>
        internal readonly RectTransform _transform;

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name) : this(name, true)
        {
        }

        internal GameObject(string name, bool live)
        {
            _name = name;
            _transform = new RectTransform();
            _transform._gameObject = this;
            _components.Add(_transform);
            if (live) MakeLive();
        }

        public Transform transform
        {
            get { return _transform; }
        }

        public GameObject gameObject
        {
            get { return this; }
        }

        public bool activeSelf
        {
            get { return _activeSelf; }
        }

        public bool activeInHierarchy
        {
            get
            {
                for (Transform t = _transform; !(t is null); t = t._parent)
                {
                    if (!t._gameObject._activeSelf || t._gameObject._destroyed) return false;
                }
                return true;
            }
        }

        public void SetActive(bool value)
        {
            if (_activeSelf == value) return;
            _activeSelf = value;
            RefreshState();
        }

        #region Components

        public T GetComponent<T>()
        {
            return (T)(object)GetComponent(typeof(T));
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in _components)
            {
                if (!c._destroyed && type.IsInstanceOfType(c)) return c;
            }
            return null;
        }

        public T[] GetComponents<T>()
        {
            var result = new List<T>();
            foreach (Component c in _components)
            {
                if (!c._destroyed && c is T t) result.Add(t);
            }
            return result.ToArray();
        }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            T[] all = GetComponentsInChildren<T>(includeInactive);
            return all.Length > 0 ? all[0] : default;
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var result = new List<T>();
            CollectInChildren(result, includeInactive);
            return result.ToArray();
        }

        private void CollectInChildren<T>(List<T> result, bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy) return;
            result.AddRange(GetComponents<T>());
            foreach (Transform child in _transform._children)
            {
                child._gameObject.CollectInChildren(result, includeInactive);
            }
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type type)
        {
            var c = (Component)Activator.CreateInstance(type, true);
            c._gameObject = this;
            _components.Add(c);
            if (_live && c is Behaviour b) b.RefreshState();
            return c;
        }

        #endregion

        #region Life cycle

        internal void MakeLive()
        {
            _live = true;
            Engine.Register(this);
        }

        // Sends Awake/OnEnable/OnDisable to this object's and its children's behaviours whose
        // active-and-enabled state changed.
        internal void RefreshState()
        {
            if (!_live || _destroyed) return;
            foreach (Component c in _components.ToArray())
            {
                if (c is Behaviour b) b.RefreshState();
            }
            foreach (Transform child in _transform._children.ToArray())
            {
                child._gameObject.RefreshState();
            }
        }

        internal void DestroyTree()
        {
            if (_destroyed) return;
            foreach (Component c in _components.ToArray())
            {
                if (!(c is Transform)) c.DestroyComponent();
            }
            foreach (Transform child in _transform._children.ToArray())
            {
                child._gameObject.DestroyTree();
            }
            _transform._destroyed = true;
            _destroyed = true;
        }

        #endregion
    }
}
