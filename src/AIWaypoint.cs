using UnityEngine;	//	for Vector3 & MonoBehavior

/// <summary>
/// Represents a destination in a world map; usually to communicate an
/// NPC or Agent has arrived at their destination.  Holds index numbers
/// to manage path plans when executed by the "AIPath" library
/// </summary>
public class AIWaypoint : AINode
{
    /// <summary>
    /// The radius of the circle drawn around the waypoint, in world units. The default is 0.5.
    /// </summary>
    [SerializeField]        //  <-- allows this field to be edited in the
    //  unity inspector
    private float _radius = 0.5f;

    public float Radius
    {
        get { return _radius; }
        set { _radius = value; }
    }

    /// <summary>
    /// Override hook called when the node awakens
    /// </summary>
    protected override void OnAwaken()
    {
    }

    /// <summary>
    /// Override method to Draw indicators for development mode when
    /// the node is selected
    /// </summary>
    protected override void OnDrawGizmosSelected()
    {
        Color prev = Gizmos.color;

        Gizmos.color = Color.white;

        Transform t = transform;
        // A selected waypoint draws its circle in white. The unselected draw below uses green.
        AIHelper.DrawGizmoCircleY(t.position, _radius, 16);

        Gizmos.color = prev;
    }

    /// <summary>
    /// Override method to Draw indicators for development mode
    /// </summary>
    protected override void OnDrawGizmos()
    {
        // Edge markers are drawn first and the radius circle after them. The previous gizmo colour
        // is restored at the end.
        base.OnDrawGizmos();

        Color prev = Gizmos.color;

        Gizmos.color = Color.green;

        Transform t = transform;
        AIHelper.DrawGizmoCircleY(t.position, _radius, 16);

        Gizmos.color = prev;
    }
}
