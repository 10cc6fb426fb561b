/// <summary>
/// State interface
/// </summary>
public interface IFState
{
    /// <summary>
    /// Prepare state
    /// </summary>
    void Prepare();


    /// <summary>
    /// Start state
    /// </summary>
    /// <param name="obj"></param>
    void Begin(IFClientObject obj);


    /// <summary>
    /// Execute state
    /// </summary>
    /// <param name="obj"></param>
    void Update(IFClientObject obj);


    /// <summary>
    /// End state
    /// </summary>
    /// <param name="obj"></param>
    void End(IFClientObject obj);
}
