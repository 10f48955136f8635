// Stand-in for UnityEngine.Resources: loads `<path>.<ext>` from the Resources folder beside the
// program (.png Sprite, .csv/.txt TextAsset, .ttf/.otf Font, .wav AudioClip, .prefab view asset).
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class Resources
    {
        private static readonly string[] _extensions = { ".prefab", ".png", ".csv", ".txt", ".ttf", ".otf", ".wav" };
        private static readonly Dictionary<string, Object> _cache = new Dictionary<string, Object>();

        public static Object Load(string path)
        {
            return Load(path, typeof(Object));
        }

        public static T Load<T>(string path) where T : Object
        {
            return (T)Load(path, typeof(T));
        }

        public static Object Load(string path, Type systemTypeInstance)
        {
            if (!_cache.TryGetValue(path, out Object asset))
            {
                string file = Path.Combine(AppContext.BaseDirectory, "Resources", path);
                // Only the first existing extension in this fixed order is loaded and cached, so
                // with x.png and x.txt both present Load<TextAsset>("x") gives null, whereas Unity
                // returns the asset of the requested type.
                string extension = Array.Find(_extensions, e => File.Exists(file + e));
                if (extension == null) return null;
                asset = Create(file + extension, extension);
                if (!(asset is GameObject)) asset.name = Path.GetFileNameWithoutExtension(file);
                _cache[path] = asset;
            }
            return systemTypeInstance.IsInstanceOfType(asset) ? asset : null;
        }

        private static Object Create(string file, string extension)
        {
            switch (extension)
            {
                case ".prefab": return ViewParser.Parse(file);
                case ".png": return new Sprite();
                case ".ttf":
                case ".otf": return new Font();
                case ".wav": return new AudioClip();
                default: return new TextAsset(File.ReadAllText(file));
            }
        }
    }
}
