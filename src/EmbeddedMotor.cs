using System;
using UnityEngine;

/// <summary>
/// Callback that receives the motor raising the event.
/// </summary>
public delegate void EmbeddedMotorHandler(EmbeddedMotor motor);

/// <summary>
/// Moves its owner's CharacterController toward inputMoveDirection with acceleration, gravity and
/// jumping. It is not a component: the behaviour holding it calls Initialize, Update and
/// FixedUpdate and hands on its controller hits.
/// </summary>
[Serializable]
public class EmbeddedMotor
{
    /// <summary>
    /// Speeds in units per second, accelerations in units per second squared.
    /// </summary>
    [Serializable]
    public class Movement
    {
        public float maxForwardSpeed = 3.0f;
        public float maxGroundAcceleration = 30.0f;
        public float maxAirAcceleration = 20.0f;
        public float gravity = 10.0f;
        public float maxFallSpeed = 20.0f;
    }

    /// <summary>
    /// A jump starts from the ground while inputJump is set and rises height units.
    /// </summary>
    [Serializable]
    public class Jumping
    {
        public bool enabled = true;
        public float height = 1.0f;
    }

    [SerializeField]
    private CharacterUpdateMethods _updateMethod = CharacterUpdateMethods.Normal;
    [SerializeField]
    private Movement _movement = new Movement();
    [SerializeField]
    private Jumping _jumping = new Jumping();

    private Transform _transform;
    private CharacterController _controller;
    private Vector3 _inputMoveDirection = Vector3.zero;
    private bool _inputJump;
    private Vector3 _velocity = Vector3.zero;
    private bool _isGrounded;

    public Movement movement { get { return _movement; } }
    public Jumping jumping { get { return _jumping; } }
    public Vector3 velocity { get { return _velocity; } }

    /// <summary>
    /// World direction to move in; its length (at most 1) scales maxForwardSpeed.
    /// </summary>
    public Vector3 inputMoveDirection
    {
        get { return _inputMoveDirection; }
        set { _inputMoveDirection = value; }
    }

    public bool inputJump
    {
        get { return _inputJump; }
        set { _inputJump = value; }
    }

    /// <summary>
    /// Horizontal speed against maxForwardSpeed: 0 at rest, 1 at full speed.
    /// </summary>
    public float normalizedSpeed
    {
        get {
            if (_movement.maxForwardSpeed <= 0f) {
                return 0f;
            }
            return new Vector3(_velocity.x, 0f, _velocity.z).magnitude / _movement.maxForwardSpeed;
        }
    }

    #region Owner Calls
    public void Initialize(GameObject owner)
    {
        _transform = owner.transform;
        _controller = owner.GetComponent<CharacterController>();
    }

    /// <summary>
    /// Moves the character when the update method is Normal.
    /// </summary>
    public void Update()
    {
        if (_updateMethod == CharacterUpdateMethods.Normal) {
            Move(Time.deltaTime);
        }
    }

    /// <summary>
    /// Moves the character when the update method is Fixed.
    /// </summary>
    public void FixedUpdate()
    {
        if (_updateMethod == CharacterUpdateMethods.Fixed) {
            Move(Time.fixedDeltaTime);
        }
    }

    /// <summary>
    /// Drops the move input and the horizontal velocity at once; falling goes on.
    /// </summary>
    public void StopMovement()
    {
        _inputMoveDirection = Vector3.zero;
        _velocity = new Vector3(0f, _velocity.y, 0f);
    }

    /// <summary>
    /// Returns true when the hit lands an airborne character on ground below it.
    /// </summary>
    public bool HandleControllerColliderHit(ControllerColliderHit hit)
    {
        if (!_isGrounded && hit.normal.y > 0f && hit.moveDirection.y < 0f) {
            _isGrounded = true;
            return true;
        }
        return false;
    }
    #endregion

    /// <summary>
    /// Accelerates toward the input velocity, applies gravity or a jump, moves the controller and
    /// keeps as velocity what the controller really moved, so walls and ceilings stop it.
    /// </summary>
    private void Move(float deltaTime)
    {
        if (deltaTime <= 0f) {
            return;
        }

        Vector3 direction = new Vector3(_inputMoveDirection.x, 0f, _inputMoveDirection.z);
        if (direction.sqrMagnitude > 1f) {
            direction.Normalize();
        }

        float acceleration = _isGrounded ? _movement.maxGroundAcceleration : _movement.maxAirAcceleration;
        Vector3 horizontal = new Vector3(_velocity.x, 0f, _velocity.z);
        Vector3 change = direction * _movement.maxForwardSpeed - horizontal;
        float maxChange = acceleration * deltaTime;
        horizontal += change.magnitude > maxChange ? change.normalized * maxChange : change;

        float vertical = _velocity.y;
        if (_isGrounded) {
            vertical = 0f;
            if (_jumping.enabled && _inputJump) {
                vertical = Mathf.Sqrt(2f * _jumping.height * _movement.gravity);
                _isGrounded = false;
            }
        }
        vertical = Mathf.Max(vertical - _movement.gravity * deltaTime, -_movement.maxFallSpeed);

        Vector3 lastPosition = _transform.position;
        CollisionFlags flags = _controller.Move((horizontal + Vector3.up * vertical) * deltaTime);

        _isGrounded = (flags & CollisionFlags.Below) != 0;
        _velocity = (_transform.position - lastPosition) / deltaTime;
    }
}
