// Stand-in for the Unity engine's SceneManager (UnityEngine.SceneManagement): scene names only; loads take effect at the next frame.
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single }

    public struct Scene
    {
        internal string sceneName;
        internal int index;
        public string name { get { return sceneName; } }
        /// <summary>
        /// A fixed folder plus the name, not the scene's real asset path as in Unity.
        /// </summary>
        public string path { get { return sceneName == null ? null : "Assets/Scenes/" + sceneName + ".unity"; } }
        public int buildIndex { get { return sceneName == null ? -1 : index; } }
        public bool isLoaded { get { return sceneName != null && SceneManager.loaded.Contains(this); } }
        public bool IsValid() { return sceneName != null; }
        public override bool Equals(object o) { return o is Scene s && s.sceneName == sceneName; }
        public override int GetHashCode() { return sceneName == null ? 0 : sceneName.GetHashCode(); }
    }

    public static class SceneManager
    {
        class Pending { public string name; public LoadSceneMode mode; public AsyncOperation op; }

        internal static readonly List<Scene> loaded = new List<Scene>();
        static readonly List<string> buildOrder = new List<string>();
        static readonly List<Pending> pending = new List<Pending>();
        static Scene active = Untitled();

        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;
        public static event UnityAction<Scene> sceneUnloaded;
        public static event UnityAction<Scene, Scene> activeSceneChanged;

        public static int sceneCount { get { return loaded.Count; } }
        public static Scene GetActiveScene() { return active; }
        public static Scene GetSceneAt(int index) { return loaded[index]; }

        public static void LoadScene(string sceneName) { LoadSceneAsync(sceneName, LoadSceneMode.Single); }
        public static AsyncOperation LoadSceneAsync(string sceneName) { return LoadSceneAsync(sceneName, LoadSceneMode.Single); }
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            Pending p = new Pending { name = sceneName, mode = mode, op = new AsyncOperation() };
            pending.Add(p);
            return p.op;
        }

        internal static void Restart()
        {
            loaded.Clear();
            pending.Clear();
            active = Untitled();
        }

        static Scene Untitled()
        {
            Scene s = new Scene { sceneName = "", index = -1 };
            loaded.Add(s);
            return s;
        }

        internal static void ProcessPending()
        {
            while (pending.Count > 0)
            {
                Pending p = pending[0];
                if (!p.op.allowSceneActivation) { p.op.progress = 0.9f; return; }
                pending.RemoveAt(0);
                Load(p.name, p.mode);
                p.op.Complete();
            }
        }

        static void Load(string sceneName, LoadSceneMode mode)
        {
            // Any name loads here and takes its build index from the order of first loads, where
            // Unity takes indices from Build Settings and logs an error for a scene not listed
            // there.
            if (!buildOrder.Contains(sceneName)) buildOrder.Add(sceneName);
            Scene scene = new Scene { sceneName = sceneName, index = buildOrder.IndexOf(sceneName) };
            Scene previous = active;
            if (mode == LoadSceneMode.Single)
            {
                foreach (GameObject g in EngineHost.objects.ToArray())
                    if (g && g.transform.parent == null && !g.dontDestroy && (g.hideFlags & HideFlags.DontSave) == 0) g.DestroyNow();
                Scene[] old = loaded.ToArray();
                loaded.Clear();
                foreach (Scene s in old) sceneUnloaded?.Invoke(s);
                active = scene;
            }
            loaded.Add(scene);
            if (mode == LoadSceneMode.Single) activeSceneChanged?.Invoke(previous, scene);
            sceneLoaded?.Invoke(scene, mode);
        }
    }
}
