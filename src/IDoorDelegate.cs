/// <summary>
/// Interface for door
/// </summary>
public interface IDoorDelegate
{
    /// <summary>
    /// Open door
    /// </summary>
    void Open();


    /// <summary>
    /// Close door
    /// </summary>
    void Close();
}
