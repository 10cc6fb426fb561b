/// <summary>
/// Interface for FSM transition
/// </summary>
public interface IFTransition
{
    /// <summary>
    /// Evaluate transition
    /// </summary>
    /// <param name="aiObj"></param>
    /// <returns></returns>
    FTransitionResults Evaluate(IFClientObject aiObj);


    /// <summary>
    /// Callback to do when transition is going to activated
    /// </summary>
    void DoEnter(IFClientObject obj);


    /// <summary>
    /// Callback to do when transition is executing
    /// </summary>
    /// <param name="obj"></param>
    void DoUpdate(IFClientObject obj);


    /// <summary>
    /// Callback to do when transition ends
    /// </summary>
    void DoExit(IFClientObject obj);
}
