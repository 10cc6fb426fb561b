/// <summary>
/// Patrol methods
/// </summary>
public enum PatrolMethod
{
    /// <summary>
    /// PingPong reverses at the ends, while Loop wraps back to the first point.
    /// </summary>
    PingPong,
    Loop
}
