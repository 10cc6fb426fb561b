// Stands in for the Unity engine: colliders, meshes, collisions (bare declarations; the physics part fills them).
namespace UnityEngine
{
    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }
        public Rigidbody attachedRigidbody { get { return null; } }
        public Bounds bounds { get { return new Bounds(); } }
        public Vector3 ClosestPointOnBounds(Vector3 position) { return position; }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;
    }

    public class SphereCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
    }

    public class CapsuleCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
        public float height { get; set; } = 2f;
    }

    public class CharacterController : Collider { }

    public class Mesh : Object
    {
        public int[] triangles { get; set; }
        public Vector3[] vertices { get; set; }
    }

    public class MeshCollider : Collider
    {
        public Mesh sharedMesh { get; set; }
    }

    public class ControllerColliderHit
    {
        public Collider collider { get; internal set; }
        public Vector3 moveDirection { get; internal set; }
        public Vector3 normal { get; internal set; }
        public Vector3 point { get; internal set; }
    }

    public struct ContactPoint
    {
        public Vector3 normal { get; internal set; }
        public Collider otherCollider { get; internal set; }
        public Vector3 point { get; internal set; }
    }

    public class Collision
    {
        public ContactPoint[] contacts { get; internal set; }
    }
}
