/// <summary>
/// Interface for index priority queue
/// </summary>
public interface IIndexPriorityQueue
{
    /// <summary>
    /// Whether it is empty
    /// </summary>
    bool IsEmpty
    {
        get;
    }


    /// <summary>
    /// Insert an index
    /// </summary>
    /// <param name="value"></param>
    void Insert(int value);


    /// <summary>
    /// Pop an index
    /// </summary>
    /// <returns></returns>
    int Pop();


    /// <summary>
    /// Clear the queue
    /// </summary>
    void Clear();


    /// <summary>
    /// Reorder up using a new index
    /// </summary>
    void ReorderUp();


    /// <summary>
    /// Reorder down using a new index
    /// </summary>
    void ReorderDown();
}
