using System;
using UnityEngine;

/// <summary>
/// Turns its owner about the world Y axis, at most turnSpeed degrees per second, either toward a
/// target given to FaceTarget or at the rate given by inputTurn. It is not a component: the
/// behaviour holding it calls Initialize and Update.
/// </summary>
[Serializable]
public class EmbeddedTurner
{
    [SerializeField]
    private float _turnSpeed = 180.0f;

    private Transform _transform;
    private float _inputTurn;
    private Vector3 _target;
    private bool _hasTarget;

    public float turnSpeed
    {
        get { return _turnSpeed; }
        set { _turnSpeed = value; }
    }

    /// <summary>
    /// Turning rate in degrees per second, positive to the right; kept until set again and
    /// limited to turnSpeed.
    /// </summary>
    public float inputTurn
    {
        get { return _inputTurn; }
        set { _inputTurn = value; }
    }

    public void Initialize(GameObject owner)
    {
        _transform = owner.transform;
    }

    /// <summary>
    /// Turns toward target over the next updates when smooth, otherwise faces it at once. A
    /// pending target takes precedence over inputTurn until it is faced.
    /// </summary>
    public void FaceTarget(Vector3 target, bool smooth)
    {
        if (smooth) {
            _target = target;
            _hasTarget = true;
        } else {
            _hasTarget = false;
            Turn(AIHelper.RelativeTurnAngle(_transform, target));
        }
    }

    public void Update()
    {
        float maxAngle = _turnSpeed * Time.deltaTime;

        if (_hasTarget) {
            float angle = AIHelper.RelativeTurnAngle(_transform, _target);
            if (Mathf.Abs(angle) <= maxAngle) {
                _hasTarget = false;
            }
            Turn(Mathf.Clamp(angle, -maxAngle, maxAngle));
        } else {
            Turn(Mathf.Clamp(_inputTurn, -_turnSpeed, _turnSpeed) * Time.deltaTime);
        }
    }

    private void Turn(float angle)
    {
        if (angle != 0f) {
            _transform.rotation = Quaternion.AngleAxis(angle, Vector3.up) * _transform.rotation;
        }
    }
}
