// Stands in for the Unity engine: NavMeshAgent and NavMeshHit (bare declarations; the physics part fills them).
namespace UnityEngine
{
    public struct NavMeshHit
    {
        public float distance { get; set; }
        public int mask { get; set; }
        public Vector3 normal { get; set; }
        public Vector3 position { get; set; }
    }

    public class NavMeshAgent : Behaviour
    {
        public bool Raycast(Vector3 targetPosition, out NavMeshHit hit) { hit = new NavMeshHit(); return false; }
    }
}
