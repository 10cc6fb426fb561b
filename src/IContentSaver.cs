/// <summary>
/// Interface for content
/// </summary>
public interface IContentSaver
{
    /// <summary>
    /// Return true to write data
    /// Return false to write data-less node
    /// </summary>
    bool willSaveData
    {
        // When false, Save still writes a node for the object, but with no data.
        get;
    }


    /// <summary>
    /// Save to xml
    /// </summary>
    /// <param name="writer"></param>
    void Save(ContentWriter writer);
}
