using UnityEngine;

/// <summary>
/// Callback that receives the AIController raising the event.
/// </summary>
public delegate void AIControllerHandler(AIController controller);
