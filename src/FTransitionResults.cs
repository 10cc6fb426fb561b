/// <summary>
/// FSM transition result
/// </summary>
public enum FTransitionResults
{
    /// <summary>
    /// Undetermined means the transition does not fire on this evaluation.
    /// </summary>
    Activate,
    Undetermined
}
