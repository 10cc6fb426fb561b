/*
 * After DoStrike, each physics step inside a window of _speed seconds overlaps a sphere of radius
 * _width at the transform's current position and strikes the colliders inside it. Each collider is
 * struck only once per strike when strike-once is on. The sphere moves with the transform, so the
 * struck region follows the path the transform takes during the window. A cast happens only when
 * the rounded step index derived from elapsed time passes the last one cast, which spaces up to
 * _steps checks across the window.
 */
using System.Collections.Generic;
using UnityEngine;

[AddComponentMenu("Combat Kit/Melee Strikes/Tunnel")]
public class TunnelStrike : MeleeStrike {

    #region Variables

    [SerializeField]
    private BlendMethod _blendMethod = BlendMethod.Linear;

    [SerializeField]
    private float _length = 2;

    /// <summary>
    /// Radius of the overlap sphere.
    /// </summary>
    [SerializeField]
    private float _width = 0.2f;
    
    [SerializeField]
    private float _speed = 1;

    [SerializeField]
    private int _steps = 10;

    [SerializeField]
    private LayerMask _layerMask;

    [SerializeField]
    private bool _strikeOnce = true;

    private HashSet<int> _strikeTable = new HashSet<int>();

    private Transform _transform;

    private float _strikeTime;
    private int _lastStepIndex;
    #endregion Variables

    #region Public Properties

    #endregion Public Properties

    #region Monobehaviour Events

    private void Awake()
    {
        _transform = transform;
        // Backdated so no sweep runs before the first DoStrike.
        _strikeTime = Time.time - _speed;
    }
    #endregion Monobehaviour Events

    #region Main Methods

    public override bool canStrike
    {
        get {
            return (Time.time - _strikeTime) > _speed;
        }
    }

    public override void DoStrike()
    {
        // Fixed time matches the clock that DoSweep and FixedUpdate read.
        _strikeTime = Time.fixedTime;
        // Reset to 0, so a cast needs the step index to reach at least 1.
        _lastStepIndex = 0;
        _strikeTable.Clear();
    }

    private void DoSweep()
    {
        int stepIndex = Mathf.RoundToInt(AnimUtil.RangeConvert(0, _speed, 0, this._steps, Time.fixedTime - _strikeTime));
        if (stepIndex > _lastStepIndex)
        {
            Collider[] colliders = Physics.OverlapSphere(this._transform.position, this._width, this._layerMask.value);

            foreach (Collider collider in colliders)
            {
                if (_strikeOnce)
                {
                    if (_strikeTable.Contains(collider.GetInstanceID()))
                    {
                        continue;
                    }
                    _strikeTable.Add(collider.GetInstanceID());
                }
                // The point is the collider's bounds centre, and the normal points from the
                // transform toward it.
                DealStrike(collider.bounds.center, (collider.bounds.center - _transform.position).normalized, collider);
            }
            _lastStepIndex = stepIndex;
        }
    }

    private void FixedUpdate()
    {
        if (Time.fixedTime - _strikeTime < _speed)
        {
            DoSweep();
        }
    }
    #endregion Main Methods

    #region Accessors

    #endregion Accessors

    #region Editor

    private void OnDrawGizmos()
    {
    }
    #endregion Editor
}
