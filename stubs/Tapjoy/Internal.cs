// Stand-in for the Tapjoy SDK's Unity glue (TapjoyUnity.Internal): native binding and scene hooks, inert without a device.
using System;
using TapjoyUnity.Internal.UnityCompat;

namespace TapjoyUnity.Internal
{
    public static class ApiBindingAndroid
    {
        /// <summary>
        /// Does nothing here, while the real one binds the Tapjoy API to the Android native plugin.
        /// </summary>
        public static void Install() { }
    }

    public static class UnityDependency
    {
        public static Func<int> sceneCount;
        public static Func<SceneCompat> GetActiveScene;
        public static Func<int, SceneCompat> GetSceneAt;
        public static Func<object, string> ToJson;

        public static void OnActiveSceneChanged(SceneCompat oldScene, SceneCompat newScene) { }
        public static void OnSceneLoaded(SceneCompat scene, int mode) { }
        public static void OnSceneUnloaded(SceneCompat scene) { }
    }
}

namespace TapjoyUnity.Internal.UnityCompat
{
    public class SceneCompat
    {
        public readonly bool isValid;
        public readonly int buildIndex;
        public readonly string name, path;

        public SceneCompat(UnityEngine.SceneManagement.Scene scene, bool isValid, int buildIndex, string name, string path)
        {
            this.isValid = isValid;
            this.buildIndex = buildIndex;
            this.name = name;
            this.path = path;
        }
    }
}
