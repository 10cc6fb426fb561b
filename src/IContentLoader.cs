/// <summary>
/// Content loader interface
/// </summary>
public interface IContentLoader
{
    /// <summary>
    /// Load from group
    /// </summary>
    /// <param name="grp"></param>
    void Load(ContentReader.Group grp);
}
