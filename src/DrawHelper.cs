/*
 * Draws a circle of gizmo lines in the plane facing forward, swapping Gizmos.matrix for a
 * translate-rotate matrix and restoring it afterwards.
 */
using UnityEngine;

public static class DrawHelper
{
	public static void DrawGizmoCircle(Vector3 center, Vector3 forward, float radius, int segments)
	{
		Quaternion orientation = Quaternion.LookRotation(forward);
		Matrix4x4 oldMatrix = Gizmos.matrix;
		Gizmos.matrix = Matrix4x4.TRS(center, orientation, Vector3.one);
		
		float segmentWidth = 360f / segments;
		float segmentRadians = segmentWidth * Mathf.Deg2Rad;
		
		Vector3 pos, lastPos;
		pos = new Vector3();
		pos.x = Mathf.Sin(segmentRadians * 0) * radius;
		pos.y = Mathf.Cos(segmentRadians * 0) * radius;
		lastPos = pos;
		// Looping through i == segments closes the circle at 360 degrees; with 4 segments the
		// lines run from (0,r) to (r,0) and on round.
		for( int i = 1; i <= segments; ++i )
		{
			pos.x = Mathf.Sin(segmentRadians * i) * radius;
			pos.y = Mathf.Cos(segmentRadians * i) * radius;
			
			Gizmos.DrawLine(lastPos, pos);
			
			lastPos = pos;
		}
		
		Gizmos.matrix = oldMatrix;
	}
}
