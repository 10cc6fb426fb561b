/// <summary>
/// Character update methods
/// </summary>
public enum CharacterUpdateMethods
{
    /// <summary>
    /// Selects which update loop drives the character; User means the caller drives it.
    /// </summary>
    Normal,
    Fixed,
    User
}
