// Stands in for UnityEngine.GameObject: components, active flags, tags, layers, lookups and messages.
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    /// <summary>
    /// Keeps a component list that starts with the Transform, its own active flag and placeholder
    /// flags, with activity found by walking parents. Adding, activating and destroying go through
    /// EngineHost.
    /// </summary>
    public sealed class GameObject : Object
    {
        [NonSerialized] internal readonly List<Component> components = new List<Component>();
        [NonSerialized] internal Transform tr;
        [NonSerialized] internal bool activeFlag = true, inScene, placeholder, plain, persistent;
        [NonSerialized] string tagName = "Untagged";

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, true) { }
        public GameObject(string name, params Type[] components) : this(name)
        {
            foreach (var t in components) AddComponent(t);
        }
        internal GameObject(string name, bool inScene)
        {
            this.name = name;
            this.inScene = inScene;
            tr = new Transform();
            tr.go = this;
            this.components.Add(tr);
            if (inScene) EngineHost.AddRoot(this);
        }

        public GameObject gameObject { get { return this; } }
        public Transform transform { get { return tr; } }
        /// <summary>
        /// Any value is stored, unlike Unity, which logs an error for a layer outside 0 to 31.
        /// </summary>
        public int layer { get; set; }
        /// <summary>
        /// Any non-empty string is accepted and CompareTag only compares text, unlike Unity, which
        /// rejects a tag that is not defined.
        /// </summary>
        public string tag { get { return tagName; } set { tagName = string.IsNullOrEmpty(value) ? "Untagged" : value; } }
        public bool CompareTag(string tag) { return tagName == tag; }
        /// <summary>
        /// This always gives the active scene, unlike Unity, where it is the scene the object
        /// belongs to.
        /// </summary>
        public Scene scene { get { return SceneManager.GetActiveScene(); } }

        public bool activeSelf { get { return activeFlag; } }
        public bool activeInHierarchy
        {
            get
            {
                for (var t = tr; t != null; t = t.parentTr) if (!t.go.activeFlag) return false;
                return true;
            }
        }
        public bool active { get { return activeInHierarchy; } set { SetActive(value); } }
        public void SetActive(bool value)
        {
            if (activeFlag == value) return;
            activeFlag = value;
            EngineHost.RefreshTree(this);
        }

        /// <summary>True where the placeholder rules apply: on a placeholder, its clones, the marked roots, and under them, up to a plain object.</summary>
        internal bool UnderPlaceholder
        {
            get
            {
                for (var t = tr; t != null; t = t.parentTr)
                {
                    if (t.go.placeholder) return true;
                    if (t.go.plain) return false;
                }
                return false;
            }
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(Type componentType) { return EngineHost.AddComponent(this, componentType, UnderPlaceholder); }

        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
        public Component GetComponent(string type)
        {
            foreach (var c in components) if (c.GetType().Name == type || c.GetType().FullName == type) return c;
            return null;
        }
        public Component GetComponent(Type type)
        {
            var c = FindComponent(type);
            // Under a placeholder a missing component is added and returned, where Unity's
            // GetComponent gives null.
            if (c == null && UnderPlaceholder && CanAdd(type)) c = EngineHost.AddComponent(this, type, true);
            return c;
        }
        internal Component FindComponent(Type type)
        {
            foreach (var c in components) if (!c.destroyed && type.IsInstanceOfType(c)) return c;
            return null;
        }
        internal static bool CanAdd(Type type)
        {
            return typeof(Component).IsAssignableFrom(type) && !type.IsAbstract && !type.IsInterface && type != typeof(Transform);
        }
        public Component[] GetComponents(Type type) { return Collect(type, new[] { tr }, true).ToArray(); }
        public T[] GetComponents<T>() { return Cast<T>(Collect(typeof(T), new[] { tr }, true)); }
        public void GetComponents<T>(List<T> results) { results.Clear(); results.AddRange(GetComponents<T>()); }

        public T GetComponentInChildren<T>(bool includeInactive = false) { return (T)(object)GetComponentInChildren(typeof(T), includeInactive); }
        public Component GetComponentInChildren(Type type, bool includeInactive = false)
        {
            var all = Collect(type, tr.Subtree(), includeInactive);
            if (all.Count > 0) return all[0];
            if (UnderPlaceholder && CanAdd(type) && (includeInactive || activeInHierarchy)) return EngineHost.AddComponent(this, type, true);
            return null;
        }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return Cast<T>(Collect(typeof(T), tr.Subtree(), includeInactive)); }
        public Component[] GetComponentsInChildren(Type type, bool includeInactive = false) { return Collect(type, tr.Subtree(), includeInactive).ToArray(); }
        public void GetComponentsInChildren<T>(bool includeInactive, List<T> results) { results.Clear(); results.AddRange(GetComponentsInChildren<T>(includeInactive)); }
        public void GetComponentsInChildren<T>(List<T> results) { GetComponentsInChildren(false, results); }

        public T GetComponentInParent<T>() { return (T)(object)GetComponentInParent(typeof(T)); }
        public Component GetComponentInParent(Type type)
        {
            var all = Collect(type, tr.Ancestors(), false);
            if (all.Count > 0) return all[0];
            if (UnderPlaceholder && CanAdd(type) && activeInHierarchy) return EngineHost.AddComponent(this, type, true);
            return null;
        }
        public T[] GetComponentsInParent<T>(bool includeInactive = false) { return Cast<T>(Collect(typeof(T), tr.Ancestors(), includeInactive)); }
        public Component[] GetComponentsInParent(Type type, bool includeInactive = false) { return Collect(type, tr.Ancestors(), includeInactive).ToArray(); }

        static List<Component> Collect(Type type, IEnumerable<Transform> where, bool includeInactive)
        {
            var list = new List<Component>();
            foreach (var t in where)
            {
                if (!includeInactive && !t.go.activeInHierarchy) continue;
                foreach (var c in t.go.components) if (!c.destroyed && type.IsInstanceOfType(c)) list.Add(c);
            }
            return list;
        }
        static T[] Cast<T>(List<Component> list)
        {
            var a = new T[list.Count];
            for (int i = 0; i < a.Length; i++) a[i] = (T)(object)list[i];
            return a;
        }

        public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }
        public void SendMessage(string methodName, object value, SendMessageOptions options) { Messages.Send(new[] { tr }, methodName, value, options); }
        public void SendMessageUpwards(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) { Messages.Send(tr.Ancestors(), methodName, value, options); }
        public void SendMessageUpwards(string methodName, SendMessageOptions options) { SendMessageUpwards(methodName, null, options); }
        public void BroadcastMessage(string methodName, object parameter = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) { Messages.Send(tr.Subtree(), methodName, parameter, options); }
        public void BroadcastMessage(string methodName, SendMessageOptions options) { BroadcastMessage(methodName, null, options); }

        public static GameObject Find(string name) { return EngineHost.FindActive(name); }
        public static GameObject FindWithTag(string tag)
        {
            foreach (var t in EngineHost.AllSceneTransforms()) if (t.go.CompareTag(tag) && t.go.activeInHierarchy) return t.go;
            return null;
        }
        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            var list = new List<GameObject>();
            foreach (var t in EngineHost.AllSceneTransforms()) if (t.go.CompareTag(tag) && t.go.activeInHierarchy) list.Add(t.go);
            return list.ToArray();
        }
    }
}
