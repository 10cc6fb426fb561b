// Stands in for the Unity engine: Physics queries (Raycast, Linecast, SphereCast, OverlapSphere, CheckSphere),
// RaycastHit and ForceMode, and the fixed-step simulation that moves rigidbodies and sends trigger and
// collision messages. Everything runs on the scene's own colliders in world space.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Queries run on every enabled collider of the scene's active objects, turned into a
    /// world-space Shape. A Shape is a convex core (point, segment, box or triangle) grown by a
    /// radius, or a mesh handled triangle by triangle. Casts ask each collider for a hit and sort
    /// the hits by distance. OverlapSphere uses Gap, which finds nearest points by alternating
    /// Closest projections between the two cores. Simulate first steps every Rigidbody and then
    /// finds this step's touching pairs, keyed by the two instance ids with the lower id first.
    /// Comparing these pairs with the ones kept from the previous step decides between Enter, Stay
    /// and Exit.
    /// </summary>
    public enum ForceMode
    {
        Force = 0,
        Impulse = 1,
        VelocityChange = 2,
        Acceleration = 5
    }

    public struct RaycastHit
    {
        internal Vector3 _point;
        internal Vector3 _normal;
        internal float _distance;
        internal Collider _collider;
        internal int _triangleIndex;

        public Vector3 point { get { return _point; } set { _point = value; } }
        public Vector3 normal { get { return _normal; } set { _normal = value; } }
        public float distance { get { return _distance; } set { _distance = value; } }
        public Collider collider { get { return _collider; } }
        /// <summary>The triangle of a MeshCollider that was hit, else -1.</summary>
        public int triangleIndex { get { return _triangleIndex; } }
    }

    public static class Physics
    {
        public const int IgnoreRaycastLayer = 1 << 2;
        public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;
        public const int AllLayers = ~0;

        /// <summary>Two solid colliders closer than this touch (collision messages, resting bodies).</summary>
        internal const float ContactSkin = 0.01f;

        private static readonly Vector3 s_defaultGravity = new Vector3(0f, -9.81f, 0f);
        private static Dictionary<long, Collider[]> s_triggerPairs = new Dictionary<long, Collider[]>();
        private static Dictionary<long, Collider[]> s_collisionPairs = new Dictionary<long, Collider[]>();

        public static Vector3 gravity { get; set; } = s_defaultGravity;

        internal static void Reset()
        {
            gravity = s_defaultGravity;
            s_triggerPairs = new Dictionary<long, Collider[]>();
            s_collisionPairs = new Dictionary<long, Collider[]>();
        }

        #region Raycasts
        public static bool Raycast(Vector3 origin, Vector3 direction, float distance, int layerMask)
        {
            RaycastHit hit;
            return Raycast(origin, direction, out hit, distance, layerMask);
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo)
        {
            return Raycast(origin, direction, out hitInfo, float.PositiveInfinity, DefaultRaycastLayers);
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float distance)
        {
            return Raycast(origin, direction, out hitInfo, distance, DefaultRaycastLayers);
        }

        /// <summary>The nearest collider on the mask along the ray; colliders the origin is inside are not hit.</summary>
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float distance, int layerMask)
        {
            List<RaycastHit> hits = Cast(origin, direction, 0f, distance, layerMask);
            hitInfo = hits.Count > 0 ? hits[0] : new RaycastHit();
            return hits.Count > 0;
        }

        public static bool Raycast(Ray ray, float distance)
        {
            return Raycast(ray.origin, ray.direction, distance, DefaultRaycastLayers);
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance, int layerMask)
        {
            return Raycast(ray.origin, ray.direction, out hitInfo, distance, layerMask);
        }

        /// <summary>Every collider on the mask along the ray, nearest first.</summary>
        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float distance, int layermask)
        {
            // Unity gives RaycastAll's hits in no set order, but this stub sorts them nearest
            // first through Cast. Code that relies on that order works here but not in Unity.
            return Cast(origin, direction, 0f, distance, layermask).ToArray();
        }

        public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hitInfo, int layerMask)
        {
            Vector3 delta = end - start;
            return Raycast(start, delta, out hitInfo, delta.magnitude, layerMask);
        }

        public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float distance, int layerMask)
        {
            List<RaycastHit> hits = Cast(origin, direction, radius, distance, layerMask);
            hitInfo = hits.Count > 0 ? hits[0] : new RaycastHit();
            return hits.Count > 0;
        }

        public static RaycastHit[] SphereCastAll(Vector3 origin, float radius, Vector3 direction, float distance, int layerMask)
        {
            return Cast(origin, direction, radius, distance, layerMask).ToArray();
        }

        private static List<RaycastHit> Cast(Vector3 origin, Vector3 direction, float radius, float distance, int layerMask)
        {
            List<RaycastHit> hits = new List<RaycastHit>();
            float length = direction.magnitude;
            if (length < 1e-9f) {
                return hits;
            }
            Vector3 dir = direction / length;
            foreach (Collider c in LiveColliders()) {
                RaycastHit hit;
                if (InMask(c, layerMask) && c.Cast(origin, dir, radius, distance, out hit)) {
                    hits.Add(hit);
                }
            }
            hits.Sort((a, b) => a.distance.CompareTo(b.distance));
            return hits;
        }
        #endregion

        #region Overlaps
        /// <summary>The colliders on the mask that the sphere touches or contains.</summary>
        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask)
        {
            List<Collider> found = new List<Collider>();
            Shape sphere = new PointShape(position, radius);
            foreach (Collider c in LiveColliders()) {
                if (InMask(c, layerMask) && Touches(sphere, c.GetShape(), 0f)) {
                    found.Add(c);
                }
            }
            return found.ToArray();
        }

        public static bool CheckSphere(Vector3 position, float radius, int layerMask)
        {
            return OverlapSphere(position, radius, layerMask).Length > 0;
        }
        #endregion

        #region Scene colliders
        /// <summary>The enabled colliders on active objects of the scene.</summary>
        internal static List<Collider> LiveColliders()
        {
            List<Collider> live = new List<Collider>();
            foreach (Collider c in Object.FindObjectsOfType(typeof(Collider))) {
                if (c.enabled) {
                    live.Add(c);
                }
            }
            return live;
        }

        private static bool InMask(Collider c, int layerMask)
        {
            return (layerMask & (1 << c.gameObject.layer)) != 0;
        }

        /// <summary>Solid colliders that block a mover: not triggers, not excluded, not of a body that detects nothing.</summary>
        internal static List<Collider> Solids(List<Collider> live, Func<Collider, bool> excluded)
        {
            List<Collider> solids = new List<Collider>();
            foreach (Collider c in live) {
                Rigidbody body = c.attachedRigidbody;
                if (!c.isTrigger && !excluded(c) && (body == null || body.detectCollisions)) {
                    solids.Add(c);
                }
            }
            return solids;
        }
        #endregion

        #region Simulation
        /// <summary>One fixed step: rigidbodies move, then triggers and collisions are reported.</summary>
        internal static void Simulate()
        {
            float dt = Time.fixedDeltaTime;
            foreach (Rigidbody body in Object.FindObjectsOfType(typeof(Rigidbody))) {
                body.Step(dt);
            }
            ReportContacts(LiveColliders());
        }

        private static void ReportContacts(List<Collider> live)
        {
            Dictionary<long, Collider[]> triggers = new Dictionary<long, Collider[]>();
            Dictionary<long, Collider[]> collisions = new Dictionary<long, Collider[]>();
            List<Collision[]> entered = new List<Collision[]>();
            Shape[] shapes = new Shape[live.Count];
            Rigidbody[] bodies = new Rigidbody[live.Count];
            for (int i = 0; i < live.Count; i++) {
                shapes[i] = live[i].GetShape();
                bodies[i] = live[i].attachedRigidbody;
            }

            for (int i = 0; i < live.Count; i++) {
                for (int j = i + 1; j < live.Count; j++) {
                    int first = live[i].GetInstanceID() < live[j].GetInstanceID() ? i : j, second = first == i ? j : i;
                    Collider a = live[first], b = live[second];
                    Shape sa = shapes[first], sb = shapes[second];
                    Rigidbody ra = bodies[first], rb = bodies[second];
                    if (sa == null || sb == null || a.gameObject == b.gameObject || (ra != null && ra == rb)) {
                        continue;
                    }
                    if ((ra != null && !ra.detectCollisions) || (rb != null && !rb.detectCollisions)) {
                        continue;
                    }
                    // Unlike Unity, a trigger pair is reported even when neither collider has a
                    // rigidbody or is a CharacterController. Unity sends trigger messages only
                    // when at least one of the pair has one of these, so two static colliders
                    // overlapping a trigger get messages here but not in Unity.
                    bool trigger = a.isTrigger || b.isTrigger;
                    if (!trigger && (a is CharacterController || b is CharacterController
                                     || !((ra != null && ra.isMoving) || (rb != null && rb.isMoving)))) {
                        continue;
                    }
                    long key = ((long)a.GetInstanceID() << 32) | (uint)b.GetInstanceID();
                    if (trigger) {
                        if (Touches(sa, sb, 0f)) {
                            triggers[key] = new[] { a, b };
                        }
                        continue;
                    }
                    Vector3 pa, pb;
                    if (!BoundsTouch(sa.Bounds, sb.Bounds, ContactSkin) || Gap(sa, sb, out pa, out pb) > ContactSkin) {
                        continue;
                    }
                    // The pair is recorded so that OnCollisionEnter goes out only on the step it
                    // first comes within ContactSkin. Unlike Unity, this stub never sends
                    // OnCollisionStay or OnCollisionExit, so a pair that stays in contact hears
                    // nothing further, and one that separates sends no message.
                    collisions[key] = new[] { a, b };
                    if (!s_collisionPairs.ContainsKey(key)) {
                        Vector3 normal = Direction(pa, pb, sa, sb);
                        Vector3 point = pb + normal * sb.radius;
                        entered.Add(new[] {
                            new Collision(a, b, point, normal),
                            new Collision(b, a, point, -normal) });
                    }
                }
            }

            Dictionary<long, Collider[]> before = s_triggerPairs;
            s_triggerPairs = triggers;
            s_collisionPairs = collisions;
            foreach (KeyValuePair<long, Collider[]> pair in triggers) {
                string message = before.ContainsKey(pair.Key) ? "OnTriggerStay" : "OnTriggerEnter";
                Send(pair.Value[0], message, pair.Value[1]);
                Send(pair.Value[1], message, pair.Value[0]);
            }
            // A pair ends with OnTriggerExit only when both are still there; a collider that was
            // destroyed, disabled or deactivated inside a trigger leaves without a message.
            foreach (KeyValuePair<long, Collider[]> pair in before) {
                if (!triggers.ContainsKey(pair.Key) && live.Contains(pair.Value[0]) && live.Contains(pair.Value[1])) {
                    Send(pair.Value[0], "OnTriggerExit", pair.Value[1]);
                    Send(pair.Value[1], "OnTriggerExit", pair.Value[0]);
                }
            }
            foreach (Collision[] both in entered) {
                Send(both[0].contacts[0].thisCollider, "OnCollisionEnter", both[0]);
                Send(both[1].contacts[0].thisCollider, "OnCollisionEnter", both[1]);
            }
        }

        /// <summary>Sends to the collider's object and, when it differs, to its rigidbody's object.</summary>
        private static void Send(Collider target, string message, object arg)
        {
            if (!target) {
                return;
            }
            GameObject go = target.gameObject;
            go.SendEngineMessage(message, arg);
            Rigidbody body = target.attachedRigidbody;
            if (body && body.gameObject != go) {
                body.gameObject.SendEngineMessage(message, arg);
            }
        }
        #endregion

        #region Geometry
        internal static bool BoundsTouch(Bounds a, Bounds b, float margin)
        {
            Vector3 d = a.center - b.center, e = a.extents + b.extents;
            return Math.Abs(d.x) <= e.x + margin && Math.Abs(d.y) <= e.y + margin && Math.Abs(d.z) <= e.z + margin;
        }

        /// <summary>True when the shapes overlap or lie within margin of each other.</summary>
        internal static bool Touches(Shape a, Shape b, float margin)
        {
            Vector3 pa, pb;
            return a != null && b != null && BoundsTouch(a.Bounds, b.Bounds, margin) && Gap(a, b, out pa, out pb) <= margin + 1e-5f;
        }

        /// <summary>
        /// The distance between the surfaces of two shapes (negative when they overlap), with the
        /// nearest points of their cores. A mesh is taken triangle by triangle.
        /// </summary>
        internal static float Gap(Shape a, Shape b, out Vector3 pa, out Vector3 pb)
        {
            float best = float.MaxValue;
            pa = pb = Vector3.zero;
            for (int i = 0; i < a.Count; i++) {
                Shape partA = a.Part(i);
                for (int j = 0; j < b.Count; j++) {
                    Shape partB = b.Part(j);
                    if ((a.Count > 1 || b.Count > 1) && !BoundsTouch(partA.Bounds, partB.Bounds, best - 1e-6f)) {
                        continue;
                    }
                    Vector3 qa, qb;
                    float gap = ConvexGap(partA, partB, out qa, out qb);
                    if (gap < best) {
                        best = gap;
                        pa = qa;
                        pb = qb;
                    }
                }
            }
            return best;
        }

        /// <summary>Nearest points of two convex cores by alternating projection, less both radii.</summary>
        internal static float ConvexGap(Shape a, Shape b, out Vector3 pa, out Vector3 pb)
        {
            pa = a.Center;
            pb = b.Closest(pa);
            float last = float.MaxValue;
            for (int i = 0; i < 64; i++) {
                pa = a.Closest(pb);
                pb = b.Closest(pa);
                float dist = (pa - pb).magnitude;
                if (dist < 1e-6f || last - dist < 1e-7f) {
                    break;
                }
                last = dist;
            }
            return (pa - pb).magnitude - a.radius - b.radius;
        }

        /// <summary>The unit direction from b towards a at their nearest points.</summary>
        internal static Vector3 Direction(Vector3 pa, Vector3 pb, Shape a, Shape b)
        {
            Vector3 d = pa - pb;
            if (d.sqrMagnitude < 1e-12f) {
                d = a.Bounds.center - b.Bounds.center;
            }
            return d.sqrMagnitude < 1e-12f ? Vector3.up : d.normalized;
        }

        /// <summary>
        /// How far a shape can move along dir (unit) up to length before it comes within the skin
        /// of one of the obstacles, and the obstacle, its surface point and normal if it does.
        /// Convex pairs under translation have a convex distance, so stepping along the tangent never overshoots.
        /// </summary>
        internal static float Sweep(Func<float, Shape> moverAt, List<Collider> obstacles, Vector3 dir, float length, float skin,
                                    out Collider hit, out Vector3 point, out Vector3 normal)
        {
            hit = null;
            point = normal = Vector3.zero;
            Shape start = moverAt(0f);
            Bounds swept = start.Bounds;
            swept.Encapsulate(swept.min + dir * length);
            swept.Encapsulate(swept.max + dir * length);
            List<Shape> parts = new List<Shape>();
            List<Collider> owners = new List<Collider>();
            foreach (Collider c in obstacles) {
                Shape s = c.GetShape();
                if (s == null || !BoundsTouch(s.Bounds, swept, skin)) {
                    continue;
                }
                for (int i = 0; i < s.Count; i++) {
                    if (s.Count == 1 || BoundsTouch(s.Part(i).Bounds, swept, skin)) {
                        parts.Add(s.Part(i));
                        owners.Add(c);
                    }
                }
            }
            float t = 0f;
            for (int iteration = 0; iteration < 64 && parts.Count > 0; iteration++) {
                Shape mover = iteration == 0 ? start : moverAt(t);
                float step = float.MaxValue;
                for (int i = parts.Count - 1; i >= 0; i--) {
                    Vector3 pa, pb;
                    float gap = ConvexGap(mover, parts[i], out pa, out pb);
                    Vector3 n = Direction(pa, pb, mover, parts[i]);
                    float approach = -Vector3.Dot(dir, n);
                    if (approach <= 1e-6f) {
                        parts.RemoveAt(i);
                        owners.RemoveAt(i);
                        continue;
                    }
                    if (gap <= skin) {
                        hit = owners[i];
                        normal = n;
                        point = pb + n * parts[i].radius;
                        return t;
                    }
                    step = Math.Min(step, (gap - skin * 0.5f) / approach);
                }
                if (step == float.MaxValue || t + step >= length) {
                    return length;
                }
                t += step;
            }
            // Out of obstacles, or out of iterations short of one: stop where it is known to be free.
            return parts.Count == 0 ? length : t;
        }
        #endregion
    }

    #region Shapes
    /// <summary>A collider in world space: a convex core (point, segment, box, triangle) grown by a radius, or a mesh of triangles.</summary>
    internal abstract class Shape
    {
        internal float radius;

        /// <summary>The point of the core nearest to p.</summary>
        internal abstract Vector3 Closest(Vector3 p);
        internal abstract Vector3 Center { get; }
        internal abstract Bounds Bounds { get; }

        /// <summary>Where a ray (dir a unit vector) from outside first enters the shape.</summary>
        internal abstract bool Ray(Vector3 origin, Vector3 dir, float max, out float t, out Vector3 normal);

        internal virtual int Count { get { return 1; } }
        internal virtual Shape Part(int index) { return this; }

        /// <summary>A sphere of radius r moving along dir (unit) from origin: where it first touches this convex shape.</summary>
        internal bool SphereSweep(Vector3 origin, Vector3 dir, float r, float max, out float t, out Vector3 point, out Vector3 normal)
        {
            t = 0f;
            point = normal = Vector3.zero;
            for (int i = 0; i < 100; i++) {
                Vector3 c = origin + dir * t;
                Vector3 q = Closest(c);
                Vector3 d = c - q;
                float gap = d.magnitude - radius - r;
                if (i == 0 && gap <= 0f) {
                    return false;
                }
                normal = d.sqrMagnitude > 1e-12f ? d.normalized : -dir;
                if (gap < 1e-5f) {
                    point = q + normal * radius;
                    return true;
                }
                float approach = -Vector3.Dot(dir, normal);
                if (approach <= 1e-6f) {
                    return false;
                }
                t += gap / approach;
                if (t > max) {
                    return false;
                }
            }
            return false;
        }

        /// <summary>A ray against a sphere of radius r around c, from outside it.</summary>
        internal static bool RaySphere(Vector3 c, float r, Vector3 origin, Vector3 dir, out float t)
        {
            t = 0f;
            Vector3 m = origin - c;
            float b = Vector3.Dot(m, dir), cc = m.sqrMagnitude - r * r;
            float disc = b * b - cc;
            if (cc <= 0f || b > 0f || disc < 0f) {
                return false;
            }
            t = -b - (float)Math.Sqrt(disc);
            return true;
        }

        internal static Vector3 ClosestOnSegment(Vector3 a, Vector3 b, Vector3 p)
        {
            Vector3 ab = b - a;
            float len2 = ab.sqrMagnitude;
            if (len2 < 1e-12f) {
                return a;
            }
            return a + ab * Mathf.Clamp01(Vector3.Dot(p - a, ab) / len2);
        }
    }

    /// <summary>A sphere: a point grown by its radius.</summary>
    internal sealed class PointShape : Shape
    {
        private readonly Vector3 _c;

        internal PointShape(Vector3 c, float r) { _c = c; radius = r; }

        internal override Vector3 Closest(Vector3 p) { return _c; }
        internal override Vector3 Center { get { return _c; } }
        internal override Bounds Bounds { get { return new Bounds(_c, Vector3.one * (2f * radius)); } }

        internal override bool Ray(Vector3 origin, Vector3 dir, float max, out float t, out Vector3 normal)
        {
            bool hit = RaySphere(_c, radius, origin, dir, out t) && t <= max;
            normal = hit ? (origin + dir * t - _c).normalized : Vector3.zero;
            return hit;
        }
    }

    /// <summary>A capsule: a segment grown by its radius.</summary>
    internal sealed class SegmentShape : Shape
    {
        private readonly Vector3 _a, _b;

        internal SegmentShape(Vector3 a, Vector3 b, float r) { _a = a; _b = b; radius = r; }

        internal override Vector3 Closest(Vector3 p) { return ClosestOnSegment(_a, _b, p); }
        internal override Vector3 Center { get { return (_a + _b) * 0.5f; } }

        internal override Bounds Bounds
        {
            get
            {
                Bounds b = new Bounds(_a, Vector3.one * (2f * radius));
                b.Encapsulate(_b - Vector3.one * radius);
                b.Encapsulate(_b + Vector3.one * radius);
                return b;
            }
        }

        internal override bool Ray(Vector3 origin, Vector3 dir, float max, out float t, out Vector3 normal)
        {
            t = float.MaxValue;
            normal = Vector3.zero;
            if ((origin - Closest(origin)).magnitude <= radius) {
                return false;
            }
            float ts;
            if (RaySphere(_a, radius, origin, dir, out ts)) {
                t = Math.Min(t, ts);
            }
            if (RaySphere(_b, radius, origin, dir, out ts)) {
                t = Math.Min(t, ts);
            }
            Vector3 axis = _b - _a;
            float length = axis.magnitude;
            if (length > 1e-6f) {
                Vector3 u = axis / length, w = origin - _a;
                Vector3 dp = dir - u * Vector3.Dot(dir, u), wp = w - u * Vector3.Dot(w, u);
                float qa = dp.sqrMagnitude, qb = Vector3.Dot(wp, dp), qc = wp.sqrMagnitude - radius * radius;
                float disc = qb * qb - qa * qc;
                if (qa > 1e-12f && disc >= 0f) {
                    ts = (-qb - (float)Math.Sqrt(disc)) / qa;
                    float s = Vector3.Dot(w + dir * ts, u);
                    if (ts >= 0f && s >= 0f && s <= length) {
                        t = Math.Min(t, ts);
                    }
                }
            }
            if (t > max) {
                return false;
            }
            Vector3 p = origin + dir * t;
            normal = (p - Closest(p)).normalized;
            return true;
        }
    }

    /// <summary>An oriented box: centre, three unit axes and half sizes along them.</summary>
    internal sealed class BoxShape : Shape
    {
        private readonly Vector3 _c;
        private readonly Vector3[] _axes;
        private readonly float[] _half;

        internal BoxShape(Vector3 c, Vector3[] axes, float[] half) { _c = c; _axes = axes; _half = half; }

        internal override Vector3 Center { get { return _c; } }

        internal override Vector3 Closest(Vector3 p)
        {
            Vector3 rel = p - _c, result = _c;
            for (int i = 0; i < 3; i++) {
                result += _axes[i] * Mathf.Clamp(Vector3.Dot(rel, _axes[i]), -_half[i], _half[i]);
            }
            return result;
        }

        internal override Bounds Bounds
        {
            get
            {
                Vector3 e = Vector3.zero;
                for (int i = 0; i < 3; i++) {
                    Vector3 a = _axes[i] * _half[i];
                    e += new Vector3(Math.Abs(a.x), Math.Abs(a.y), Math.Abs(a.z));
                }
                return new Bounds(_c, e * 2f);
            }
        }

        internal override bool Ray(Vector3 origin, Vector3 dir, float max, out float t, out Vector3 normal)
        {
            t = 0f;
            normal = Vector3.zero;
            Vector3 rel = origin - _c;
            float tmin = float.MinValue, tmax = float.MaxValue;
            for (int i = 0; i < 3; i++) {
                float e = Vector3.Dot(rel, _axes[i]), f = Vector3.Dot(dir, _axes[i]);
                if (Math.Abs(f) < 1e-9f) {
                    if (Math.Abs(e) > _half[i]) {
                        return false;
                    }
                    continue;
                }
                float t1 = (-_half[i] - e) / f, t2 = (_half[i] - e) / f;
                if (t1 > t2) {
                    float swap = t1;
                    t1 = t2;
                    t2 = swap;
                }
                if (t1 > tmin) {
                    tmin = t1;
                    normal = f > 0f ? -_axes[i] : _axes[i];
                }
                tmax = Math.Min(tmax, t2);
                if (tmin > tmax) {
                    return false;
                }
            }
            t = tmin;
            return tmin >= 0f && tmin <= max;
        }
    }

    /// <summary>One triangle of a mesh.</summary>
    internal sealed class TriangleShape : Shape
    {
        private readonly Vector3 _a, _b, _c;

        internal TriangleShape(Vector3 a, Vector3 b, Vector3 c) { _a = a; _b = b; _c = c; }

        internal override Vector3 Center { get { return (_a + _b + _c) / 3f; } }

        internal override Bounds Bounds
        {
            get
            {
                Bounds b = new Bounds(_a, Vector3.zero);
                b.Encapsulate(_b);
                b.Encapsulate(_c);
                return b;
            }
        }

        internal override Vector3 Closest(Vector3 p)
        {
            // Regions of the triangle: the three corners, the three edges, or the face.
            Vector3 ab = _b - _a, ac = _c - _a, ap = p - _a;
            float d1 = Vector3.Dot(ab, ap), d2 = Vector3.Dot(ac, ap);
            if (d1 <= 0f && d2 <= 0f) {
                return _a;
            }
            Vector3 bp = p - _b;
            float d3 = Vector3.Dot(ab, bp), d4 = Vector3.Dot(ac, bp);
            if (d3 >= 0f && d4 <= d3) {
                return _b;
            }
            float vc = d1 * d4 - d3 * d2;
            if (vc <= 0f && d1 >= 0f && d3 <= 0f) {
                return _a + ab * (d1 / (d1 - d3));
            }
            Vector3 cp = p - _c;
            float d5 = Vector3.Dot(ab, cp), d6 = Vector3.Dot(ac, cp);
            if (d6 >= 0f && d5 <= d6) {
                return _c;
            }
            float vb = d5 * d2 - d1 * d6;
            if (vb <= 0f && d2 >= 0f && d6 <= 0f) {
                return _a + ac * (d2 / (d2 - d6));
            }
            float va = d3 * d6 - d5 * d4;
            if (va <= 0f && (d4 - d3) >= 0f && (d5 - d6) >= 0f) {
                return _b + (_c - _b) * ((d4 - d3) / ((d4 - d3) + (d5 - d6)));
            }
            float denom = 1f / (va + vb + vc);
            return _a + ab * (vb * denom) + ac * (vc * denom);
        }

        internal override bool Ray(Vector3 origin, Vector3 dir, float max, out float t, out Vector3 normal)
        {
            t = 0f;
            normal = Vector3.zero;
            Vector3 e1 = _b - _a, e2 = _c - _a;
            Vector3 p = Vector3.Cross(dir, e2);
            float det = Vector3.Dot(e1, p);
            if (Math.Abs(det) < 1e-12f) {
                return false;
            }
            float inv = 1f / det;
            Vector3 s = origin - _a;
            float u = Vector3.Dot(s, p) * inv;
            if (u < 0f || u > 1f) {
                return false;
            }
            Vector3 q = Vector3.Cross(s, e1);
            float v = Vector3.Dot(dir, q) * inv;
            if (v < 0f || u + v > 1f) {
                return false;
            }
            t = Vector3.Dot(e2, q) * inv;
            normal = Vector3.Cross(e1, e2).normalized;
            if (Vector3.Dot(normal, dir) > 0f) {
                normal = -normal;
            }
            return t >= 0f && t <= max;
        }
    }

    /// <summary>A mesh: its triangles in world space, each a part of its own.</summary>
    internal sealed class MeshShape : Shape
    {
        private readonly TriangleShape[] _triangles;
        private readonly Bounds _bounds;

        internal MeshShape(TriangleShape[] triangles, Bounds bounds) { _triangles = triangles; _bounds = bounds; }

        internal override int Count { get { return _triangles.Length; } }
        internal override Shape Part(int index) { return _triangles[index]; }
        internal override Vector3 Center { get { return _bounds.center; } }
        internal override Bounds Bounds { get { return _bounds; } }

        internal override Vector3 Closest(Vector3 p)
        {
            Vector3 best = _bounds.center;
            float bestDist = float.MaxValue;
            foreach (TriangleShape tri in _triangles) {
                Vector3 q = tri.Closest(p);
                float d = (q - p).sqrMagnitude;
                if (d < bestDist) {
                    bestDist = d;
                    best = q;
                }
            }
            return best;
        }

        internal override bool Ray(Vector3 origin, Vector3 dir, float max, out float t, out Vector3 normal)
        {
            int index;
            return RayTriangles(origin, dir, max, out t, out normal, out index);
        }

        internal bool RayTriangles(Vector3 origin, Vector3 dir, float max, out float t, out Vector3 normal, out int index)
        {
            t = max;
            normal = Vector3.zero;
            index = -1;
            for (int i = 0; i < _triangles.Length; i++) {
                float ti;
                Vector3 ni;
                if (_triangles[i].Ray(origin, dir, t, out ti, out ni) && (index < 0 || ti < t)) {
                    t = ti;
                    normal = ni;
                    index = i;
                }
            }
            return index >= 0;
        }
    }
    #endregion
}
