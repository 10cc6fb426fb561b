/// <summary>
/// Location method
/// </summary>
public enum LocationMethod
{
    /// <summary>
    /// Percentage is relative to the screen size, while Pixels is an absolute position.
    /// </summary>
    Percentage,
    Pixels
}
