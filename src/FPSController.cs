using UnityEngine;

/// <summary>
/// First-person character: an EmbeddedMotor moves its CharacterController and an EmbeddedTurner
/// turns it about Y, both fed by an FPSInput. The attached camera looks out from the head, and
/// held objects are parented to headTransform.
/// </summary>
[RequireComponent(typeof(CharacterController))]
public class FPSController : MonoBehaviour
{
    [SerializeField]
    private Camera _attachedCamera;
    [SerializeField]
    private Transform _headTransform;
    [SerializeField]
    private EmbeddedMotor _movement = new EmbeddedMotor();
    [SerializeField]
    private EmbeddedTurner _turner = new EmbeddedTurner();

    public Camera attachedCamera { get { return _attachedCamera; } }
    public Transform headTransform { get { return _headTransform; } }
    public EmbeddedMotor movement { get { return _movement; } }
    public EmbeddedTurner turner { get { return _turner; } }

    #region MonoBehaviour Functions
    /// <summary>
    /// Without serialized references the camera is the first one below the controller and the
    /// head is the camera's transform.
    /// </summary>
    protected virtual void Awake()
    {
        if (!_attachedCamera) {
            _attachedCamera = GetComponentInChildren<Camera>();
        }
        if (!_headTransform && _attachedCamera) {
            _headTransform = _attachedCamera.transform;
        }

        _movement.Initialize(gameObject);
        _turner.Initialize(gameObject);
    }

    /// <summary>
    /// Play starts with the cursor locked to the view; FPSInput subclasses relock it on a click.
    /// </summary>
    protected virtual void Start()
    {
        Screen.lockCursor = true;
    }

    protected virtual void Update()
    {
        _movement.Update();
        _turner.Update();
    }

    private void FixedUpdate()
    {
        _movement.FixedUpdate();
    }

    protected virtual void OnControllerColliderHit(ControllerColliderHit hit)
    {
        _movement.HandleControllerColliderHit(hit);
    }
    #endregion
}
