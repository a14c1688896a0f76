using TapjoyUnity.Internal;
using TapjoyUnity.Internal.UnityCompat;
using UnityEngine.SceneManagement;
#if NETFX_CORE
#endif

namespace TapjoyUnity.Internal
{
using UnityEngine;
    public sealed class TapjoyUnityInit : MonoBehaviour
    {
        static bool initialized;

        void Awake()
        {
            if (!initialized)
            {
                initialized = true;

                // Install the static method table to get around runtime iOS AOT issues and make
                // native calls marginally more efficient while we are at it.
                ApiBindingAndroid.Install();

                // Hook up all of the necessary unity events needed for smart ads and always keep
                // them hooked up.

                SceneManager.activeSceneChanged += delegate(Scene oldScene, Scene newScene)
                {
                    UnityDependency.OnActiveSceneChanged(Wrap(oldScene), Wrap(newScene));
                };
                SceneManager.sceneLoaded += delegate(Scene scene, LoadSceneMode mode)
                {
                    UnityDependency.OnSceneLoaded(Wrap(scene), (int)mode);
                };
                SceneManager.sceneUnloaded += delegate(Scene scene)
                {
                    UnityDependency.OnSceneUnloaded(Wrap(scene));
                };

                // The following are set up so that if the user wants to enhance existing
                // dependencies they can do so read-only access is allowd for safety reasons.
                UnityDependency.sceneCount = () => SceneManager.sceneCount;
                UnityDependency.GetActiveScene = () => Wrap(SceneManager.GetActiveScene());
                UnityDependency.GetSceneAt = (index) => Wrap(SceneManager.GetSceneAt(index));
                UnityDependency.ToJson = JsonUtility.ToJson;
            }
        }

        static SceneCompat Wrap(Scene scene)
        {
            return new SceneCompat(scene, scene.IsValid(), scene.buildIndex, scene.name, scene.path);
        }
    }
}
