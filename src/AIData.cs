using System;

/// <summary>
/// Base of the serialized per-state data classes (such as HomeOwner's state Data classes).
/// </summary>
[Serializable]
public class AIData : IAIData
{
}
