/*
 * Holds settings for detecting a target inside a view cone, set by angle and distance, and inside
 * a radius. It draws both as editor gizmos relative to the object's transform.
 */
using UnityEngine;

public class AITargetDetector : MonoBehaviour {
	[SerializeField]
	private Transform _target;

	[SerializeField]
	private bool _detectAngle = true;
	[SerializeField]
	private float _angle = 90f;
	[SerializeField]
	private float _distance = 3f;

	[SerializeField]
	private bool _detectRadius = true;
	[SerializeField]
	private float _radius = 0.5f;


	public Transform target {
		get {
			return _target;
		}
		set {
			_target = value;
		}
	}

	public bool isDetectAngle {
		get {
			return _detectAngle;
		}
		set {
			_detectAngle = value;
		}
	}

	public float distance {
		get {
			return _distance;
		}
		set {
			_distance = value;
		}
	}

	public float angle {
		get {
			return _angle;
		}
		set {
			_angle = value;
		}
	}

	public bool isDetectRadius {
		get {
			return _detectRadius;
		}
		set {
			_detectRadius = value;
		}
	}

	public float radius {
		get {
			return _radius;
		}
		set {
			_radius = value;
		}
	}


	private void Start() {
	}

	private void Update() {
	}


	private void OnDrawGizmos() {
		const float angleStepCount = 36f;

		// Fetched once into a local variable that hides the component property.
		Transform transform = this.transform;

		if (_detectAngle) {
			float halfAngle = _angle * 0.5f * Mathf.Deg2Rad;
			
			// The cone edges lie at plus and minus half the angle from local forward. With angle
			// 90 and distance 3, the edges end near (2.12, 0, 2.12) and (-2.12, 0, 2.12) in local
			// space.
			Vector3 v0 = new Vector3(Mathf.Sin(halfAngle) * _distance, 0f, Mathf.Cos(halfAngle) * _distance);
			Gizmos.DrawLine(transform.position, transform.TransformDirection(v0) + transform.position);

			v0.x = -v0.x;
			Gizmos.DrawLine(transform.position, transform.TransformDirection(v0) + transform.position);

			// The arc sweeps from the right edge to the left in 36 equal steps, which is 2.5
			// degrees each at angle 90. An angle of 1 degree or less draws only the two edges.
			if (_angle > 1f) {
				float angleStep = (_angle / angleStepCount);
				Vector3 v1 = new Vector3(Mathf.Sin(halfAngle) * _distance, 0f, Mathf.Cos(halfAngle) * _distance);
				Vector3 vPrev = v1;

				for (int i = 1; i <= angleStepCount; i++) {
					float angleStepRad = angleStep * i * Mathf.Deg2Rad;
					v1.z = Mathf.Cos(halfAngle - angleStepRad) * _distance;
					v1.x = Mathf.Sin(halfAngle - angleStepRad) * _distance;

					// Arc points are passed through TransformDirection, as the edge rays are.
					Gizmos.DrawLine(transform.position + transform.TransformDirection(vPrev), transform.position + transform.TransformDirection(v1));

					vPrev = v1;
				}
			}
		}

		if (_detectRadius) {
			AIHelper.DrawGizmoCircleY(transform.position, _radius, 36);
		}
	}
}
