// Stand-in for UnityEngine: 2D colliders as axis-aligned boxes (scaled by lossyScale).
namespace UnityEngine
{
    /// <summary>
    /// Each collider's bounds come from its local box, moved by position and scaled by lossyScale,
    /// and rotation is ignored here, unlike Unity, whose Collider2D.bounds encloses the rotated
    /// shape.
    /// </summary>
    public abstract class Collider2D : Behaviour
    {
        public bool isTrigger;
        public Vector2 offset;
        protected abstract Vector2 LocalSize { get; }
        protected virtual Vector2 LocalCenter => Vector2.zero;
        public Rigidbody2D attachedRigidbody => GetComponentInParent<Rigidbody2D>(true);
        internal bool Live => this != null && enabled && gameObject.activeInHierarchy;
        public Bounds bounds
        {
            get
            {
                Vector3 s = transform.lossyScale;
                Vector2 c = LocalCenter + offset, z = LocalSize;
                Vector3 p = transform.position;
                return new Bounds(new Vector3(p.x + c.x * s.x, p.y + c.y * s.y, p.z),
                    new Vector3(System.Math.Abs(z.x * s.x), System.Math.Abs(z.y * s.y), 0));
            }
        }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;
        public float edgeRadius;
        protected override Vector2 LocalSize => size + Vector2.one * (2 * edgeRadius);
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;
        protected override Vector2 LocalSize => Vector2.one * (2 * radius);
    }

    public class CapsuleCollider2D : Collider2D
    {
        public Vector2 size = new Vector2(0.5f, 1f);
        protected override Vector2 LocalSize => size;
    }

    public class PolygonCollider2D : Collider2D
    {
        public Vector2[] points = { new Vector2(-0.5f, -0.5f), new Vector2(0.5f, -0.5f), new Vector2(0.5f, 0.5f), new Vector2(-0.5f, 0.5f) };
        protected override Vector2 LocalSize => PointBox(points).size;
        protected override Vector2 LocalCenter => PointBox(points).center;
        internal static Rect PointBox(Vector2[] pts)
        {
            if (pts == null || pts.Length == 0) return default;
            Vector2 a = pts[0], b = pts[0];
            foreach (Vector2 p in pts) { a = Vector2.Min(a, p); b = Vector2.Max(b, p); }
            return new Rect(a, b - a);
        }
    }

    public class EdgeCollider2D : Collider2D
    {
        public Vector2[] points = { new Vector2(-0.5f, 0), new Vector2(0.5f, 0) };
        protected override Vector2 LocalSize => PolygonCollider2D.PointBox(points).size;
        protected override Vector2 LocalCenter => PolygonCollider2D.PointBox(points).center;
    }
}
