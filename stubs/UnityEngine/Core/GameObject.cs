// Stand-in for UnityEngine: GameObject with its components, active state, tags and look-ups.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal static readonly List<GameObject> all = new List<GameObject>();
        internal List<Component> components = new List<Component>();
        internal Scene sc;
        internal bool deferred = SceneManager.building.IsValid();

        public GameObject() : this("New Game Object") { }
        public GameObject(string name, params Type[] components)
        {
            _name = name;
            transform = new Transform { gameObject = this };
            this.components.Add(transform);
            sc = SceneManager.current;
            all.Add(this);
            foreach (var t in components) AddComponent(t);
        }

        public Transform transform { get; internal set; }
        public GameObject gameObject => this;
        /// <summary>
        /// Any string can be set or compared as a tag here. Unity logs an error for a tag that is
        /// not defined in the project's tag list.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        /// <summary>
        /// Any int is kept as the layer here. Unity accepts only 0 to 31 and logs an error for
        /// other values.
        /// </summary>
        public int layer { get; set; }
        public bool activeSelf { get; private set; } = true;
        public bool activeInHierarchy => !dead && activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
        public Scene scene => transform.root.gameObject.sc;
        public bool CompareTag(string tag) => this.tag == tag;

        public void SetActive(bool value)
        {
            if (activeSelf == value || dead) return;
            bool was = activeInHierarchy;
            activeSelf = value;
            if (was == activeInHierarchy) return;
            if (value) Host.Engine.Activate(this); else Host.Engine.Deactivate(this);
        }

        internal void SetScene(Scene s) => sc = s;

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type)
        {
            foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (var t in r.types) if (t != null && GetComponent(t) == null) AddComponent(t);
            if (typeof(Transform).IsAssignableFrom(type))
            {
                if (!type.IsInstanceOfType(transform)) transform.Become((Transform)Activator.CreateInstance(type, true));
                return transform;
            }
            if (type.IsAbstract) { Debug.LogError("Cannot add component of abstract type " + type.Name); return null; }
            var c = (Component)Activator.CreateInstance(type, true);
            c.gameObject = this;
            components.Add(c);
            Fill(c, 0);
            if (c is MonoBehaviour mb)
            {
                MonoBehaviour.all.Add(mb);
                if (activeInHierarchy) Host.Engine.Wake(mb);
            }
            return c;
        }

        // As Unity's serializer does: a null serialized UnityEvent, List, array, string or [Serializable] class field gets a new instance.
        internal static void Fill(object o, int depth)
        {
            for (var t = o.GetType(); t != null; t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    var ft = f.FieldType;
                    if (f.IsNotSerialized || f.IsInitOnly || !(f.IsPublic || f.IsDefined(typeof(SerializeField))) || f.GetValue(o) != null) continue;
                    bool list = ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>);
                    bool cls = ft.IsClass && !ft.IsAbstract && ft.IsDefined(typeof(SerializableAttribute), false) && !typeof(Object).IsAssignableFrom(ft)
                        && !typeof(Delegate).IsAssignableFrom(ft) && !ft.FullName.StartsWith("System.") && ft.GetConstructor(Type.EmptyTypes) != null;
                    object v = ft == typeof(string) ? "" : ft.IsArray ? Array.CreateInstance(ft.GetElementType(), 0) : list || cls ? Activator.CreateInstance(ft) : null;
                    if (v == null) continue;
                    f.SetValue(o, v);
                    if (cls && depth < 9) Fill(v, depth + 1);
                }
        }

        public T GetComponent<T>() { foreach (var c in components) if (c is T t) return t; return default; }
        public Component GetComponent(Type type) => components.Find(type.IsInstanceOfType);
        public T[] GetComponents<T>() { var r = new List<T>(); foreach (var c in components) if (c is T t) r.Add(t); return r.ToArray(); }
        public T GetComponentInChildren<T>(bool includeInactive = false) { var r = GetComponentsInChildren<T>(includeInactive); return r.Length > 0 ? r[0] : default; }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) { var r = new List<T>(); Gather(this, includeInactive, r); return r.ToArray(); }
        static void Gather<T>(GameObject g, bool inactive, List<T> r)
        {
            if (!inactive && !g.activeInHierarchy) return;
            foreach (var c in g.components) if (c is T t) r.Add(t);
            foreach (var ch in g.transform.children) Gather(ch.gameObject, inactive, r);
        }
        public T GetComponentInParent<T>(bool includeInactive = false)
        {
            for (var t = transform; t != null; t = t.parent)
                if (includeInactive || t.gameObject.activeInHierarchy) { var c = t.gameObject.GetComponent<T>(); if (c != null) return c; }
            return default;
        }

        public void SendMessage(string methodName, object value = null) => Host.Messages.Send(this, methodName, value);

        public static GameObject Find(string name)
        {
            // A leading slash is stripped, and a lone name matches an object at any depth, so
            // "/Hand" can find a child here. In Unity a leading slash means the first name must be
            // a root object.
            var parts = name.TrimStart('/').Split('/', 2);
            foreach (var g in all)
            {
                if (g.dead || !g.activeInHierarchy || g._name != parts[0] || (parts.Length > 1 && g.transform.parent != null)) continue;
                var t = parts.Length > 1 ? g.transform.Find(parts[1]) : g.transform;
                if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
            }
            return null;
        }
    }
}
