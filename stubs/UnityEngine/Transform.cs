// Stand-ins for UnityEngine.Transform and RectTransform: a hierarchy with positions and scales, no
// rotation. World position = parent's position + parent's lossy scale * local position.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal Transform _parent;
        internal readonly List<Transform> _children = new List<Transform>();
        internal Vector3 _localPosition = new Vector3(0, 0, 0);
        internal Vector3 _localScale = new Vector3(1, 1, 1);

        internal Transform()
        {
        }

        #region Position and scale

        public Vector3 localPosition
        {
            get { return _localPosition; }
            set { _localPosition = value; }
        }

        public Vector3 localScale
        {
            get { return _localScale; }
            set { _localScale = value; }
        }

        public Vector3 position
        {
            get { return _parent is null ? _localPosition : Add(_parent.position, Mul(_parent.lossyScale, _localPosition)); }
            set { _localPosition = _parent is null ? value : Div(Sub(value, _parent.position), _parent.lossyScale); }
        }

        public Vector3 lossyScale
        {
            get { return _parent is null ? _localScale : Mul(_parent.lossyScale, _localScale); }
        }

        private static Vector3 Add(Vector3 a, Vector3 b)
        {
            return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        }

        private static Vector3 Sub(Vector3 a, Vector3 b)
        {
            return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        }

        private static Vector3 Mul(Vector3 a, Vector3 b)
        {
            return new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);
        }

        private static Vector3 Div(Vector3 a, Vector3 b)
        {
            return new Vector3(b.x == 0 ? 0 : a.x / b.x, b.y == 0 ? 0 : a.y / b.y, b.z == 0 ? 0 : a.z / b.z);
        }

        #endregion

        #region Hierarchy

        public Transform parent
        {
            get { return _parent; }
            set { SetParent(value, true); }
        }

        public void SetParent(Transform parent)
        {
            SetParent(parent, true);
        }

        public void SetParent(Transform parent, bool worldPositionStays)
        {
            Vector3 world = position;
            Vector3 scale = lossyScale;
            // No check stops the new parent from being this transform or one of its descendants,
            // whereas Unity refuses such a parent and reports an error.
            if (!ReferenceEquals(parent, _parent))
            {
                if (!(_parent is null)) _parent._children.Remove(this);
                _parent = parent;
                if (!(parent is null)) parent._children.Add(this);
            }
            if (worldPositionStays)
            {
                position = world;
                _localScale = parent is null ? scale : Div(scale, parent.lossyScale);
            }
            _gameObject.RefreshState();
        }

        public int childCount
        {
            get { return _children.Count; }
        }

        public Transform GetChild(int index)
        {
            return _children[index];
        }

        // Each '/'-separated name is looked up among the direct children, inactive ones too.
        public Transform Find(string path)
        {
            Transform current = this;
            foreach (string part in path.Split('/'))
            {
                current = current._children.Find(c => c._gameObject._name == part);
                if (current is null) return null;
            }
            return current;
        }

        public IEnumerator GetEnumerator()
        {
            return _children.ToArray().GetEnumerator();
        }

        public void SetAsLastSibling()
        {
            SetSiblingIndex(int.MaxValue);
        }

        public void SetAsFirstSibling()
        {
            SetSiblingIndex(0);
        }

        public void SetSiblingIndex(int index)
        {
            // A root transform is left where it is, and GetSiblingIndex gives 0 for it, whereas
            // Unity orders root objects among the scene's roots.
            if (_parent is null) return;
            List<Transform> siblings = _parent._children;
            siblings.Remove(this);
            siblings.Insert(System.Math.Clamp(index, 0, siblings.Count), this);
        }

        public int GetSiblingIndex()
        {
            return _parent is null ? 0 : _parent._children.IndexOf(this);
        }

        #endregion
    }

    public sealed class RectTransform : Transform
    {
        public Vector2 sizeDelta { get; set; } = new Vector2(100, 100);
        public Vector2 anchorMin { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 anchorMax { get; set; } = new Vector2(0.5f, 0.5f);

        internal RectTransform()
        {
        }
    }
}
