/// <summary>
/// Transition direction
/// </summary>
public enum TransitionDirection
{
    /// <summary>
    /// Signed values, so In and Out can be used as a direction multiplier.
    /// </summary>
    In = -1,
    Out = 1
}
