// Stands in for the Unity engine: NavMeshAgent and NavMeshHit. No navigation mesh is baked here, so
// nothing along the mesh ever blocks the agent's ray.
namespace UnityEngine
{
    public struct NavMeshHit
    {
        public Vector3 position { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }
        public int mask { get; set; }
    }

    public class NavMeshAgent : Behaviour
    {
        /// <summary>Traces from the agent towards the target; false (unblocked), with the hit at the target.</summary>
        public bool Raycast(Vector3 targetPosition, out NavMeshHit hit)
        {
            hit = new NavMeshHit {
                position = targetPosition,
                distance = Vector3.Distance(transform.position, targetPosition)
            };
            return false;
        }
    }
}
