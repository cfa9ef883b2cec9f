// Stand-in for UnityEngine: Transform hierarchy (local/world position, rotation, scale, siblings) and RectTransform.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum Space { World = 0, Self = 1 }

    public class Transform : Component, IEnumerable
    {
        internal Transform p;
        internal List<Transform> children = new List<Transform>();
        Vector3 lp;
        Quaternion lr = Quaternion.identity;
        Vector3 ls = Vector3.one;

        internal Transform() { }

        public Vector3 localPosition { get => lp; set => lp = value; }
        public Quaternion localRotation { get => lr; set => lr = value; }
        public Vector3 localScale { get => ls; set => ls = value; }
        public Vector3 position { get => p == null ? lp : p.TransformPoint(lp); set => lp = p == null ? value : p.InverseTransformPoint(value); }
        public Quaternion rotation { get => p == null ? lr : p.rotation * lr; set => lr = p == null ? value : Quaternion.Inverse(p.rotation) * value; }
        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
        public Vector3 lossyScale => p == null ? ls : Vector3.Scale(p.lossyScale, ls);
        public Vector3 right { get => rotation * Vector3.right; set => rotation = Quaternion.FromToRotation(Vector3.right, value); }
        public Vector3 up { get => rotation * Vector3.up; set => rotation = Quaternion.FromToRotation(Vector3.up, value); }
        public Vector3 forward => rotation * Vector3.forward;

        public Vector3 TransformPoint(Vector3 v) { v = lr * Vector3.Scale(ls, v) + lp; return p == null ? v : p.TransformPoint(v); }
        public Vector3 InverseTransformPoint(Vector3 v)
        {
            if (p != null) v = p.InverseTransformPoint(v);
            return Div(Quaternion.Inverse(lr) * (v - lp), ls);
        }
        static float Div(float a, float b) => b == 0 ? 0 : a / b;
        static Vector3 Div(Vector3 a, Vector3 b) => new Vector3(Div(a.x, b.x), Div(a.y, b.y), Div(a.z, b.z));

        public void Translate(Vector3 translation) => Translate(translation, Space.Self);
        public void Translate(Vector3 translation, Space relativeTo) => position += relativeTo == Space.World ? translation : rotation * translation;
        public void Translate(float x, float y, float z) => Translate(new Vector3(x, y, z));
        public void Rotate(Vector3 eulers, Space relativeTo = Space.Self)
        {
            var q = Quaternion.Euler(eulers);
            if (relativeTo == Space.Self) lr = lr * q; else rotation = q * rotation;
        }
        public void Rotate(float xAngle, float yAngle, float zAngle) => Rotate(new Vector3(xAngle, yAngle, zAngle));

        public Transform parent { get => p; set => SetParent(value); }
        public Transform root => p == null ? this : p.root;
        public Transform GetChild(int index) => children[index];
        public void SetParent(Transform parent) => SetParent(parent, true);
        public void SetParent(Transform parent, bool worldPositionStays)
        {
            if (parent == p) return;
            for (var t = parent; t != null; t = t.p) if (t == this) { Debug.LogError("Cannot make a transform its own descendant."); return; }
            Vector3 wp = position, wsc = lossyScale;
            Quaternion wr = rotation;
            var g = gameObject;
            var s = g.scene;
            bool was = g.activeInHierarchy;
            p?.children.Remove(this);
            p = parent;
            parent?.children.Add(this);
            g.sc = parent != null ? parent.gameObject.scene : s;
            if (worldPositionStays)
            {
                position = wp; rotation = wr;
                ls = p == null ? wsc : Div(wsc, p.lossyScale);
            }
            if (was != g.activeInHierarchy) { if (was) Host.Engine.Deactivate(g); else Host.Engine.Activate(g); }
        }

        public Transform Find(string n)
        {
            var t = this;
            foreach (var part in n.Split('/'))
            {
                t = t.children.Find(c => c.gameObject._name == part);
                if (t == null) return null;
            }
            return t;
        }

        List<Transform> Siblings => p?.children;
        public void SetSiblingIndex(int index)
        {
            var s = Siblings;
            // A root transform keeps its place here. In Unity the call reorders it among its
            // scene's root objects.
            if (s == null) return;
            s.Remove(this);
            s.Insert(System.Math.Clamp(index, 0, s.Count), this);
        }
        public void SetAsLastSibling() => SetSiblingIndex(int.MaxValue);

        public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();

        internal void Become(Transform n)
        {
            n.gameObject = gameObject; n.p = p; n.children = children; n.lp = lp; n.lr = lr; n.ls = ls;
            if (p != null) p.children[p.children.IndexOf(this)] = n;
            foreach (var c in children) c.p = n;
            gameObject.components[gameObject.components.IndexOf(this)] = n;
            gameObject.transform = n;
            dead = true;
        }
    }

    public sealed class RectTransform : Transform
    {
        /// <summary>
        /// This is just localPosition's x and y here, with no anchors. In Unity it is measured from
        /// the anchor reference point, so it differs from localPosition unless the anchors meet at
        /// the parent's pivot.
        /// </summary>
        public Vector2 anchoredPosition { get => localPosition; set => localPosition = new Vector3(value.x, value.y, localPosition.z); }
        public Vector2 sizeDelta { get; set; }
        public Vector2 pivot { get; set; } = new Vector2(0.5f, 0.5f);
        /// <summary>
        /// The size is taken straight from sizeDelta. In Unity that holds only when the anchors
        /// meet at one point, since otherwise the parent's rect also sets the size.
        /// </summary>
        public Rect rect => new Rect(-pivot.x * sizeDelta.x, -pivot.y * sizeDelta.y, sizeDelta.x, sizeDelta.y);
    }
}
