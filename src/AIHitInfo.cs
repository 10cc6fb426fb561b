using UnityEngine;

/// <summary>
/// Hit test info
/// </summary>
public struct AIHitInfo
{
    /// <summary>
    /// Test method
    /// </summary>
    public enum TestMethod
    {
        None,
        NavMeshAgent,
        Physics,
    }

    /// <summary>
    /// Position of the hit
    /// </summary>
    public Vector3 position;

    /// <summary>
    /// Normal of the hit surface
    /// </summary>
    public Vector3 normal;

    /// <summary>
    /// Distance from origin
    /// </summary>
    public float distance;

    /// <summary>
    /// Mask used when testing
    /// </summary>
    public int mask;

    /// <summary>
    /// Method used to test
    /// </summary>
    public TestMethod testMethod;
}
