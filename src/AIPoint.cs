using UnityEngine;

/// <summary>
/// A plain position holder with no Transform, for points that need no scene object.
/// </summary>
public class AIPoint : IAITransform
{
    private Vector3 _position;

    // Constructors
    public AIPoint() { }

    public AIPoint(Vector3 position)
    {
        _position = position;
    }

    /// <summary>
    /// Gets/sets the world position of this node
    /// </summary>
    public Vector3 position
    {
        get { return _position; }
        set { _position = value; }
    }
}
