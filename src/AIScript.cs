using UnityEngine;

/// <summary>
/// AIScripts are meant to be assigned to AIControllers. Allows them
/// to perform different actions based on if a Patrol Point is activated.
/// </summary>
public abstract class AIScript : MonoBehaviour
{
    /// <summary>
    /// Hooks are protected, so only subclasses override or call them; each receives the controller
    /// it acts on.
    /// </summary>
    protected abstract void OnInit(AIController controller);
    protected abstract void OnUpdate(AIController controller);
    protected abstract void OnTargetReached(AIController controller, IAITransform point);
    protected abstract void OnGoalReached(AIController controller, AIGoal goal);
}
