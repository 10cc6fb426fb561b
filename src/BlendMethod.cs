/// <summary>
/// Methods for blending
/// </summary>
public enum BlendMethod
{
    /// <summary>
    /// Selects the interpolation curve used for blending; Step has no in-between values.
    /// </summary>
    EaseIn,
    EaseOut,
    Linear,
    Step,
    Cosine,
    SmoothStep,
    Acceleration,
    Deceleration
}
