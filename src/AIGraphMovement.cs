/*
 * Steers a CharacterController-driven agent along a path from an AIGraph. SetDestination asks the
 * graph for a path of limited length, and UpdatePath picks the first node to head for. While the
 * state is Moving, Update turns the agent toward the current node and gives the embedded motor a
 * flat direction. It also advances through the nodes and rebuilds the path when it ends short of
 * the destination. FixedUpdate probes the ground ahead to raise jump events.
 */
using System;
using UnityEngine;


[RequireComponent(typeof(CharacterController))]
public class AIGraphMovement : AIMovement {
	public enum InternalState {
		Paused = 0,
		Moving = 1,
		Stopped = 2
	}


	[SerializeField]
	private AIGraph _graph;
	[SerializeField]
	private Vector3 _destination = Vector3.zero;
	[SerializeField]
	private float _transitionDistance = 1f;
	[SerializeField]
	private float _stoppingDistance = 1f;
	[SerializeField]
	private float _minFacingAngle = 1f;
	[SerializeField]
	private int _maxPathLength = 10;

	[SerializeField]
	private EmbeddedMotor _movement = new EmbeddedMotor();
	[SerializeField]
	private EmbeddedTurner _turning = new EmbeddedTurner();

	private Transform _transform;

	private Vector3 _velocity;
	private Vector3 _acceleration;

	private AIPath _path;
	private AIPath.Node _currentPathNode;
	private AIPath.Node _nextPathNode;

	/// <summary>
	/// Pause and Stop store the current velocity and acceleration here, and Resume restores them.
	/// </summary>
	private Vector3 _prevVelocity;
	private Vector3 _prevAcceleration;

	/// <summary>
	/// Set by Jump and cleared only when the motor reports a handled collider hit. It is copied
	/// into the motor's jump input on each Update.
	/// </summary>
	private bool _isJumping;

	private InternalState _currentState = InternalState.Moving;


	public event AIMovementHandler OnDetectJump;
	public event AIMovementHandler OnJumping;
	public event AIMovementHandler OnLanded;
	public event AIGraphMovementHit HandleControllerColliderHit;


	public AIGraph graph {
		get {
			return _graph;
		}
	}

	public Vector3 destination {
		get {
			return _destination;
		}
	}

	public float transitionDistance {
		get {
			return _transitionDistance;
		}
		set {
			_transitionDistance = value;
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

	public float minFacingAngle {
		get {
			return _minFacingAngle;
		}
		set {
			_minFacingAngle = value;
		}
	}

	public float speed {
		get {
			return _movement.movement.maxForwardSpeed;
		}
		set {
			_movement.movement.maxForwardSpeed = value;
		}
	}

	public float normalizedSpeed {
		get {
			return _movement.normalizedSpeed;
		}
	}

	public float turnSpeed {
		get {
			return _turning.turnSpeed;
		}
		set {
			_turning.turnSpeed = value;
		}
	}

	/// <summary>
	/// Reports the motor's velocity, not the _velocity field that Pause and Resume keep.
	/// </summary>
	public override Vector3 velocity {
		get {
			return _movement.velocity;
		}
	}


    /// <summary>
    /// Creates the path and caches the transform lazily so it works before Awake has run.
    /// </summary>
    public override bool SetDestination(Vector3 destination) {
        _destination = destination;

		if (_path == null) {
			_path = new AIPath(_maxPathLength);
			_transform = transform;
		}

        _currentPathNode = null;
        _nextPathNode = null;

		return UpdatePath(false);
    }

	/// <summary>
	/// Does nothing when the path is missing or empty. It leaves the state unchanged, so an agent
	/// that is still Moving just has no node to steer to.
	/// </summary>
	public void ClearPath() {
		if (_path != null && _path.Count > 0) {
			_path.Clear();

			_currentPathNode = null;
			_nextPathNode = null;
		}
	}

	public override void Face(Vector3 target) {
		_turning.FaceTarget(target, true);
	}

	/// <summary>
	/// Heights are dropped so the direction stays horizontal. While a path node is current,
	/// UpdateMovement replaces this direction on the next Update.
	/// </summary>
	public override void MoveTowards(Vector3 target) {
		_currentState = InternalState.Moving;

		_movement.inputMoveDirection = Vector3.Normalize(AIHelper.FlattenY(target) - AIHelper.FlattenY(_transform.position));
	}

	public override void Stop() {
		_movement.StopMovement();

		_currentState = InternalState.Stopped;
		_prevVelocity = _velocity;
		_prevAcceleration = _acceleration;
		_velocity = Vector3.zero;
		_acceleration = Vector3.zero;
	}


    /// <summary>
    /// With continuePath, one slot of the fixed length is held back for the node being approached.
    /// That node is put back at the front, so a length of 10 asks the graph for 9 nodes and ends
    /// with 10. Returns false when there is no graph or the graph finds no path, and the path is
    /// then left empty.
    /// </summary>
    private bool UpdatePath(bool continuePath) {
		if (_graph == null) {
			return false;
		}

		IAITransform currentNode = null;
		int fixedLength = _path.FixedLength;

		if (continuePath && _currentPathNode != null) {
			fixedLength--;
			currentNode = _currentPathNode.Point;
		}

        _path.Clear();

        if (_graph.GetPath(ref _path, _transform.position, _destination, fixedLength)) {
			if (continuePath && currentNode != null) {
				_path.Insert(0, currentNode);
			}

            _currentPathNode = _path.First;

            if (_path.Count > 1) {
                _nextPathNode = _currentPathNode.Next;

				// If the second node lies within 10 degrees of the current heading, the first node
				// is skipped, so the agent doesn't turn back toward the start node.
				float turnAngleAbsNext = Mathf.Abs(AIHelper.RelativeTurnAngle(_transform, _nextPathNode.Point.position));

 				if (turnAngleAbsNext < 10f) {
					_currentPathNode = _nextPathNode;
					_nextPathNode = _currentPathNode.Next;
				}
				else {
    				float turnAngleAbsCurrent = Mathf.Abs(AIHelper.RelativeTurnAngle(_transform, _currentPathNode.Point.position));
					float angleCurrent = Vector3.Angle((_currentPathNode.Point.position - _transform.position).normalized, _transform.forward);
					float angleNext = Vector3.Angle((_nextPathNode.Point.position - _transform.position).normalized, _transform.forward);
					
					// The first node is also skipped when the next one needs less turning and both
					// lie within 10 degrees of forward, or when the agent is already within
					// transitionDistance of the first. For example, a first node 170 degrees
					// behind and a next node 20 degrees off keep the first node, unless the agent
					// stands close to it.
					if ((turnAngleAbsNext < turnAngleAbsCurrent && angleCurrent < 10f && angleNext < 10f) || Vector3.Distance(_transform.position, _currentPathNode.Point.position) <= _transitionDistance) {
						_currentPathNode = _nextPathNode;
						_nextPathNode = _currentPathNode.Next;
					}
				}
			}
			else {
				_nextPathNode = null;
			}
        }
        else {
            Debug.Log("Didn't make path!");

            return false;
        }

		return true;
    }

	/// <summary>
	/// In play mode the agent is paused first. No new path is computed, so SetDestination and
	/// Resume are needed before it moves again.
	/// </summary>
	public void SetGraph(AIGraph graph) {
        if (Application.isPlaying) {
		    Pause();
        }

		_path.Clear();

		_currentPathNode = null;
		_nextPathNode = null;

		_graph = graph;
    }


	private void Awake() {
		_path = new AIPath(_maxPathLength);

		_transform = transform;

		_movement.Initialize(gameObject);
		_turning.Initialize(gameObject);
	}

	/// <summary>
	/// Resume here only restores the stored velocity and acceleration, which are zero unless Pause
	/// or Stop ran first.
	/// </summary>
	private void Start() {
        SetDestination(_destination);

		if (_currentState == InternalState.Moving) {
			Resume();
		}
	}

	/// <summary>
	/// Resumes travelling, only needed to call if the travelling 
	/// has been paused by the Pause method.
	/// </summary>
	public void Resume() {
		_currentState = InternalState.Moving;
		_velocity = _prevVelocity;
		_acceleration = _prevAcceleration;
    }

	/// <summary>
	/// Pauses the travelling so the movement can by resumed.
	/// </summary>
    public void Pause() {
		_currentState = InternalState.Paused;
		_prevVelocity = _velocity;
		_prevAcceleration = _acceleration;
		_velocity = Vector3.zero;
		_acceleration = Vector3.zero;
    }

	public override bool IsFacing(Vector3 target) {
		return IsFacing(target, _minFacingAngle);
	}

	/// <summary>
	/// Compares on the XZ plane, so height differences never count. minAngle is in degrees, and the
	/// one-argument overload uses minFacingAngle.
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

    private void UpdateMovement() {
        if (_currentPathNode != null) {
            Vector3 currentPosition = AIHelper.FlattenY(_transform.position);
            Vector3 currentNodePosition = AIHelper.FlattenY(_currentPathNode.Point.position);
            Vector3 targetPosition = currentPosition;

            if (_currentPathNode == _path.Last) {
                if (Vector3.Distance(currentPosition, currentNodePosition) <= _stoppingDistance) {
                    _velocity = Vector3.zero;

					// If the agent reaches the last node while the destination is still at least
					// stoppingDistance away, as when the length limit cut the path short, the path
					// is rebuilt from here and the current node is kept.
					if (Vector3.Distance(currentPosition, AIHelper.FlattenY(_destination)) >= _stoppingDistance) {
						UpdatePath(true);
					}

					_movement.inputMoveDirection = Vector3.zero;

                    return;
                }

				targetPosition = currentNodePosition;
            }
            else {
				targetPosition = AIHelper.FlattenY(_currentPathNode.Point.position);

				Debug.DrawRay(currentPosition, Vector3.up, Color.green);
    			Debug.DrawRay(targetPosition, Vector3.up, Color.blue);

                // Advancing here leaves _nextPathNode unchanged, and the rest of this frame still
                // steers toward the reached node. The new node takes effect on the next Update.
                if (Vector3.Distance(currentPosition, targetPosition) <= _transitionDistance) {
                    _currentPathNode = _currentPathNode.Next;
                    _velocity = Vector3.zero;
                }
            }

            // When the agent is outside the facing angle it turns in place with no move input, so
            // it never walks sideways toward a node.
            if (!IsFacing(targetPosition)) {
				_movement.inputMoveDirection = Vector3.zero;
				
                Face(targetPosition);

                return;
            }

			Face(targetPosition);

			Vector3 movement = targetPosition - currentPosition;

			movement.Normalize();

			Debug.DrawRay(_transform.position, movement);

			_movement.inputMoveDirection = movement;
        }

		_movement.inputJump = _isJumping;
    }

	public void Jump() {
		_isJumping = true;
	}

    /// <summary>
    /// Paused skips the motor and the turner entirely. Stopped halts the motor but still updates
    /// both.
    /// </summary>
    private void Update() {
		if (_currentState == InternalState.Paused) {
			return;
		}

		if (_currentState == InternalState.Stopped) {
			_movement.StopMovement();
		}
		else
		if (_currentState == InternalState.Moving) {
        	UpdateMovement();
		}

		_movement.Update();
		_turning.Update();
    }

	private void FixedUpdate() {
		if (_currentState == InternalState.Paused) {
			return;
		}

		if (_movement.jumping.enabled) {
			// The ray starts half a unit ahead of the agent and 0.1 above it, and it checks 1 unit
			// down. No hit means there is no ground ahead, which raises OnDetectJump. While a jump
			// is under way, OnJumping fires on every fixed step instead.
			Ray down = new Ray(_transform.position + _transform.forward * 0.5f + Vector3.up * 0.1f, Vector3.down);

			Debug.DrawRay(down.origin, down.direction);
			
			bool detected = !Physics.Raycast(down, 1f);

			if (detected && !_isJumping) {
				if (OnDetectJump != null) {
					OnDetectJump(this);
				}
			}
			else if (_isJumping) {
				if (OnJumping != null) {
					OnJumping(this);
				}
			}
		}

    	_movement.FixedUpdate();
	}

	private void OnControllerColliderHit(ControllerColliderHit hit) {
		// When the motor handles the hit, any jump in progress ends and OnLanded fires. Every hit
		// is then passed on to HandleControllerColliderHit listeners.
		if (_movement.HandleControllerColliderHit(hit)) { 
			if (_isJumping && OnLanded != null) {
				OnLanded(this);
			}

			_isJumping = false;
		}

		if (HandleControllerColliderHit != null) {
			HandleControllerColliderHit(this, hit);
		}
	}

	private void OnDrawGizmos() {
		Gizmos.DrawSphere(_destination, 0.1f);

		if (Application.isEditor && _path != null && _path.Count > 0) {
			Gizmos.color = Color.red;

			for (AIPath.Node pathNode = _path.First; pathNode != null; pathNode = pathNode.Next) {
				if (pathNode == _currentPathNode) {
					Color color = Gizmos.color;

					Gizmos.color = Color.red;
					Gizmos.DrawSphere(pathNode.Point.position, 0.1f);
					Gizmos.color = color;
				}

				if (pathNode.Next != null) {
					Gizmos.DrawLine(pathNode.Point.position, pathNode.Next.Point.position);
				}
			}
		}
	}
}
