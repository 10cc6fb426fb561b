using UnityEngine;

/// <summary>
/// Callback that receives the AIGroup raising the event.
/// </summary>
public delegate void AIGroupHandler(AIGroup grp);

/// <summary>
/// A group of AI
/// </summary>
public class AIGroup
{
}
