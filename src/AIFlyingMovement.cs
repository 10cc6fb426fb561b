using System;
using UnityEngine;


/// <summary>
/// Moves a flyer along a graph path by setting rigidbody position directly each fixed step.
/// </summary>
public class AIFlyingMovement : MonoBehaviour {
	public enum InternalState {
		Paused = 0,
		Moving = 1,
		Stopped = 2
	}


	[SerializeField]
	private AIGraph _graph;
	[SerializeField]
	private int _pathSize = 10;
	[SerializeField]
	private float _speed = 1f;
	[SerializeField]
	private float _angularSpeed = 32f;
	[SerializeField]
	private float _maxAcceleration = 4f;
	[SerializeField]
	private Vector3 _destination = Vector3.zero;
	[SerializeField]
	private float _nodeChangeDistance = 1f;
	[SerializeField]
	private float _stoppingDistance = 1f;
	
	private Transform _transform;
	private Rigidbody _rigidbody;

	private AIPath _path;
	private AIPath.Node _currentPathNode;
	private AIPath.Node _nextPathNode;

	private Vector3 _extraMovement = Vector3.zero;
	private Vector3 _velocity = Vector3.zero;
	private Vector3 _acceleration = Vector3.zero;

	private InternalState _currentState = InternalState.Moving;


	public AIGraph graph {
		get {
			return _graph;
		}
	}

	public float speed {
		get {
			return _speed;
		}
		set {
			_speed = value;
		}
	}

	public float angularSpeed {
		get {
			return _angularSpeed;
		}
		set {
			_angularSpeed = value;
		}
	}

	public float maxAcceleration {
		get {
			return _maxAcceleration;
		}
		set {
			_maxAcceleration = value;
		}
	}

	public Vector3 destination {
		get {
			return _destination;
		}
	}

	public float stoppingDistance {
		get {
			return _stoppingDistance;
		}
		set {
			_stoppingDistance = value;
		}
	}

	/// <summary>
	/// With no path this measures straight to the destination, otherwise to the last path node.
	/// </summary>
	public float remainingDistance {
		get {
			if (_path.Count == 0) {
				return Vector3.Distance(_transform.position, _destination);
			}
			else {
				return Vector3.Distance(_transform.position, _path.Last.Point.position);
			}
		}
	}

	public Vector3 velocity {
		get {
			return _velocity;
		}
	}

	public AIPath.Node currentPathNode {
		get {
			return _currentPathNode;
		}
	}


	/// <summary>
	/// The path capacity is fixed here from _pathSize and is reused by every later SetDestination.
	/// </summary>
	private void Awake() {
		_transform = transform;
		_rigidbody = rigidbody;

		_path = new AIPath(_pathSize);
	}

	private void Start() {
		SetDestination(_destination);

		if (_currentState == InternalState.Moving) {
			Resume();
		}
	}

	/// <summary>
	/// Sets the travelling path to the specified 3D world position.
	/// </summary>
	public bool SetDestination(Vector3 destination) {
		_destination = destination;
		_currentPathNode = null;
		_nextPathNode = null;

		_path.Clear();

		if (_graph) {
			if (_graph.GetPath(ref _path, _transform.position, _destination)) {
				UpdatePath();
			}
			else {
				Debug.Log("Didn't make path!");

				return false;
			}
		}

		return true;
	}

	private void UpdatePath() {
		_currentPathNode = _path.First;

		// A single-node path leaves the next node null; the last-node branch then never reads it.
		if (_path.Count > 1) {
			_nextPathNode = _currentPathNode.Next;
		}
	}


	/// <summary>
	/// Offsets the object by the specified 3D vector value, the other 
	/// locomotion related methods must not be used if using this method.
	/// </summary>
	public void Move(Vector3 offset) {
		// Scales by the fixed step, so it is meant to be called from FixedUpdate; offset is per
		// second.
		_rigidbody.position += offset * Time.fixedDeltaTime;
	}

	/// <summary>
	/// Resumes travelling, only needed to call if the movement 
	/// has been paused by the Pause method.
	/// </summary>
	public void Resume() {
		_currentState = InternalState.Moving;
		_velocity = Vector3.zero;
		_acceleration = Vector3.zero;
	}

	/// <summary>
	/// Pauses the movement so the travelling can by resumed.
	/// </summary>
	public void Pause() {
		_currentState = InternalState.Paused;
		_velocity = Vector3.zero;
		_acceleration = Vector3.zero;
	}

	/// <summary>
	/// Stops the movement, but can still resume if needed.
	/// </summary>
	public void Stop() {
		_currentState = InternalState.Stopped;
		_velocity = Vector3.zero;
		_acceleration = Vector3.zero;
	}

	/// <summary>
	/// Checks whether or not is this object is facing the specified target.
	/// </summary>
	public bool IsFacing(Vector3 target) {
		return IsFacing(target, 1f);
	}

	/// <summary>
	/// Checks whether or not is this object is facing the specified target.
	/// </summary>
	public bool IsFacing(Vector3 target, float minAngle) {
		Vector3 from = new Vector3(_transform.position.x, 0f, _transform.position.z);
		Vector3 to = new Vector3(target.x, 0f, target.z);
		Vector3 direction = (to - from).normalized;

		if (Vector3.Angle(_transform.forward, direction) <= minAngle) {
			return true;
		}

		return false;
	}

	/// <summary>
	/// Returns the angle in degrees logically signed to indicate whether the point is to the left
	/// or right of the object, in world space.
	/// </summary>
	public static float RelativeTurnAngle(Transform turn, Vector3 target) {
		Vector3 relative = turn.InverseTransformPoint(target);

		return Mathf.Atan2(relative.x, relative.z) * Mathf.Rad2Deg;
	}

	/// <summary>
	/// Rotates this object to face the specified target with respect to the angularSpeed.
	/// </summary>
	public void Face(Vector3 target) {
		// Turns at most angularSpeed degrees per second, clamped so it never overshoots. Example:
		// 32 deg/s with a 0.02 s step gives 0.64 degrees a step.
		float angle = RelativeTurnAngle(_transform, target);
		float signedAngle = angle < 0f ? -1f : (angle == 0f ? 0f : 1f);
		float limitedAngle = _angularSpeed * signedAngle * Time.fixedDeltaTime;
		
		if (Math.Abs(limitedAngle) > Mathf.Abs(angle)) {
			limitedAngle = angle;
		}

		_transform.rotation *= Quaternion.AngleAxis(limitedAngle, Vector3.up);
	}

	private void UpdateRigidBody() {
		if (_currentPathNode == null) {
			return;
		}

		// The last node uses the stopping distance; any other node switches to the next one once
		// within _nodeChangeDistance.
		if (_currentPathNode == _path.Last) {
			if (Vector3.Distance(_rigidbody.position, _currentPathNode.Point.position) <= _stoppingDistance) {
				_velocity = Vector3.zero;

				return;
			}
		}
		else {
			if (Vector3.Distance(_rigidbody.position, _currentPathNode.Point.position) <= _nodeChangeDistance) {
				_currentPathNode = _nextPathNode;
				_nextPathNode = _currentPathNode.Next;
				_velocity = Vector3.zero;
			}
		}

		// Turns on the spot until within 1 degree of the node in the horizontal plane, with no
		// forward motion meanwhile.
		if (!IsFacing(_currentPathNode.Point.position)) {
			Face(_currentPathNode.Point.position);

			return;
		}

		Vector3 velocity = _velocity;
		Vector3 direction = _currentPathNode.Point.position - _rigidbody.position;

		Debug.DrawRay(_rigidbody.position, direction, Color.red);

		direction.Normalize();
		// The fixed step is applied once, here. Example: speed 1 with 0.02 s adds 0.02 a step.
		_acceleration = direction * _speed * Time.fixedDeltaTime;
		_acceleration += _extraMovement * Time.fixedDeltaTime;

		velocity += _acceleration;

		// Velocity is a per-step displacement and its length is capped at _speed units a second.
		if (velocity.magnitude > _speed * Time.fixedDeltaTime) {
			velocity = velocity.normalized * _speed * Time.fixedDeltaTime;
		}

		Debug.DrawRay(_transform.position, velocity.normalized * 5f);

		_rigidbody.position += velocity;
		_velocity = velocity;
		// Extra movement only lasts one step and is cleared here.
		_extraMovement = Vector3.zero;
	}

	private void UpdateTransform() {
	}

	private void FixedUpdate() {
		if (_path.Count == 0) {
			return;
		}

		if (_currentState == InternalState.Moving) {
			if (_rigidbody) {
				UpdateRigidBody();
			}
			else {
				UpdateTransform();
			}
		}
	}

	private void OnDrawGizmos() {
		Color color = Gizmos.color;
		Matrix4x4 matrix = Gizmos.matrix;

		Gizmos.matrix = Matrix4x4.TRS(_destination, Quaternion.identity, Vector3.one * 0.5f);

		Gizmos.color = Color.white;

		Gizmos.DrawLine(Vector3.right, Vector3.back);
		Gizmos.DrawLine(Vector3.back, Vector3.left);
		Gizmos.DrawLine(Vector3.left, Vector3.forward);
		Gizmos.DrawLine(Vector3.forward, Vector3.right);
		Gizmos.DrawLine(Vector3.zero, Vector3.up);

		Gizmos.matrix = matrix;

		if (Application.isEditor && _path != null && _path.Count > 0) {
			Gizmos.color = Color.red;

			for (AIPath.Node pathNode = _path.First; pathNode != null; pathNode = pathNode.Next) {
				if (pathNode.Next != null) {
					Gizmos.DrawLine(pathNode.Point.position, pathNode.Next.Point.position);
				}
			}
		}

		Gizmos.color = color;
	}
}
