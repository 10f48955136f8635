using UnityEngine;

namespace MyClasses
{
    /// <summary>
    /// Loads assets from Resources; null when the path has none.
    /// </summary>
    public static class MyResourceManager
    {
        public static Sprite LoadSprite(string path)
        {
            return Resources.Load<Sprite>(path);
        }

        public static GameObject LoadPrefab(string path)
        {
            return Resources.Load<GameObject>(path);
        }
    }
}
