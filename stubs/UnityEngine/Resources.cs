// Stand-in for the Unity engine's Resources and TextAsset (UnityEngine): text files under <app>/Resources, blank art, no prefabs.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        public byte[] bytes { get; internal set; }
        public string text { get { return Encoding.UTF8.GetString(bytes); } }
        public TextAsset() { bytes = new byte[0]; }
        public TextAsset(string text) { bytes = Encoding.UTF8.GetBytes(text); }
    }

    public static class Resources
    {
        static readonly Dictionary<string, Object> registered = new Dictionary<string, Object>();
        static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();
        static string Root { get { return Path.Combine(AppContext.BaseDirectory, "Resources"); } }

        public static void Register(string path, Object asset) { registered[path] = asset; }

        static string FindFile(string path)
        {
            string dir = Path.GetDirectoryName(Path.Combine(Root, path));
            if (!Directory.Exists(dir)) return null;
            foreach (string f in Directory.GetFiles(dir, Path.GetFileName(path) + ".*"))
                if (Path.GetFileNameWithoutExtension(f) == Path.GetFileName(path)) return f;
            return null;
        }

        static TextAsset ReadText(string file)
        {
            TextAsset t = new TextAsset();
            t.bytes = File.ReadAllBytes(file);
            t.name = Path.GetFileNameWithoutExtension(file);
            return t;
        }

        public static Object Load(string path) { return Load(path, typeof(Object)); }
        public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }
        public static Object Load(string path, Type type)
        {
            Object o;
            if (registered.TryGetValue(path, out o)) return type.IsInstanceOfType(o) ? o : null;
            if (type.IsAssignableFrom(typeof(TextAsset)))
            {
                string file = FindFile(path);
                if (file != null) return ReadText(file);
            }
            if (type == typeof(Object) || type == typeof(GameObject) || type.IsSubclassOf(typeof(Component)) || type == typeof(TextAsset)) return null;
            // A type with no file and no registration gets a new blank instance, cached per type
            // and path, where Unity returns null for a missing asset.
            string key = type.FullName + ":" + path;
            if (!cache.TryGetValue(key, out o) || !o)
            {
                o = (Object)Activator.CreateInstance(type, true);
                o.name = Path.GetFileName(path);
                cache[key] = o;
            }
            return o;
        }

        public static Object[] LoadAll(string path) { return LoadAll<Object>(path); }
        public static T[] LoadAll<T>(string path) where T : Object
        {
            List<T> found = new List<T>();
            string dir = Path.Combine(Root, path);
            if (typeof(T).IsAssignableFrom(typeof(TextAsset)) && Directory.Exists(dir))
                foreach (string f in Directory.GetFiles(dir)) found.Add((T)(Object)ReadText(f));
            return found.ToArray();
        }

        /// <summary>
        /// Does nothing here, where Unity frees the asset's memory.
        /// </summary>
        public static void UnloadAsset(Object assetToUnload) { }
        public static AsyncOperation UnloadUnusedAssets() { AsyncOperation op = new AsyncOperation(); op.Complete(); return op; }
    }
}
