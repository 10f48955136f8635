using System.Collections.Generic;
using UnityEngine;

namespace MyClasses
{
    /// <summary>
    /// Reuses copies of views by resource path. Objects come out and go back inactive; Return leaves
    /// the parent as it is.
    /// </summary>
    public class MyPoolManager : MonoBehaviour
    {
        private static MyPoolManager _instance;

        private Dictionary<string, List<GameObject>> _pools = new Dictionary<string, List<GameObject>>();
        private Dictionary<GameObject, string> _paths = new Dictionary<GameObject, string>();

        public static MyPoolManager Instance
        {
            get { return _instance; }
        }

        void Awake()
        {
            _instance = this;
        }

        /// <summary>
        /// An inactive object from the pool of that path, or a new inactive copy of the view there.
        /// </summary>
        public GameObject Use(string path)
        {
            List<GameObject> pool;
            if (_pools.TryGetValue(path, out pool) && pool.Count > 0)
            {
                GameObject pooled = pool[pool.Count - 1];
                pool.RemoveAt(pool.Count - 1);
                return pooled;
            }

            GameObject obj = Instantiate(MyResourceManager.LoadPrefab(path));
            obj.SetActive(false);
            _paths[obj] = path;
            return obj;
        }

        /// <summary>
        /// Deactivates an object made by Use and keeps it for reuse; one already in the pool stays once.
        /// </summary>
        public void Return(GameObject obj)
        {
            obj.SetActive(false);
            string path = _paths[obj];
            if (!_pools.ContainsKey(path))
            {
                _pools[path] = new List<GameObject>();
            }
            if (!_pools[path].Contains(obj))
            {
                _pools[path].Add(obj);
            }
        }
    }
}
