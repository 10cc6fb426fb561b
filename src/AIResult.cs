/// <summary>
/// AI operation result
/// </summary>
public enum AIResult
{
    /// <summary>
    /// Error is the only negative value, so a result below zero marks an error.
    /// </summary>
    Error = -1,
    Failed = 0,
    Ready = 1,
    Success = 2,
    Running = 3,
    Finished = 4,
}
