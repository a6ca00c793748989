// Stand-in for the Unity engine (UnityEngine): Resources; there are no packed assets, so a load answers a blank placeholder asset.
using System;
using System.Collections.Generic;

namespace UnityEngine {
    public static class Resources {
        static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();

        public static Object Load(string path) { return Load(path, typeof(Object)); }
        public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }
        public static Object Load(string path, Type systemTypeInstance) {
            path = path ?? "";
            string key = systemTypeInstance.FullName + ":" + path;
            if (loaded.TryGetValue(key, out Object cached) && cached != null) return cached;
            string name = path.Substring(path.LastIndexOf('/') + 1);
            Object asset = systemTypeInstance == typeof(Object) || systemTypeInstance == typeof(GameObject)
                ? Host.Prefab(name)
                : Engine.BlankAsset(systemTypeInstance, name);
            loaded[key] = asset;
            return asset;
        }
        /// <summary>
        /// Empty and returning nothing, while Unity's version unloads unreferenced assets and
        /// returns an AsyncOperation.
        /// </summary>
        public static void UnloadUnusedAssets() { }
    }
}
