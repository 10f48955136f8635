// Stand-in for UnityEngine.Object: names, instance ids, Instantiate (deep copy), Destroy and
// Unity's null comparison (a destroyed object equals null).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        private static int _nextId;
        private readonly int _id = ++_nextId;
        internal string _name;
        internal bool _destroyed;

        public string name
        {
            get { return this is Component c ? c._gameObject._name : _name; }
            set
            {
                if (this is Component c) c._gameObject._name = value;
                else _name = value;
            }
        }

        public int GetInstanceID()
        {
            return _id;
        }

        public override string ToString()
        {
            return name + " (" + GetType().FullName + ")";
        }

        #region Null comparison

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = a is null || a._destroyed;
            bool bNull = b is null || b._destroyed;
            if (aNull || bNull) return aNull && bNull;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public static implicit operator bool(Object exists)
        {
            return exists != null;
        }

        public override bool Equals(object other)
        {
            // Compares references only, so a destroyed object is not Equals to null here, although
            // Unity's Equals applies the same destroyed-counts-as-null rule as ==.
            return ReferenceEquals(this, other);
        }

        public override int GetHashCode()
        {
            return _id;
        }

        #endregion

        #region Destroy

        public static void Destroy(Object obj)
        {
            // Any other Object is marked destroyed at once and compares equal to null immediately,
            // whereas Unity defers destruction until the end of the current frame.
            if (obj is GameObject go) go.DestroyTree();
            else if (obj is Component c) c.DestroyComponent();
            else if (!(obj is null)) obj._destroyed = true;
        }

        public static void DestroyImmediate(Object obj)
        {
            Destroy(obj);
            if (obj is GameObject go) Engine.RemoveDestroyed(go);
        }

        /// <summary>
        /// Empty in this stub, whereas Unity marks the object so that it survives scene loads.
        /// </summary>
        public static void DontDestroyOnLoad(Object target)
        {
        }

        #endregion

        #region Instantiate

        public static Object Instantiate(Object original)
        {
            return Clone(original, null);
        }

        public static Object Instantiate(Object original, Transform parent)
        {
            return Clone(original, parent);
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)Clone(original, null);
        }

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            return (T)Clone(original, parent);
        }

        // Copies the hierarchy, then every component's serialized fields, then makes the copy live.
        private static Object Clone(Object original, Transform parent)
        {
            GameObject source = original is Component comp ? comp.gameObject : original as GameObject;
            // Unity can also copy other Objects such as assets, but this stub throws for anything
            // that is neither a GameObject nor a Component.
            if (source is null) throw new ArgumentException("Instantiate: cannot copy " + original);
            var map = new Dictionary<Object, Object>();
            GameObject copy = CopyObject(source, map);
            copy._name = source._name + "(Clone)";
            foreach (var pair in map)
            {
                if (pair.Key is Component from && !(from is Transform)) CopySerializedFields(from, pair.Value, map, 0);
            }
            if (!(parent is null)) copy.transform.SetParent(parent, false);
            foreach (var pair in map)
            {
                if (pair.Value is GameObject go) go.MakeLive();
            }
            copy.RefreshState();
            return map[original];
        }

        private static GameObject CopyObject(GameObject from, Dictionary<Object, Object> map)
        {
            var to = new GameObject(from._name, false);
            to._activeSelf = from._activeSelf;
            RectTransform ft = from._transform, tt = to._transform;
            tt._localPosition = ft._localPosition;
            tt._localScale = ft._localScale;
            tt.sizeDelta = ft.sizeDelta;
            tt.anchorMin = ft.anchorMin;
            tt.anchorMax = ft.anchorMax;
            map[from] = to;
            map[ft] = tt;
            foreach (Component c in from._components)
            {
                if (c is Transform || c._destroyed) continue;
                Component nc = to.AddComponent(c.GetType());
                if (c is Behaviour b) ((Behaviour)nc)._enabled = b._enabled;
                map[c] = nc;
            }
            foreach (Transform child in ft._children)
            {
                if (child.gameObject._destroyed) continue;
                CopyObject(child.gameObject, map).transform.SetParent(tt, false);
            }
            return to;
        }

        private static void CopySerializedFields(object from, object to, Dictionary<Object, Object> map, int depth)
        {
            for (Type t = from.GetType(); t != null && t != typeof(Object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!IsSerialized(f)) continue;
                    if (TryCopyValue(f.GetValue(from), f.FieldType, map, depth, out object value)) f.SetValue(to, value);
                }
            }
        }

        internal static bool IsSerialized(FieldInfo f)
        {
            if (f.IsInitOnly || f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute), false)) return false;
            return f.IsPublic || f.IsDefined(typeof(SerializeField), true);
        }

        // False when Unity would not serialize a value of this type (the copy keeps its default).
        // As Unity's, a copy has no null strings, lists or [Serializable] objects.
        private static bool TryCopyValue(object value, Type type, Dictionary<Object, Object> map, int depth, out object copy)
        {
            copy = value;
            if (typeof(Object).IsAssignableFrom(type))
            {
                if (value is Object o && map.TryGetValue(o, out Object mapped)) copy = mapped;
                return true;
            }
            if (type == typeof(string))
            {
                copy = value ?? "";
                return true;
            }
            if (type.IsValueType) return true;
            Type element = type.IsArray ? type.GetElementType()
                : type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>) ? type.GetGenericArguments()[0] : null;
            if (element != null)
            {
                var items = new List<object>();
                foreach (object item in (IList)value ?? Array.Empty<object>())
                {
                    if (!TryCopyValue(item, element, map, depth, out object itemCopy)) return false;
                    items.Add(itemCopy);
                }
                IList list = type.IsArray ? Array.CreateInstance(element, items.Count) : (IList)Activator.CreateInstance(type);
                for (int i = 0; i < items.Count; i++)
                {
                    if (type.IsArray) list[i] = items[i];
                    else list.Add(items[i]);
                }
                copy = list;
                return true;
            }
            if (type.IsAbstract || typeof(Delegate).IsAssignableFrom(type) || (type.Namespace ?? "").StartsWith("System")
                || !type.IsDefined(typeof(SerializableAttribute), false)) return false;
            if (depth >= 10) return true;
            copy = Activator.CreateInstance(value?.GetType() ?? type, true);
            if (value != null) CopySerializedFields(value, copy, map, depth + 1);
            return true;
        }

        #endregion
    }
}
