/*
 * A graph node that marks a jump to a target node, with a jump height and a landing-zone size. Its
 * gizmos draw a small circle around the point, and the unselected gizmo also sketches the jump
 * arc.
 */
using UnityEngine;

public class AIJumpPoint : AINode {
	[SerializeField]
	private AINode _target;
	[SerializeField]
	private float _jumpHeight = 5f;
	[SerializeField]
	private float _landingZone = 2f;

	public float JumpHeight {
		get {
			return _jumpHeight;
		}
	}

	public AINode Target {
		get {
			return _target;
		}
	}

	public float LandingZone {
		get {
			return _landingZone;
		}
	}

	protected override void OnAwaken() {
	}

	/// <summary>
	/// Draws a white circle of radius 0.5 on the horizontal plane from straight segments, each
	/// spanning 360/14, about 25.7 degrees.
	/// </summary>
	protected override void OnDrawGizmosSelected() {
		const float angleStepCount = 14f;

		Color color = Gizmos.color;
		Gizmos.color = Color.white;

		Transform thisTransform = transform;
		Vector3 thisPosition = thisTransform.position;

		float radius = 0.5f;
		Vector3 v0 = new Vector3(radius, 0f, 0f);

		float angleStep = (360f / angleStepCount);
		float angleStepRad = angleStep * Mathf.Deg2Rad;
		
		Vector3 v1 = v0;
		Vector3 v0Prev = v1;

		for (int i = 1; i < angleStep; i++) {
			v1.x = Mathf.Cos(angleStepRad * i) * radius;
			v1.z = Mathf.Sin(angleStepRad * i) * radius;

			Gizmos.DrawLine(thisPosition + v0Prev, thisPosition + v1);

			v0Prev = v1;
		}

		Gizmos.color = color;
	}

	protected override void OnDrawGizmos() {
		base.OnDrawGizmos();

		const float angleStepCount = 14f;

		Color color = Gizmos.color;
		Gizmos.color = Color.red;

		Transform thisTransform = transform;
		Vector3 thisPosition = thisTransform.position;

		float radius = 0.5f;
		Vector3 v0 = new Vector3(radius, 0f, 0f);

		float angleStep = (360f / angleStepCount);
		float angleStepRad = angleStep * Mathf.Deg2Rad;
		
		Vector3 v1 = v0;
		Vector3 v0Prev = v1;

		for (int i = 1; i < angleStep; i++) {
			v1.x = Mathf.Cos(angleStepRad * i) * radius;
			v1.z = Mathf.Sin(angleStepRad * i) * radius;

			Gizmos.DrawLine(thisPosition + v0Prev, thisPosition + v1);

			v0Prev = v1;
		}

		// The jump is sketched as two straight lines through a point halfway to the target, raised
		// jumpHeight above this node. For example, a node at y 0 with the default height of 5
		// peaks at y 5.
		if (_target != null) {
			Vector3 middle = Vector3.Lerp(thisTransform.position, _target.position, 0.5f);
			middle.y = thisTransform.position.y + _jumpHeight;

			Gizmos.DrawLine(thisTransform.position, middle);
			Gizmos.DrawLine(middle, _target.position);
		}

		Gizmos.color = color;
	}
}
