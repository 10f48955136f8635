using UnityEngine;

namespace MyClasses
{
    public static class MyUtilities
    {
        /// <summary>
        /// The descendant of root at path ("A/B/C", from root's children), or null when absent.
        /// </summary>
        public static GameObject FindObject(GameObject root, string path)
        {
            Transform child = root.transform.Find(path);
            return child != null ? child.gameObject : null;
        }
    }
}
