/// <summary>
/// State interface
/// </summary>
public interface IAIState
{
    /// <summary>
    /// Prepare state
    /// </summary>
    void Prepare();
    
    
    /// <summary>
    /// Start state
    /// </summary>
    /// <param name="obj"></param>
    void Begin(IAIObject obj);


    /// <summary>
    /// Execute state
    /// </summary>
    /// <param name="obj"></param>
    void Update(IAIObject obj);


    /// <summary>
    /// End state
    /// </summary>
    /// <param name="obj"></param>
    void End(IAIObject obj);
}
