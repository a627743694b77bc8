// Stand-in for UnityEngine's 2D physics: colliders are axis-aligned boxes (box, polygon: their
// bounds), Physics2D.Raycast/GetRayIntersection against layer masks,
// OnTrigger*2D / OnCollision*2D enter/stay/exit where one side has a Rigidbody2D, and Rigidbody2D velocity and
// gravity for dynamic bodies. There is no collision response.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum RigidbodyType2D { Dynamic, Kinematic, Static }
    [Flags] public enum RigidbodyConstraints2D { None = 0, FreezePositionX = 1, FreezePositionY = 2, FreezePosition = 3, FreezeRotation = 4, FreezeAll = 7 }

    public class Rigidbody2D : Component
    {
        RigidbodyType2D m_BodyType;
        public RigidbodyType2D bodyType { get => m_BodyType; set { m_BodyType = value; if (value == RigidbodyType2D.Static) velocity = Vector2.zero; } }
        public Vector2 velocity { get; set; }
        public float angularVelocity { get; set; }
        public float gravityScale { get; set; } = 1f;
        public float mass { get; set; } = 1f;
        public float drag { get; set; }
        public RigidbodyConstraints2D constraints { get; set; }
        public bool simulated { get; set; } = true;
        public bool useFullKinematicContacts { get; set; }
        public Vector2 position { get => transform.position; set => transform.position = new Vector3(value.x, value.y, transform.position.z); }
        /// <summary>
        /// Read back through eulerAngles, so the value wraps into 0–360; Unity's
        /// Rigidbody2D.rotation is not wrapped and keeps counting whole turns.
        /// </summary>
        public float rotation { get => transform.eulerAngles.z; set => transform.rotation = Quaternion.Euler(0, 0, value); }
        bool sleeping;
        internal override void EngineEnable() { if (!Physics2D.bodies.Contains(this)) Physics2D.bodies.Add(this); }
        internal override void EngineDisable() => Physics2D.bodies.Remove(this);

        internal void Integrate(float dt)
        {
            if (!simulated || sleeping || bodyType == RigidbodyType2D.Static) return;
            var v = velocity;
            if (bodyType == RigidbodyType2D.Dynamic)
            {
                v += Physics2D.gravity * gravityScale * dt;
                if (drag > 0) v *= 1f / (1f + drag * dt);
            }
            if ((constraints & RigidbodyConstraints2D.FreezePositionX) != 0) v.x = 0;
            if ((constraints & RigidbodyConstraints2D.FreezePositionY) != 0) v.y = 0;
            velocity = v;
            if (v != Vector2.zero) position += v * dt;
            if ((constraints & RigidbodyConstraints2D.FreezeRotation) == 0 && angularVelocity != 0) rotation += angularVelocity * dt;
        }
    }

    public class Collider2D : Behaviour
    {
        public bool isTrigger { get; set; }
        public Vector2 offset { get; set; }
        public Rigidbody2D attachedRigidbody => go == null ? null : GetComponentInParent<Rigidbody2D>(true);
        internal virtual Rect LocalRect => new Rect(-0.5f, -0.5f, 1, 1);
        /// <summary>World axis-aligned box: the local shape moved by offset, scaled and placed by the transform.</summary>
        public Bounds bounds
        {
            get
            {
                var r = LocalRect;
                var a = transform.TransformPoint(new Vector3(r.xMin + offset.x, r.yMin + offset.y));
                var b = transform.TransformPoint(new Vector3(r.xMax + offset.x, r.yMax + offset.y));
                var c = transform.TransformPoint(new Vector3(r.xMin + offset.x, r.yMax + offset.y));
                var d = transform.TransformPoint(new Vector3(r.xMax + offset.x, r.yMin + offset.y));
                var bb = new Bounds(a, Vector3.zero);
                bb.Encapsulate(b); bb.Encapsulate(c); bb.Encapsulate(d);
                var z = transform.position.z;
                bb.center = new Vector3(bb.center.x, bb.center.y, z);
                return bb;
            }
        }
        /// <summary>
        /// Tests the world bounding box, so a rotated box or a polygon also takes in its empty
        /// corners; Unity tests the collider's true shape.
        /// </summary>
        public bool OverlapPoint(Vector2 point) { var b = bounds; return point.x >= b.min.x && point.x <= b.max.x && point.y >= b.min.y && point.y <= b.max.y; }
        internal override void EngineEnable() { if (!Physics2D.colliders.Contains(this)) Physics2D.colliders.Add(this); }
        internal override void EngineDisable() => Physics2D.colliders.Remove(this);
    }
    public class BoxCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = Vector2.one;
        public float edgeRadius { get; set; }
        /// <summary>
        /// edgeRadius only widens the box on every side; in Unity it also rounds the corners.
        /// </summary>
        internal override Rect LocalRect => new Rect(-size.x / 2 - edgeRadius, -size.y / 2 - edgeRadius, size.x + 2 * edgeRadius, size.y + 2 * edgeRadius);
    }
    public class PolygonCollider2D : Collider2D
    {
        /// <summary>
        /// The path is always this unit square, since nothing here sets it, and the collider acts
        /// as that path's bounding box; Unity's polygon collider takes the points and paths it is
        /// given.
        /// </summary>
        List<Vector2[]> paths = new List<Vector2[]> { new[] { new Vector2(-0.5f, -0.5f), new Vector2(0.5f, -0.5f), new Vector2(0.5f, 0.5f), new Vector2(-0.5f, 0.5f) } };
        internal override Rect LocalRect => Physics2D.RectOf(paths.SelectMany(p => p));
    }

    public struct JointAngleLimits2D { public float min { get; set; } public float max { get; set; } }
    public class Joint2D : Behaviour
    {
    }
    public class AnchoredJoint2D : Joint2D
    {
    }
    /// <summary>
    /// Joints do nothing: limits is only stored, and no body is held to an anchor or an angle range
    /// as Unity's hinge joint holds it.
    /// </summary>
    public class HingeJoint2D : AnchoredJoint2D
    {
        public JointAngleLimits2D limits { get; set; }
    }

    public struct RaycastHit2D
    {
        public Collider2D collider { get; set; }
        public Vector2 point { get; set; }
        public Vector2 normal { get; set; }
        public float distance { get; set; }
        public Transform transform => collider != null ? collider.transform : null;
        public static implicit operator bool(RaycastHit2D hit) => hit.collider != null;
    }

    /// <summary>A contact as seen by the receiver: collider is the other side.</summary>
    public class Collision2D
    {
        /// <summary>
        /// Carries only the other collider; Unity's Collision2D also gives contact points, relative
        /// velocity and otherCollider.
        /// </summary>
        public Collider2D collider { get; internal set; }
        public Rigidbody2D rigidbody => collider != null ? collider.attachedRigidbody : null;
        public GameObject gameObject => rigidbody != null ? rigidbody.gameObject : collider?.gameObject;
    }

    public static class Physics2D
    {
        public const int DefaultRaycastLayers = ~(1 << 2);
        public static Vector2 gravity { get; set; } = new Vector2(0, -9.81f);
        public static bool queriesStartInColliders { get; set; } = true;
        public static bool queriesHitTriggers { get; set; } = true;

        internal static readonly List<Collider2D> colliders = new List<Collider2D>();
        internal static readonly List<Rigidbody2D> bodies = new List<Rigidbody2D>();
        static Dictionary<(Collider2D, Collider2D), bool> contacts = new Dictionary<(Collider2D, Collider2D), bool>();

        internal static void Reset()
        {
            colliders.Clear(); bodies.Clear(); contacts.Clear();
            gravity = new Vector2(0, -9.81f);
            queriesStartInColliders = queriesHitTriggers = true;
        }

        internal static Rect RectOf(IEnumerable<Vector2> pts)
        {
            float x0 = float.MaxValue, y0 = float.MaxValue, x1 = float.MinValue, y1 = float.MinValue;
            foreach (var p in pts) { x0 = Math.Min(x0, p.x); y0 = Math.Min(y0, p.y); x1 = Math.Max(x1, p.x); y1 = Math.Max(y1, p.y); }
            return x0 > x1 ? new Rect(0, 0, 0, 0) : new Rect(x0, y0, x1 - x0, y1 - y0);
        }

        static (Collider2D, Collider2D) Key(Collider2D a, Collider2D b) => a.GetInstanceID() < b.GetInstanceID() ? (a, b) : (b, a);

        static IEnumerable<Collider2D> Candidates(int layerMask) =>
            colliders.ToArray().Where(c => !c.m_Destroyed && c.enabledState && ((1 << c.go.layer) & layerMask) != 0
                                           && (queriesHitTriggers || !c.isTrigger) && (c.attachedRigidbody?.simulated ?? true));

        // ---------------- queries ----------------
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask) => RaycastAll(origin, direction, distance, layerMask).FirstOrDefault();
        public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            var dir = direction.normalized;
            var hits = new List<RaycastHit2D>();
            if (dir == Vector2.zero) return hits.ToArray();
            foreach (var c in Candidates(layerMask))
                if (RayBox(origin, dir, distance, c.bounds, out var hit)) { hit.collider = c; hits.Add(hit); }
            return hits.OrderBy(h => h.distance).ToArray();
        }

        /// <summary>Slab test of a ray against a box; a ray starting inside hits at 0 when queriesStartInColliders.</summary>
        static bool RayBox(Vector2 o, Vector2 d, float maxDist, Bounds b, out RaycastHit2D hit)
        {
            hit = default;
            float tmin = 0, tmax = maxDist;
            Vector2 n = Vector2.zero;
            bool inside = o.x >= b.min.x && o.x <= b.max.x && o.y >= b.min.y && o.y <= b.max.y;
            if (inside)
            {
                if (!queriesStartInColliders) return false;
                hit.point = o; hit.normal = -d; hit.distance = 0;
                return true;
            }
            for (int axis = 0; axis < 2; axis++)
            {
                float oa = axis == 0 ? o.x : o.y, da = axis == 0 ? d.x : d.y;
                float lo = axis == 0 ? b.min.x : b.min.y, hi = axis == 0 ? b.max.x : b.max.y;
                if (Math.Abs(da) < 1e-8f) { if (oa < lo || oa > hi) return false; continue; }
                float t1 = (lo - oa) / da, t2 = (hi - oa) / da;
                float near = Math.Min(t1, t2), far = Math.Max(t1, t2);
                if (near > tmin) { tmin = near; n = axis == 0 ? new Vector2(-Math.Sign(da), 0) : new Vector2(0, -Math.Sign(da)); }
                tmax = Math.Min(tmax, far);
                if (tmin > tmax) return false;
            }
            hit.distance = tmin;
            hit.point = o + d * tmin;
            hit.normal = n;
            return true;
        }

        public static RaycastHit2D GetRayIntersection(Ray ray) => GetRayIntersection(ray, float.PositiveInfinity, DefaultRaycastLayers);
        /// <summary>Where a 3D ray meets the 2D colliders: the point on the ray at each collider's z, nearest first.</summary>
        public static RaycastHit2D GetRayIntersection(Ray ray, float distance, int layerMask)
        {
            RaycastHit2D best = default;
            float bestT = float.MaxValue;
            foreach (var c in Candidates(layerMask))
            {
                var b = bounds(c);
                float t = Math.Abs(ray.direction.z) < 1e-6f ? 0 : (b.center.z - ray.origin.z) / ray.direction.z;
                if (t < 0 || t > distance || t >= bestT) continue;
                var p = ray.GetPoint(t);
                if (!c.OverlapPoint(p)) continue;
                bestT = t;
                best = new RaycastHit2D { collider = c, point = p, distance = t, normal = -new Vector2(ray.direction.x, ray.direction.y) };
            }
            return best;
            static Bounds bounds(Collider2D c) => c.bounds;
        }

        static bool Overlap(Bounds a, Bounds b, float eps) =>
            a.min.x <= b.max.x + eps && a.max.x >= b.min.x - eps && a.min.y <= b.max.y + eps && a.max.y >= b.min.y - eps;

        // ---------------- simulation ----------------
        /// <summary>One fixed step: moves the bodies, then sends enter/stay/exit for the touching pairs.</summary>
        internal static void StepPhysics(float dt)
        {
            bodies.RemoveAll(b => b.m_Destroyed);
            foreach (var b in bodies.ToArray()) b.Integrate(dt);
            colliders.RemoveAll(c => c.m_Destroyed);
            var now = new Dictionary<(Collider2D, Collider2D), bool>();
            var list = colliders.Where(c => c.enabledState).ToArray();
            var bnd = list.Select(c => c.bounds).ToArray();
            var rbs = list.Select(c => c.attachedRigidbody).ToArray();
            for (int i = 0; i < list.Length; i++)
                if (rbs[i] != null && !rbs[i].simulated) rbs[i] = null;
            for (int i = 0; i < list.Length; i++)
            {
                if (rbs[i] == null) continue;
                for (int j = 0; j < list.Length; j++)
                {
                    Rigidbody2D ra = rbs[i], rb = rbs[j];
                    if (j == i || (rb != null && j < i) || ra == rb) continue;
                    Collider2D a = list[i], b = list[j];
                    bool trigger = a.isTrigger || b.isTrigger;
                    if (!trigger && !(ra?.bodyType == RigidbodyType2D.Dynamic || rb?.bodyType == RigidbodyType2D.Dynamic
                                      || (ra?.useFullKinematicContacts ?? false) || (rb?.useFullKinematicContacts ?? false))) continue;
                    if (!Overlap(bnd[i], bnd[j], 0.001f)) continue;
                    now[Key(a, b)] = trigger;
                }
            }
            var old = contacts;
            contacts = now;
            foreach (var kv in now)
                Message(kv.Key.Item1, kv.Key.Item2, kv.Value, old.ContainsKey(kv.Key) ? "Stay" : "Enter");
            foreach (var kv in old)
                if (!now.ContainsKey(kv.Key))
                    Message(kv.Key.Item1, kv.Key.Item2, kv.Value, "Exit");
        }

        static void Message(Collider2D a, Collider2D b, bool trigger, string phase)
        {
            if (trigger)
            {
                Deliver(a, "OnTrigger" + phase + "2D", b);
                Deliver(b, "OnTrigger" + phase + "2D", a);
            }
            else
            {
                Deliver(a, "OnCollision" + phase + "2D", MakeCollision(b));
                Deliver(b, "OnCollision" + phase + "2D", MakeCollision(a));
            }
        }
        static Collision2D MakeCollision(Collider2D other) => new Collision2D { collider = other };
        static void Deliver(Collider2D to, string message, object arg)
        {
            if (to.m_Destroyed || to.go == null || to.go.m_Destroyed) return;
            var targets = new List<GameObject> { to.go };
            var rb = to.attachedRigidbody;
            if (rb != null && rb.go != to.go) targets.Add(rb.go);
            foreach (var g in targets)
                foreach (var mb in g.GetComponents<MonoBehaviour>())
                    Engine.Send(mb, message, arg, true);
        }
    }
}
