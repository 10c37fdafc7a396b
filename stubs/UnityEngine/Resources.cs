// Stand-in for Unity's Resources (engine not rebuilt): Load answers the assets the host registered by path; GameObjects registered become prefab assets.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Resources
    {
        static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();

        public static void Register(string path, Object asset)
        {
            assets[path] = asset;
            if (asset is GameObject go && go.transform.parent == null && !go.isAsset)
            {
                go.isAsset = true;
                EngineHost.RefreshTree(go);
            }
        }

        public static Object Load(string path) => assets.TryGetValue(path, out Object o) && o != null ? o : null;

        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;

        public static Object Load(string path, Type systemTypeInstance)
        {
            Object o = Load(path);
            if (o is GameObject go && typeof(Component).IsAssignableFrom(systemTypeInstance))
                return go.GetComponent(systemTypeInstance);
            return systemTypeInstance.IsInstanceOfType(o) ? o : null;
        }

        internal static void Clear() => assets.Clear();
    }
}
