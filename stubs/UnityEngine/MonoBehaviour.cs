// Stand-in for the Unity engine's MonoBehaviour (UnityEngine): lifecycle messages, coroutines, Invoke by name.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, enableDone, started;
        static readonly Dictionary<(Type, string, bool), MethodInfo> methodCache = new Dictionary<(Type, string, bool), MethodInfo>();

        internal static MethodInfo FindMethod(Type type, string name, bool anyParams)
        {
            var key = (type, name, anyParams);
            MethodInfo found;
            if (methodCache.TryGetValue(key, out found)) return found;
            for (Type t = type; found == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (m.Name == name && !m.IsGenericMethodDefinition && (m.GetParameters().Length == 0 || (anyParams && m.GetParameters().Length == 1)))
                    {
                        found = m;
                        if (m.GetParameters().Length == 0) break;
                    }
            methodCache[key] = found;
            return found;
        }

        internal object CallMethod(MethodInfo m, object[] args)
        {
            try { return m.Invoke(this, args); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); return null; }
        }

        internal void Message(string name)
        {
            MethodInfo m = FindMethod(GetType(), name, false);
            if (m == null) return;
            object r = CallMethod(m, null);
            if (r is IEnumerator e && go.activeInHierarchy) StartCoroutine(e);
        }

        internal void Activate()
        {
            if (destroyed || !go.activeInHierarchy) return;
            if (!awoken) { awoken = true; Message("Awake"); }
            if (enabledFlag && !enableDone && !destroyed && go.activeInHierarchy) { enableDone = true; Message("OnEnable"); }
        }
        internal void Deactivate()
        {
            if (!enableDone) return;
            enableDone = false;
            Message("OnDisable");
        }
        internal void Destroyed()
        {
            StopAllCoroutines();
            CancelInvoke();
            if (awoken) Message("OnDestroy");
            destroyed = true;
            EngineHost.behaviours.Remove(this);
        }
        internal bool Runs { get { return enableDone && !destroyed && enabledFlag && go.activeInHierarchy; } }

        public static void print(object message) { Debug.Log(message); }

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (!go.activeInHierarchy)
            {
                Debug.LogWarning("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
                return null;
            }
            Coroutine c = new Coroutine(this, routine);
            EngineHost.coroutines.Add(c);
            c.Step();
            return c;
        }
        public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }
        public Coroutine StartCoroutine(string methodName, object value)
        {
            // An unknown method name leaves m null, so the next line throws a
            // NullReferenceException; Unity instead logs an error that the coroutine couldn't be
            // started.
            MethodInfo m = FindMethod(GetType(), methodName, true);
            Coroutine c = StartCoroutine((IEnumerator)CallMethod(m, m.GetParameters().Length == 0 ? null : new object[] { value }));
            if (c != null) c.methodName = methodName;
            return c;
        }
        public void StopCoroutine(string methodName)
        {
            foreach (Coroutine c in EngineHost.coroutines) if (c.owner == this && c.methodName == methodName) c.done = true;
        }
        public void StopAllCoroutines()
        {
            foreach (Coroutine c in EngineHost.coroutines) if (c.owner == this) c.done = true;
        }

        public void Invoke(string methodName, float time) { InvokeRepeating(methodName, time, -1f); }
        public void InvokeRepeating(string methodName, float time, float repeatRate)
        {
            EngineHost.invokes.Add(new EngineHost.Invocation { owner = this, method = methodName, due = Time.time + Mathf.Max(0f, time), repeat = repeatRate, frame = Time.frameCount });
        }
        public void CancelInvoke() { EngineHost.invokes.RemoveAll(i => i.owner == this); }
        public void CancelInvoke(string methodName) { EngineHost.invokes.RemoveAll(i => i.owner == this && i.method == methodName); }
        public bool IsInvoking(string methodName) { return EngineHost.invokes.Exists(i => i.owner == this && i.method == methodName); }
    }

    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal IEnumerator Root;
        internal string methodName;
        internal bool done;
        internal object waitOn;
        internal float waitUntil;
        internal int stepFrame;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            Root = routine;
            if (routine != null) stack.Push(routine);
            else done = true;
        }

        internal bool Ready(bool endOfFrame)
        {
            if (waitOn is WaitForEndOfFrame) return endOfFrame;
            if (endOfFrame) return false;
            if (waitOn is WaitForSeconds) return Time.time >= waitUntil;
            if (waitOn is Coroutine c) return c.done;
            if (waitOn is AsyncOperation op) return op.isDone;
            // A yielded WaitForFixedUpdate falls through to here and resumes at the next regular
            // step, with none of Unity's fixed-timestep timing.
            return true;
        }

        internal void Step()
        {
            waitOn = null;
            stepFrame = Time.frameCount;
            while (!done)
            {
                if (owner.destroyed) { done = true; return; }
                if (stack.Count == 0) { done = true; return; }
                IEnumerator top = stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); done = true; return; }
                if (!more) { stack.Pop(); continue; }
                object y = top.Current;
                if (y is IEnumerator nested) { stack.Push(nested); continue; }
                waitOn = y;
                if (y is WaitForSeconds ws) waitUntil = Time.time + ws.seconds;
                else if (y is Coroutine c && c.done) continue;
                return;
            }
        }
    }

    public sealed class WaitForSeconds : YieldInstruction { internal float seconds; public WaitForSeconds(float seconds) { this.seconds = seconds; } }
    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public sealed class WaitForFixedUpdate : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public void Reset() { }
    }
    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        public float waitTime { get; set; }
        float until = -1f;
        public WaitForSecondsRealtime(float time) { waitTime = time; }
        public override bool keepWaiting
        {
            get
            {
                if (until < 0f) until = Time.realtimeSinceStartup + waitTime;
                if (Time.realtimeSinceStartup < until) return true;
                until = -1f;
                return false;
            }
        }
    }
    public class AsyncOperation : YieldInstruction
    {
        internal bool completed;
        public bool isDone { get { return completed; } }
        public float progress { get; internal set; }
        public bool allowSceneActivation { get; set; } = true;
        internal void Complete() { completed = true; progress = 1f; }
    }
}
