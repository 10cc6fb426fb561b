using UnityEngine;	//	for Vector3 & MonoBehavior

/// <summary>
/// Represents a position in world space, but allows for informational tracking
/// without the need of visual representation.  Typically used in scripting
/// to allow an arbitrary point-of-interest to be broadcast in world space
/// </summary>
public class AIFollowPoint : IAITransform
{
	public Transform _transform;
	
	public AIFollowPoint(Transform transform)
	{
		_transform = transform;
	}
	
	   /// <summary>
    /// Gets the world position of this node
    /// </summary>
    public Vector3 position
    {
        // The Transform is read on every access, so the point follows the object as it moves. This
        // fails if the Transform is null or destroyed.
        get { return _transform.position; }
    }
}
