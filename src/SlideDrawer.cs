/*
 * Slides a drawer between its closed rest position and a point along its own forward axis. Each
 * open or close plays a sound and starts a coroutine that eases toward the target. That coroutine
 * stops as soon as the state changes, so reversing direction ends the earlier slide.
 */
using UnityEngine;
using System.Collections;

public class SlideDrawer : MonoBehaviour
{
    public enum InternalState { Closed, Open }

    [SerializeField]
    private float _slideDistance = 1f;
    [SerializeField]
    private float _speed = 10f;
    [SerializeField]
    private AudioSource _openSound;
    [SerializeField]
    private AudioSource _closeSound;

    /// <summary>
    /// Captured in Awake; closing always returns here.
    /// </summary>
    private Vector3 _origin_position;
    private Transform _transform = null;
    private InternalState _state = InternalState.Closed;

    #region Public Accessors
    public bool isOpen { get { return _state == InternalState.Open; } }
    #endregion

    #region MonoBehaviour Functions
    private void Awake()
    {
        _transform = transform;
        _origin_position = _transform.localPosition;
    }
    #endregion

    #region Coroutines
    private IEnumerator HandleSlide(Vector3 localPosition, InternalState state)
    {
        Vector3 velocity = Vector3.zero;
        
        // Stops within 0.01 units of the target, or as soon as _state no longer matches the state
        // this slide was started for.
        while(Vector3.Distance(localPosition, _transform.localPosition) > 0.01f && state == _state) {
            // SmoothDamp uses a smooth time of 1 and a top speed of _speed. Its time step is
            // scaled by _speed, so at 10 each frame eases as if ten frames had passed.
            _transform.localPosition = Vector3.SmoothDamp(_transform.localPosition, localPosition, ref velocity, 1f, _speed, Time.deltaTime * _speed);
            yield return new WaitForEndOfFrame();
        }
        
        yield return null;
    }
    #endregion

    #region Public Functions
    public void DoOpen()
    {
        // Repeat calls in the same state are ignored, so slides and sounds do not stack.
        if (_state == InternalState.Open) { return; }
        _state = InternalState.Open;

        if (_openSound) {
            _openSound.Play();
        }

        // The target is measured from the current position, not the rest point, and uses the
        // drawer's forward direction in parent space; opening halfway through a close moves
        // _slideDistance past wherever the drawer is.
        StartCoroutine(HandleSlide(_transform.localPosition + (_transform.localRotation * Vector3.forward * _slideDistance), _state));
    }

    public void DoClose()
    {
        if (_state == InternalState.Closed) { return; }
        _state = InternalState.Closed;

        if (_closeSound) {
            _closeSound.Play();
        }

        StartCoroutine(HandleSlide(_origin_position, _state));
    }

    public void DoToggle()
    {
        if (_state == InternalState.Closed) {
            DoOpen();
        } else {
            DoClose();
        }
    }
    #endregion
}
