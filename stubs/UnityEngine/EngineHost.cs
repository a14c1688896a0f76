// Stand-in for the Unity engine's player loop (UnityEngine): frames driven by the host or tests.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class EngineHost
    {
        internal class Invocation
        {
            public MonoBehaviour owner;
            public string method;
            public float due, repeat;
            public int frame;
        }

        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<Invocation> invokes = new List<Invocation>();
        internal static readonly List<KeyValuePair<Object, float>> pendingDestroy = new List<KeyValuePair<Object, float>>();

        public static readonly List<Exception> Exceptions = new List<Exception>();
        public static event Action<float> FrameStarted;
        public static event Action Resetting;

        public static void Reset()
        {
            Resetting?.Invoke();
            foreach (GameObject g in objects) { foreach (Component c in g.components) c.destroyed = true; g.destroyed = true; }
            objects.Clear();
            behaviours.Clear();
            coroutines.Clear();
            invokes.Clear();
            pendingDestroy.Clear();
            Exceptions.Clear();
            Time.Restart();
            SceneManager.Restart();
            PlayerPrefs.Reload();
            Input.touches = new Touch[0];
            Input.mousePosition = Vector3.zero;
            Input.keysDown.Clear();
        }

        public static void RunFrames(int count, float deltaTime = 1f / 60f) { for (int i = 0; i < count; i++) RunFrame(deltaTime); }

        public static bool RunUntil(Func<bool> condition, int maxFrames, float deltaTime = 1f / 60f)
        {
            for (int i = 0; i < maxFrames; i++)
            {
                if (condition()) return true;
                RunFrame(deltaTime);
            }
            return condition();
        }

        /// <summary>
        /// Only Start, Update and LateUpdate are sent in this loop, while Unity's frame also calls
        /// FixedUpdate and OnGUI, which no behaviour receives here.
        /// </summary>
        public static void RunFrame(float deltaTime = 1f / 60f)
        {
            Time.Advance(deltaTime);
            FrameStarted?.Invoke(deltaTime);
            SceneManager.ProcessPending();
            foreach (MonoBehaviour mb in behaviours.ToArray())
                if (!mb.started && mb.Runs) { mb.started = true; mb.Message("Start"); }
            foreach (MonoBehaviour mb in behaviours.ToArray())
                if (mb.started && mb.Runs) mb.Message("Update");
            RunCoroutines(false);
            RunInvokes();
            foreach (MonoBehaviour mb in behaviours.ToArray())
                if (mb.started && mb.Runs) mb.Message("LateUpdate");
            RunCoroutines(true);
            coroutines.RemoveAll(c => c.done);
            Input.keysDown.Clear();
            foreach (KeyValuePair<Object, float> p in pendingDestroy.ToArray())
                if (p.Value <= Time.time)
                {
                    pendingDestroy.Remove(p);
                    p.Key.DestroyNow();
                }
        }

        static void RunCoroutines(bool endOfFrame)
        {
            foreach (Coroutine c in coroutines.ToArray())
                if (!c.done && (endOfFrame || c.stepFrame < Time.frameCount) && c.Ready(endOfFrame)) c.Step();
        }

        static void RunInvokes()
        {
            foreach (Invocation i in invokes.ToArray())
            {
                if (i.due > Time.time || i.frame >= Time.frameCount || !invokes.Contains(i)) continue;
                if (i.repeat >= 0f) { i.due += Mathf.Max(i.repeat, 0.0001f); i.frame = Time.frameCount; }
                else invokes.Remove(i);
                if (i.owner.destroyed) { invokes.Remove(i); continue; }
                MethodInfo m = MonoBehaviour.FindMethod(i.owner.GetType(), i.method, false);
                if (m == null) Debug.LogError("Trying to Invoke method: " + i.owner.GetType().Name + "." + i.method + " couldn't be called.");
                else i.owner.CallMethod(m, null);
            }
        }

        public static void Broadcast(string methodName, object value = null)
        {
            foreach (GameObject g in objects.ToArray())
                if (!g.destroyed) g.SendMessage(methodName, value, SendMessageOptions.DontRequireReceiver);
        }
    }
}
