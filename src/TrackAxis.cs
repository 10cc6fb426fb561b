/// <summary>
/// Tracking axis
/// </summary>
public enum TrackAxis
{
    /// <summary>
    /// The two-letter values combine two axes.
    /// </summary>
    X,
    Y,
    Z,
    XY,
    YZ,
    XZ
}
