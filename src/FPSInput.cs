using UnityEngine;

/// <summary>
/// Reads the keys and mouse into the FPSController on the same object: the Horizontal and
/// Vertical axes (A/D, W/S) into movement relative to its facing, Mouse X into its turner and
/// Mouse Y into its camera's pitch.
/// </summary>
public class FPSInput : MonoBehaviour
{
    [SerializeField]
    private FPSController _controller;
    [SerializeField]
    private float _sensitivityX = 15.0f;
    [SerializeField]
    private float _sensitivityY = 15.0f;
    [SerializeField]
    private float _minimumPitch = -60.0f;
    [SerializeField]
    private float _maximumPitch = 60.0f;

    /// <summary>
    /// Held here and clamped; reading it back from the camera would give a wrapped 0..360 angle.
    /// </summary>
    private float _pitch;

    public T GetController<T>() where T : FPSController
    {
        return _controller as T;
    }

    #region MonoBehaviour Functions
    protected virtual void Awake()
    {
        if (!_controller) {
            _controller = GetComponent<FPSController>();
        }
    }

    /// <summary>
    /// Mouse X is degrees this frame (axis times sensitivity), handed on as degrees per second.
    /// </summary>
    protected virtual void Update()
    {
        Vector3 direction = new Vector3(Input.GetAxis("Horizontal"), 0f, Input.GetAxis("Vertical"));
        if (direction.sqrMagnitude > 1f) {
            direction.Normalize();
        }
        _controller.movement.inputMoveDirection = _controller.transform.TransformDirection(direction);
        _controller.turner.inputTurn = Input.GetAxis("Mouse X") * _sensitivityX / Time.deltaTime;

        _pitch = Mathf.Clamp(_pitch + Input.GetAxis("Mouse Y") * _sensitivityY, _minimumPitch, _maximumPitch);
        Transform cameraTransform = _controller.attachedCamera.transform;
        // Pitch is negated so moving the mouse up tilts the view up.
        cameraTransform.localEulerAngles = new Vector3(-_pitch, cameraTransform.localEulerAngles.y, 0f);
    }

    /// <summary>
    /// Nothing is read at the physics rate here; subclasses test interactions from it.
    /// </summary>
    protected virtual void FixedUpdate()
    {
    }
    #endregion
}
