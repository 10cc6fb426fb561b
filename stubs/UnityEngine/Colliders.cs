// Stands in for the Unity engine: colliders (box, sphere, capsule, mesh, CharacterController), Mesh,
// and the Collision, ContactPoint and ControllerColliderHit the engine hands to scripts.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Collider : Component
    {
        private bool _enabled = true;

        public bool enabled { get { return _enabled; } set { _enabled = value; } }
        public bool isTrigger { get; set; }

        /// <summary>The Rigidbody on this object or the nearest parent that has one.</summary>
        public Rigidbody attachedRigidbody
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent) {
                    Rigidbody body = t.GetComponent<Rigidbody>();
                    if (body) {
                        return body;
                    }
                }
                return null;
            }
        }

        /// <summary>The world-space axis-aligned box around the collider.</summary>
        public Bounds bounds
        {
            get
            {
                Shape shape = GetShape();
                return shape != null ? shape.Bounds : new Bounds(transform.position, Vector3.zero);
            }
        }

        public Vector3 ClosestPointOnBounds(Vector3 position) { return bounds.ClosestPoint(position); }

        /// <summary>The collider in world space, through its transform; null when it has no shape.</summary>
        internal virtual Shape GetShape() { return null; }

        internal bool Cast(Vector3 origin, Vector3 dir, float radius, float distance, out RaycastHit hit)
        {
            hit = new RaycastHit { _collider = this, _triangleIndex = -1 };
            Shape shape = GetShape();
            if (shape == null || float.IsNaN(distance)) {
                return false;
            }
            float best = distance;
            bool found = false;
            for (int i = 0; i < shape.Count; i++) {
                Shape part = shape.Part(i);
                float t;
                Vector3 point, normal;
                bool touched;
                if (radius > 0f) {
                    touched = part.SphereSweep(origin, dir, radius, best, out t, out point, out normal);
                } else {
                    touched = part.Ray(origin, dir, best, out t, out normal);
                    point = origin + dir * t;
                }
                if (touched && t <= best) {
                    best = t;
                    found = true;
                    hit._point = point;
                    hit._normal = normal;
                    hit._distance = t;
                    hit._triangleIndex = shape is MeshShape ? i : -1;
                }
            }
            return found;
        }

        /// <summary>A capsule along the local Y axis, scaled as Unity scales one.</summary>
        internal static Shape Capsule(Transform t, Vector3 center, float radius, float height)
        {
            Vector3 scale = t.lossyScale;
            Vector3 c = t.TransformPoint(center), up = t.rotation * Vector3.up;
            float r = radius * Math.Max(Math.Abs(scale.x), Math.Abs(scale.z));
            float half = Math.Max(0f, height * Math.Abs(scale.y) * 0.5f - r);
            return new SegmentShape(c - up * half, c + up * half, r);
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;

        internal override Shape GetShape()
        {
            Transform t = transform;
            Quaternion rotation = t.rotation;
            Vector3 scale = t.lossyScale;
            Vector3 s = size;
            return new BoxShape(t.TransformPoint(center),
                new[] { rotation * Vector3.right, rotation * Vector3.up, rotation * Vector3.forward },
                new[] { Math.Abs(s.x * scale.x) * 0.5f, Math.Abs(s.y * scale.y) * 0.5f, Math.Abs(s.z * scale.z) * 0.5f });
        }
    }

    public class SphereCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;

        internal override Shape GetShape()
        {
            Vector3 s = transform.lossyScale;
            float scale = Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z)));
            return new PointShape(transform.TransformPoint(center), radius * scale);
        }
    }

    /// <summary>A capsule along its local Y axis.</summary>
    public class CapsuleCollider : Collider
    {
        /// <summary>
        /// Unity's CapsuleCollider has a direction property that lays the capsule along local X, Y
        /// or Z; this stub has no such property, and GetShape always builds the capsule along local
        /// Y.
        /// </summary>
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
        public float height { get; set; } = 2f;

        internal override Shape GetShape() { return Capsule(transform, center, radius, height); }
    }

    public class Mesh : Object
    {
        /// <summary>
        /// Unity's Mesh.vertices and Mesh.triangles return copies of the mesh data, but these
        /// auto-properties hand back the stored arrays, so writing into an element changes the mesh
        /// itself.
        /// </summary>
        public Vector3[] vertices { get; set; } = new Vector3[0];
        public int[] triangles { get; set; } = new int[0];
    }

    /// <summary>The triangles of its shared mesh, hit from either side.</summary>
    public class MeshCollider : Collider
    {
        public Mesh sharedMesh { get; set; }

        internal override Shape GetShape()
        {
            if (sharedMesh == null || sharedMesh.vertices.Length == 0) {
                return null;
            }
            Transform t = transform;
            Vector3[] local = sharedMesh.vertices;
            Vector3[] world = new Vector3[local.Length];
            Bounds bounds = new Bounds(t.TransformPoint(local[0]), Vector3.zero);
            for (int i = 0; i < local.Length; i++) {
                world[i] = t.TransformPoint(local[i]);
                bounds.Encapsulate(world[i]);
            }
            int[] indices = sharedMesh.triangles;
            TriangleShape[] triangles = new TriangleShape[indices.Length / 3];
            for (int i = 0; i < triangles.Length; i++) {
                triangles[i] = new TriangleShape(world[indices[3 * i]], world[indices[3 * i + 1]], world[indices[3 * i + 2]]);
            }
            return new MeshShape(triangles, bounds);
        }
    }

    [Flags]
    public enum CollisionFlags
    {
        None = 0,
        Sides = 1,
        Above = 2,
        Below = 4
    }

    /// <summary>A capsule collider moved by Move, which stops and slides against solid colliders.</summary>
    public class CharacterController : Collider
    {
        /// <summary>
        /// Unity's CharacterController has settable skinWidth, slopeLimit and stepOffset
        /// properties; this stub fixes the skin at 0.01 and the slope limit at 45 degrees, and has
        /// no step offset.
        /// </summary>
        private const float Skin = 0.01f;
        /// <summary>The cosine of the slope limit (45 degrees): ground at most this steep is walkable.</summary>
        private const float WalkableNormalY = 0.7071f;

        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
        public float height { get; set; } = 2f;

        internal override Shape GetShape() { return Capsule(transform, center, radius, height); }

        /// <summary>
        /// Moves by motion until it meets a solid collider, then slides along it with what is left
        /// (a few times over), but not down walkable ground; sends OnControllerColliderHit for each contact.
        /// </summary>
        public CollisionFlags Move(Vector3 motion)
        {
            Transform t = transform;
            CollisionFlags flags = CollisionFlags.None;
            List<ControllerColliderHit> hits = new List<ControllerColliderHit>();
            List<Collider> solids = Physics.Solids(Physics.LiveColliders(), c => c == this);
            Vector3 remaining = motion;
            for (int pass = 0; pass < 4 && remaining.sqrMagnitude > 1e-12f; pass++) {
                float length = remaining.magnitude;
                Vector3 dir = remaining / length, from = t.position;
                Collider other;
                Vector3 point, normal;
                float travelled = Physics.Sweep(d => { t.position = from + dir * d; return GetShape(); },
                                                solids, dir, length, Skin, out other, out point, out normal);
                t.position = from + dir * travelled;
                if (other == null) {
                    break;
                }
                hits.Add(new ControllerColliderHit(other, point, normal, motion));
                flags |= normal.y > 0.01f ? CollisionFlags.Below : normal.y < -0.01f ? CollisionFlags.Above : CollisionFlags.Sides;
                Vector3 rest = remaining - dir * travelled;
                if (normal.y >= WalkableNormalY && rest.y < 0f) {
                    rest.y = 0f;
                }
                remaining = rest - normal * Vector3.Dot(rest, normal);
            }
            foreach (ControllerColliderHit hit in hits) {
                gameObject.SendEngineMessage("OnControllerColliderHit", hit);
            }
            return flags;
        }
    }

    public class ControllerColliderHit
    {
        internal ControllerColliderHit(Collider collider, Vector3 point, Vector3 normal, Vector3 motion)
        {
            this.collider = collider;
            this.point = point;
            this.normal = normal;
            moveDirection = motion.normalized;
        }

        public Collider collider { get; private set; }
        public Vector3 point { get; private set; }
        public Vector3 normal { get; private set; }
        public Vector3 moveDirection { get; private set; }
    }

    public struct ContactPoint
    {
        internal ContactPoint(Vector3 point, Vector3 normal, Collider thisCollider, Collider otherCollider) : this()
        {
            this.point = point;
            this.normal = normal;
            this.thisCollider = thisCollider;
            this.otherCollider = otherCollider;
        }

        public Vector3 point { get; private set; }
        /// <summary>Points from the other collider towards this one.</summary>
        public Vector3 normal { get; private set; }
        public Collider thisCollider { get; private set; }
        public Collider otherCollider { get; private set; }
    }

    /// <summary>What OnCollisionEnter receives: the other collider and the contact.</summary>
    public class Collision
    {
        /// <summary>
        /// Unity's Collision also carries relativeVelocity, rigidbody, gameObject and transform,
        /// and it can hold several contact points; this stub has only the other collider and a
        /// single contact.
        /// </summary>
        internal Collision(Collider self, Collider other, Vector3 point, Vector3 normal)
        {
            collider = other;
            contacts = new[] { new ContactPoint(point, normal, self, other) };
        }

        public ContactPoint[] contacts { get; private set; }
        public Collider collider { get; private set; }
    }
}
