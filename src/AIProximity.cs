using System;

/// <summary>
/// AI proximity type
/// </summary>
[Flags]
public enum AIProximity
{
    None = 0,
    NearBy = 1,
    InScope = 2
}
