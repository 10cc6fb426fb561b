using UnityEngine;	//	for mostly Vector3

/// <summary>
/// Represents a point in world map the AI can interactive with routines for.  One of the tools
/// used to create level designs your AI will patrol
/// </summary>
public class AIPatrolPoint : AINode
{
    protected override void OnAwaken()
	{
	}
	
	protected override void OnDrawGizmos()
	{
		Color prev = Gizmos.color;
		Gizmos.color = Color.blue;
		
		AIHelper.DrawGizmoCylinderY(transform.position, 1.0f, 2.0f, 16);
		
		// Restore the previous colour before the base class draws the edge markers.
		Gizmos.color = prev;
		base.OnDrawGizmos();
	}
}
