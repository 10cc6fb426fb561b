/// <summary>
/// Content interface
/// </summary>
public interface IContentData : 
    IContentSaver, 
    IContentLoader
{
    /// <summary>
    /// Guid
    /// </summary>
    string guid { get; }
}
