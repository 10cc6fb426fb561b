/// <summary>
/// Interface for FSM clients
/// </summary>
public interface IFClientObject
{
    /// <summary>
    /// Current state
    /// </summary>
    IFState CurrentState
    {
        // Read-only here; states change only through SetState.
        get;
    }


    /// <summary>
    /// Set new state
    /// </summary>
    /// <param name="state"></param>
    void SetState(IFState state);
}
