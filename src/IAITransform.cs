using UnityEngine;

/// <summary>
/// Transform interface for AI
/// </summary>
public interface IAITransform
{
    /// <summary>
    /// Position
    /// </summary>
    Vector3 position
    {
        // Only a read-only world position is required of an implementer.
        get;
    }
}
