// Stand-in for UnityEngine: Object identity and fake-null, Instantiate, Destroy, Find and ScriptableObject.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        internal string _name;
        internal bool dead;

        public string name
        {
            get => this is Component c ? c.gameObject?._name : _name;
            set { if (this is Component c) c.gameObject._name = value; else _name = value; }
        }

        static bool IsNull(Object o) => (object)o == null || o.dead;
        public static bool operator ==(Object a, Object b) => (object)a == b || (IsNull(a) && IsNull(b));
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !IsNull(o);
        public override bool Equals(object o) => ReferenceEquals(this, o) || (o == null && dead);
        public override int GetHashCode() => base.GetHashCode();
        public override string ToString() => name + " (" + GetType().FullName + ")";

        public static void Destroy(Object obj) => Destroy(obj, 0f);
        public static void Destroy(Object obj, float t) { if (obj) Host.Engine.QueueDestroy(obj, t); }
        public static void DestroyImmediate(Object obj) { if (obj) Host.Engine.Kill(obj); }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject g = target as GameObject ?? (target as Component)?.gameObject;
            if (g == null) return;
            if (g.transform.parent != null) { Debug.LogWarning("DontDestroyOnLoad only works for root GameObjects or components on root GameObjects."); return; }
            g.SetScene(SceneManagement.SceneManager.ddol);
        }

        public static T FindObjectOfType<T>(bool includeInactive = false) where T : Object => (T)Find(typeof(T), includeInactive, true).Find(x => true);
        public static T[] FindObjectsOfType<T>(bool includeInactive = false) where T : Object => Find(typeof(T), includeInactive, false).ConvertAll(x => (T)x).ToArray();
        public static Object FindObjectOfType(Type type) => Find(type, false, true).Find(x => true);
        public static Object[] FindObjectsOfType(Type type) => Find(type, false, false).ToArray();

        static List<Object> Find(Type type, bool inactive, bool first)
        {
            var r = new List<Object>();
            foreach (GameObject g in GameObject.all)
            {
                if (!inactive && !g.activeInHierarchy) continue;
                if (type.IsInstanceOfType(g)) r.Add(g);
                else foreach (Component c in g.components) if (type.IsInstanceOfType(c)) r.Add(c);
                if (first && r.Count > 0) break;
            }
            return r;
        }

        public static T Instantiate<T>(T original) where T : Object => (T)Clone(original, null, true, null, null);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Clone(original, parent, false, null, null);
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object => (T)Clone(original, parent, worldPositionStays, null, null);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => (T)Clone(original, null, true, position, rotation);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object => (T)Clone(original, parent, true, position, rotation);

        static Object Clone(Object original, Transform parent, bool worldStays, Vector3? pos, Quaternion? rot)
        {
            if (!original) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject src = original is Component oc ? oc.gameObject : original as GameObject;
            if (src == null)
            {
                // Only a shallow copy is made here, so lists, arrays and [Serializable] class
                // fields stay shared with the original. Unity's Instantiate copies the serialized
                // data into new instances.
                var copy = (Object)original.MemberwiseClone();
                copy._name = original._name + "(Clone)";
                return copy;
            }
            var list = new List<GameObject>();
            Collect(src, list);
            var map = new Dictionary<object, object>();
            foreach (var g in list)
            {
                // Every field is carried over here, serialized or not, including private state and
                // delegate subscriptions. Unity copies only serialized fields, so its clones start
                // the others at their initial values.
                map[g] = g.MemberwiseClone();
                foreach (var c in g.components) map[c] = c.MemberwiseClone();
            }
            foreach (var g in list)
            {
                var n = (GameObject)map[g];
                n.components = g.components.ConvertAll(c => (Component)map[c]);
                foreach (var c in n.components)
                {
                    c.gameObject = n;
                    if (c is MonoBehaviour mb) mb.awoken = mb.started = mb.enabledCalled = false;
                }
                n.transform = (Transform)map[g.transform];
                n.transform.children = g.transform.children.ConvertAll(t => (Transform)map[t]);
                n.transform.p = g == src ? null : (Transform)map[g.transform.parent];
            }
            var root = (GameObject)map[src];
            root._name = src._name + "(Clone)";
            foreach (var g in list)
            {
                var n = (GameObject)map[g];
                foreach (var c in n.components) Remap(c, map, 0);
                n.deferred = SceneManagement.SceneManager.building.IsValid();
                n.sc = parent != null ? parent.gameObject.scene : SceneManagement.SceneManager.current;
                GameObject.all.Add(n);
                foreach (var c in n.components) if (c is MonoBehaviour mb) MonoBehaviour.all.Add(mb);
            }
            if (parent != null) root.transform.SetParent(parent, worldStays);
            if (parent == null && !pos.HasValue) { pos = src.transform.position; rot = src.transform.rotation; root.transform.localScale = src.transform.lossyScale; }
            if (pos.HasValue) { root.transform.position = pos.Value; root.transform.rotation = rot.Value; }
            foreach (var g in list) { var n = (GameObject)map[g]; if (n.activeInHierarchy) Host.Engine.Activate(n); }
            return (Object)map[original];
        }

        static void Collect(GameObject g, List<GameObject> list)
        {
            list.Add(g);
            foreach (var t in g.transform.children) Collect(t.gameObject, list);
        }

        static readonly MethodInfo cloneMethod = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);

        static void Remap(object o, Dictionary<object, object> map, int depth)
        {
            for (Type t = o.GetType(); t != typeof(Component) && t != typeof(Behaviour) && t != typeof(MonoBehaviour) && t != typeof(Transform) && t != typeof(object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!f.FieldType.IsValueType) f.SetValue(o, Copy(f.GetValue(o), map, depth));
        }

        static object Copy(object v, Dictionary<object, object> map, int depth)
        {
            if (v == null || depth > 7 || v is string) return v;
            if (v is Object) return map.TryGetValue(v, out var m) ? m : v;
            Type t = v.GetType();
            if (v is Array a)
            {
                var b = (Array)a.Clone();
                if (a.Rank == 1 && !t.GetElementType().IsValueType)
                    for (int i = 0; i < b.Length; i++) b.SetValue(Copy(a.GetValue(i), map, depth + 1), i);
                return b;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var n = (IList)Activator.CreateInstance(t);
                foreach (var x in (IList)v) n.Add(Copy(x, map, depth + 1));
                return n;
            }
            if (v is Delegate d)
            {
                Delegate r = null;
                foreach (var x in d.GetInvocationList())
                    r = Delegate.Combine(r, x.Target is Object && map.TryGetValue(x.Target, out var tg) ? Delegate.CreateDelegate(x.GetType(), tg, x.Method) : x);
                return r;
            }
            if (t.IsDefined(typeof(SerializableAttribute), false) && !t.FullName.StartsWith("System."))
            {
                var c = cloneMethod.Invoke(v, null);
                Remap(c, map, depth + 1);
                return c;
            }
            return v;
        }
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));
        public static ScriptableObject CreateInstance(Type type)
        {
            var s = (ScriptableObject)Activator.CreateInstance(type, true);
            s._name = "";
            GameObject.Fill(s, 0);
            Host.Messages.Call(s, "Awake");
            Host.Messages.Call(s, "OnEnable");
            return s;
        }
    }
}
