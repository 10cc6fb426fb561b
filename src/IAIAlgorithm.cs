/// <summary>
/// AI algorithm interface
/// </summary>
public interface IAIAlgorithm
{
    /// <summary>
    /// Get the optimal path
    /// </summary>
    /// <param name="start"></param>
    /// <param name="target"></param>
    /// <param name="path"></param>
    /// <returns></returns>
    bool GetPath(AINode start, AINode target, ref AIPath path);


    /// <summary>
    /// Get the optimal path with specified length
    /// </summary>
    /// <param name="start"></param>
    /// <param name="target"></param>
    /// <param name="length"></param>
    /// <param name="path"></param>
    /// <returns></returns>
    bool GetPath(AINode start, AINode target, int length, ref AIPath path);


    /// <summary>
    /// Refresh the algorithm
    /// </summary>
    void Refresh();
}
