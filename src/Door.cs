using UnityEngine;
using System.Collections;

/// <summary>
/// A door that swings open and shut around its own up axis. The tagged collider sits on a child, so
/// callers look the door up on the collider's parent. A locked door stays shut until DoUnlock.
/// </summary>
public class Door : DoorHandler
{
    [SerializeField]
    private bool _isLocked = false;
    [SerializeField]
    private float _openAngle = 90f;
    [SerializeField]
    private float _speed = 180f;

    private Transform _transform = null;
    private Quaternion _closedRotation = Quaternion.identity;
    private float _angle = 0f;

    #region Public Accessors
    public bool isLocked { get { return _isLocked; } set { _isLocked = value; } }
    #endregion

    #region MonoBehaviour Functions
    private void Awake()
    {
        _transform = transform;
        _closedRotation = _transform.localRotation;
    }
    #endregion

    #region Coroutines
    private IEnumerator HandleSwing(float angle, bool open)
    {
        while (_angle != angle) {
            // Waits a frame first, so Open and Close have recorded the new state; a newer open or
            // close then ends this swing.
            yield return null;
            if (open != isOpen) { yield break; }

            _angle = Mathf.MoveTowards(_angle, angle, _speed * Time.deltaTime);
            _transform.localRotation = _closedRotation * Quaternion.AngleAxis(_angle, Vector3.up);
        }
    }
    #endregion

    #region DoorHandler
    public override void OnOpen()
    {
        StartCoroutine(HandleSwing(_openAngle, true));
    }

    public override void OnClose()
    {
        StartCoroutine(HandleSwing(0f, false));
    }
    #endregion

    #region Public Functions
    public void DoOpen()
    {
        if (_isLocked) { return; }
        Open();
    }

    public void DoClose()
    {
        Close();
    }

    public void DoToggle()
    {
        if (isOpen) {
            DoClose();
        } else {
            DoOpen();
        }
    }

    public void DoUnlock()
    {
        _isLocked = false;
    }
    #endregion
}
