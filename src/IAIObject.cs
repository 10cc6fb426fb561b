/// <summary>
/// AI object interface
/// </summary>
public interface IAIObject
{
    /// <summary>
    /// Current state
    /// </summary>
    IAIState CurrentState
    {
        // Read-only here; states change only through SetState.
        get;
    }


    /// <summary>
    /// Set new state
    /// </summary>
    /// <param name="state"></param>
    void SetState(IAIState state);
}
