// Stand-in for UnityEngine: Physics2D raycasts against collider boxes and the fixed step (bodies, trigger/collision messages).
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public struct RaycastHit2D
    {
        public Vector2 point, normal;
        public float distance, fraction;
        public Collider2D collider;
        public Transform transform => collider != null ? collider.transform : null;
        public Rigidbody2D rigidbody => collider != null ? collider.attachedRigidbody : null;
        public static implicit operator bool(RaycastHit2D h) => h.collider != null;
    }

    public struct ContactPoint2D
    {
        public Vector2 point, normal;
        public Collider2D collider, otherCollider;
    }

    public class Collision2D
    {
        public Collider2D collider, otherCollider;
        public Rigidbody2D rigidbody, otherRigidbody;
        public Vector2 relativeVelocity;
        public ContactPoint2D[] contacts;
        public GameObject gameObject => collider.gameObject;
        public Transform transform => collider.transform;
    }

    public static class Physics2D
    {
        public const int IgnoreRaycastLayer = 1 << 2, DefaultRaycastLayers = ~IgnoreRaycastLayer, AllLayers = ~0;
        public static Vector2 gravity = new Vector2(0, -9.81f);

        static List<Collider2D> Live() => new List<Collider2D>(Object.FindObjectsOfType<Collider2D>()).FindAll(c => c.Live);
        internal static bool Overlap(Bounds a, Bounds b) =>
            a.min.x <= b.max.x && b.min.x <= a.max.x && a.min.y <= b.max.y && b.min.y <= a.max.y;

        /// <summary>
        /// Each collider is tested as its axis-aligned bounds box, so circles, polygons and rotated
        /// boxes are hit at their bounds, while Unity tests each collider's real shape.
        /// </summary>
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            RaycastHit2D best = default;
            Vector2 d = direction.normalized;
            if (distance < 0) distance = 0;
            foreach (Collider2D c in Live())
            {
                if ((layerMask & (1 << c.gameObject.layer)) == 0) continue;
                Bounds b = c.bounds;
                float near = 0, far = distance;
                Vector2 n = -d;
                bool miss = false;
                for (int i = 0; i < 2 && !miss; i++)
                {
                    float o = origin[i], lo = b.min[i], hi = b.max[i], v = d[i];
                    if (System.Math.Abs(v) < 1e-9f) { miss = o < lo || o > hi; continue; }
                    float t1 = (lo - o) / v, t2 = (hi - o) / v;
                    if (t1 > t2) (t1, t2) = (t2, t1);
                    if (t1 > near) { near = t1; n = Vector2.zero; n[i] = v > 0 ? -1 : 1; }
                    if (t2 < far) far = t2;
                    miss = near > far;
                }
                if (miss || (best.collider != null && near >= best.distance)) continue;
                best = new RaycastHit2D
                {
                    collider = c, distance = near, point = origin + d * near, normal = n,
                    fraction = float.IsInfinity(distance) || distance == 0 ? 0 : near / distance,
                };
            }
            return best;
        }

        class Pair
        {
            public Collider2D a, b; public bool trigger;
            public override bool Equals(object o) => o is Pair p && ((object)p.a == a && (object)p.b == b || (object)p.a == b && (object)p.b == a);
            public override int GetHashCode() => RuntimeHelpers.GetHashCode(a) ^ RuntimeHelpers.GetHashCode(b);
        }
        static HashSet<Pair> pairs = new HashSet<Pair>();

        internal static void HostFixedStep(float dt)
        {
            foreach (Rigidbody2D r in Object.FindObjectsOfType<Rigidbody2D>())
                if (r != null && r.simulated) r.Step(dt);

            List<Collider2D> live = Live();
            var now = new HashSet<Pair>();
            // Pairs are found from overlapping bounds boxes, with touching edges counted, rather
            // than from each collider's real shape as in Unity.
            for (int i = 0; i < live.Count; i++)
                for (int j = i + 1; j < live.Count; j++)
                {
                    Collider2D a = live[i], b = live[j];
                    Rigidbody2D ra = Body(a), rb = Body(b);
                    if ((ra == null && rb == null) || ra == rb || !Overlap(a.bounds, b.bounds)) continue;
                    bool trigger = a.isTrigger || b.isTrigger;
                    if (!trigger && !Dynamic(ra) && !Dynamic(rb)) continue;
                    now.Add(new Pair { a = a, b = b, trigger = trigger });
                }
            var old = pairs;
            pairs = now;
            foreach (Pair p in now) Notify(p, old.TryGetValue(p, out Pair was) && was.trigger == p.trigger ? "Stay2D" : "Enter2D");
            foreach (Pair p in old) if (!now.TryGetValue(p, out Pair still) || still.trigger != p.trigger) Notify(p, "Exit2D");
        }

        static Rigidbody2D Body(Collider2D c)
        {
            Rigidbody2D r = c.attachedRigidbody;
            return r != null && r.simulated ? r : null;
        }
        static bool Dynamic(Rigidbody2D r) => r != null && r.bodyType == RigidbodyType2D.Dynamic;

        static void Notify(Pair p, string phase)
        {
            if (p.trigger)
            {
                Send(p.a, "OnTrigger" + phase, p.b);
                Send(p.b, "OnTrigger" + phase, p.a);
            }
            else
            {
                Send(p.a, "OnCollision" + phase, Hit(p.a, p.b, phase != "Exit2D"));
                Send(p.b, "OnCollision" + phase, Hit(p.b, p.a, phase != "Exit2D"));
            }
        }

        static void Send(Collider2D self, string message, object arg)
        {
            if (self == null) return;
            GameObject go = self.gameObject;
            Rigidbody2D r = self.attachedRigidbody;
            Host.Messages.Send(go, message, arg);
            if (r != null && r.gameObject != go) Host.Messages.Send(r.gameObject, message, arg);
        }

        /// <summary>
        /// This stub reports one contact at the centre of the bounds overlap, with a normal along
        /// the axis of least overlap, while Unity reports contact points computed from the real
        /// shapes.
        /// </summary>
        static Collision2D Hit(Collider2D self, Collider2D other, bool touching)
        {
            var h = new Collision2D { collider = other, otherCollider = self, contacts = new ContactPoint2D[0] };
            if (self == null || other == null || !touching) return h;
            Bounds a = self.bounds, b = other.bounds;
            Vector2 lo = Vector2.Max(a.min, b.min), hi = Vector2.Min(a.max, b.max), n = hi.x - lo.x < hi.y - lo.y
                ? new Vector2(a.center.x >= b.center.x ? 1 : -1, 0) : new Vector2(0, a.center.y >= b.center.y ? 1 : -1);
            h.rigidbody = other.attachedRigidbody; h.otherRigidbody = self.attachedRigidbody;
            h.relativeVelocity = (h.rigidbody != null ? h.rigidbody.velocity : Vector2.zero) - (h.otherRigidbody != null ? h.otherRigidbody.velocity : Vector2.zero);
            h.contacts = new[] { new ContactPoint2D { point = (lo + hi) / 2, normal = n, collider = other, otherCollider = self } };
            return h;
        }
    }
}
