using System;

/// <summary>
/// Interface for animation delegate
/// </summary>
public interface IAnimationDelegate
{
    /// <summary>
    /// Callback when animation ends
    /// </summary>
    void OnAnimationEnd(String param);
}
