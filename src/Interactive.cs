/*
 * Base for objects that can be picked up. It caches the transform and rigidbody and puts the body
 * to sleep in Awake, exposes a hold point and a facing direction, and plays a drop sound on
 * impact.
 */
using UnityEngine;

public class Interactive : MonoBehaviour
{
    public enum FaceAxis { X, Y, Z }

    [SerializeField]
    private Transform _centerOffset = null;
    [SerializeField]
    private FaceAxis _faceAxis = FaceAxis.Y;
    [SerializeField]
    private bool _faceCamera = false;
    [SerializeField]
    private bool _invertFacing = false;
    [SerializeField]
    private AudioSource _pickupSound;
    [SerializeField]
    private AudioSource _dropSound;

    protected Rigidbody _rigidbody = null;
    protected Transform _transform = null;

    #region Public Accessors
    /// <summary>
    /// Uses the local position of the _centerOffset transform when one is set, otherwise the
    /// rigidbody's centre of mass.
    /// </summary>
    public Vector3 centerOffset { get { return _centerOffset ? _centerOffset.localPosition : _rigidbody.centerOfMass; } }
    public bool faceCamera { get { return _faceCamera; } }
    public FaceAxis faceAxis { get { return _faceAxis; } }
    /// <summary>
    /// Returns the chosen local axis in world space, negated when _invertFacing is set; Z is
    /// handled by the default branch.
    /// </summary>
    public Vector3 faceDirection {
        get {
            switch(_faceAxis) {
                case FaceAxis.X: return _invertFacing ? -_transform.right : _transform.right;
                case FaceAxis.Y: return _invertFacing ? -_transform.up : _transform.up;
                default: return _invertFacing ? -_transform.forward : _transform.forward;
            }
        }
    }
    public AudioSource pickupSound { get { return _pickupSound; } }
    #endregion

    #region MonoBehaviour Functions
    private void Awake()
    {
        _transform = transform;
        _rigidbody = rigidbody;
        // Awake dereferences the rigidbody, so the object needs one; sleeping keeps it still until
        // something disturbs it.
        _rigidbody.Sleep();
    }

    protected virtual void OnCollisionEnter(Collision collision)
    {
        // The isPlaying check stops rapid collisions from restarting a drop sound that is already
        // playing.
        if (_dropSound && !_dropSound.isPlaying) {
            _dropSound.Play();
        }
    }
    #endregion
}
