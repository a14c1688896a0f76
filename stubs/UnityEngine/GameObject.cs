// Stand-in for the Unity engine's GameObject (UnityEngine): components, activation, Find, SendMessage.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool dontDestroy;
        public bool activeSelf { get; internal set; }
        public int layer { get; set; }
        /// <summary>
        /// Any string is kept as a tag in this stub, while Unity throws for a tag that is not
        /// defined in its tag manager.
        /// </summary>
        public string tag { get; set; }

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, true) { }
        internal GameObject(string name, bool active)
        {
            this.name = name;
            tag = "Untagged";
            activeSelf = true;
            Transform t = new Transform();
            t.gameObject = this;
            components.Add(t);
            EngineHost.objects.Add(this);
        }

        public Transform transform { get { return (Transform)components[0]; } }
        public GameObject gameObject { get { return this; } }
        public bool activeInHierarchy
        {
            get { Transform p = transform.parentT; return activeSelf && (p == null || p.gameObject.activeInHierarchy); }
        }

        public void SetActive(bool value)
        {
            if (activeSelf == value) return;
            bool was = activeInHierarchy;
            activeSelf = value;
            if (was != activeInHierarchy) Propagate(value);
        }

        internal void Propagate(bool active)
        {
            foreach (Component c in components.ToArray())
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb == null || mb.destroyed) continue;
                if (active) mb.Activate(); else { mb.Deactivate(); mb.StopAllCoroutines(); }
            }
            foreach (Transform child in transform.children.ToArray())
                if (child.gameObject.activeSelf && activeInHierarchy == active) child.gameObject.Propagate(active);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(Type type)
        {
            foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (GetComponent(r.m_Type0) == null) AddComponent(r.m_Type0);
            Component c = (Component)Activator.CreateInstance(type, true);
            c.gameObject = this;
            components.Add(c);
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb != null)
            {
                EngineHost.behaviours.Add(mb);
                if (activeInHierarchy) mb.Activate();
            }
            return c;
        }

        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
        public Component GetComponent(Type type)
        {
            foreach (Component c in components) if (type.IsInstanceOfType(c) && !c.destroyed) return c;
            return null;
        }
        public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }
        public T GetComponentInChildren<T>(bool includeInactive)
        {
            T[] all = GetComponentsInChildren<T>(includeInactive);
            return all.Length > 0 ? all[0] : default(T);
        }
        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            List<T> list = new List<T>();
            Collect(list, includeInactive);
            return list.ToArray();
        }
        void Collect<T>(List<T> list, bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy) return;
            foreach (Component c in components) if (c is T t && !c.destroyed) list.Add(t);
            foreach (Transform child in transform.children) child.gameObject.Collect(list, includeInactive);
        }
        public T GetComponentInParent<T>()
        {
            for (Transform t = transform; t != null; t = t.parentT)
            {
                T c = t.gameObject.GetComponent<T>();
                if (c != null && t.gameObject.activeInHierarchy) return c;
            }
            return default(T);
        }

        public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            bool received = false;
            foreach (Component c in components.ToArray())
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb == null || mb.destroyed) continue;
                MethodInfo m = MonoBehaviour.FindMethod(mb.GetType(), methodName, true);
                if (m == null) continue;
                received = true;
                mb.CallMethod(m, m.GetParameters().Length == 0 ? null : new object[] { value });
            }
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }

        /// <summary>
        /// This stub resolves a path only from a root object whose name is the path's first part,
        /// while Unity also reads a leading slash as marking a root object, which is not stripped
        /// here.
        /// </summary>
        public static GameObject Find(string name)
        {
            foreach (GameObject g in EngineHost.objects.ToArray())
            {
                if (!g.activeInHierarchy) continue;
                if (g.name == name) return g;
                if (name.Contains("/") && g.transform.parentT == null)
                {
                    Transform t = g.transform.Find(name.Substring(name.IndexOf('/') + 1));
                    if (name.StartsWith(g.name + "/") && t != null && t.gameObject.activeInHierarchy) return t.gameObject;
                }
            }
            return null;
        }

        internal override void DestroyNow()
        {
            if (destroyed) return;
            if (activeInHierarchy) foreach (Component c in components.ToArray()) if (c is MonoBehaviour mb) mb.Deactivate();
            foreach (Transform child in transform.children.ToArray()) child.gameObject.DestroyNow();
            foreach (Component c in components.ToArray()) if (c is MonoBehaviour mb && !mb.destroyed) mb.Destroyed();
            Transform p = transform.parentT;
            if (p != null) p.children.Remove(transform);
            foreach (Component c in components) c.destroyed = true;
            destroyed = true;
            EngineHost.objects.Remove(this);
        }
    }
}
