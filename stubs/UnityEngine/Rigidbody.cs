// Stands in for the Unity engine: Rigidbody (bare declarations; the physics part fills them).
namespace UnityEngine
{
    public class Rigidbody : Component
    {
        public Vector3 position { get { return transform.position; } set { transform.position = value; } }
        public Vector3 velocity { get; set; }
        public Vector3 centerOfMass { get; set; }
        public bool detectCollisions { get; set; } = true;
        public bool freezeRotation { get; set; }
        public bool isKinematic { get; set; }
        public bool useGravity { get; set; } = true;
        public void AddForce(Vector3 force) { }
        public void AddForceAtPosition(Vector3 force, Vector3 position) { }
        public void AddForceAtPosition(Vector3 force, Vector3 position, ForceMode mode) { }
        public void AddTorque(float x, float y, float z) { }
        public void Sleep() { }
        public void WakeUp() { }
    }
}
