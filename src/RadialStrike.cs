/*
 * DoStrike opens a window of _speed seconds during which FixedUpdate strikes colliders inside a
 * sphere around the transform. Each collider is struck only once per strike when strike-once is
 * on. InstantMax overlaps the full radius on every physics step of the window. Expanding casts
 * only when the rounded step index derived from elapsed time passes the last one cast, with a
 * radius derived from that same time. Each hit reports the collider's bounds centre as the point
 * and the direction from the transform to it as the normal. canStrike always returns true, so a
 * new strike can restart the window at any time.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

[AddComponentMenu("Combat Kit/Melee Strikes/Radial")]
public class RadialStrike : MeleeStrike {

    public enum RadialMethod
    {
        InstantMax,
        Expanding
    }

    #region Variables

    [SerializeField]
    private float _minRadius = 1;

    [SerializeField]
    private float _maxRadius = 10;

    /// <summary>
    /// Length of the strike window in seconds.
    /// </summary>
    [SerializeField]
    private float _speed = 1;
    
    [SerializeField]
    private LayerMask _layerMask;

    [SerializeField]
    private RadialMethod _radialMethod = RadialMethod.Expanding;

    /// <summary>
    /// Number of steps an Expanding strike spreads its overlap checks across.
    /// </summary>
    [SerializeField]
    private int _steps = 10;

    [SerializeField]
    private bool _strikeOnce = true;

    /// <summary>
    /// Instance ids of colliders already struck since the last DoStrike.
    /// </summary>
    private HashSet<int> _strikeTable = new HashSet<int>();

    private float _lastStrikeTime;

    private Transform _transform;
    
    /// <summary>
    /// Step index of the last Expanding cast; DoStrike resets it to 0, so index 0 itself never
    /// casts.
    /// </summary>
    private int _lastStrikeStep;
    #endregion Variables

    #region Public Properties

    #endregion Public Properties

    #region Monobehaviour Events

    private void Awake()
    {
        _transform = transform;
        _lastStrikeTime = Time.time - _speed;
    }

    #endregion Monobehaviour Events

    #region Main Methods

    public override bool canStrike
    {
        get {
            return true;
        }
    }

    public override void DoStrike()
    {
        // Uses fixed time because FixedUpdate and DoExpanding measure the window with
        // Time.fixedTime.
        _lastStrikeTime = Time.fixedTime;
        _lastStrikeStep = 0;
        _strikeTable.Clear();
    }

    private void FixedUpdate()
    {
        // Example: with _speed 1, a strike at 3.0 s keeps casting until fixedTime reaches 4.0 s.
        if ((Time.fixedTime-_lastStrikeTime) >= _speed)
        {
            return;
        }

        switch (_radialMethod)
        {
            case RadialMethod.Expanding:
                DoExpanding();
                break;
            case RadialMethod.InstantMax:
                DoInstant();
                break;
        }
    }

    /// <summary>
    /// Runs on every physics step of the window, so with strike-once off a collider inside the
    /// sphere is struck on each of those steps.
    /// </summary>
    private void DoInstant()
    {
        Collider[] colliders = Physics.OverlapSphere(_transform.position, _maxRadius, _layerMask.value);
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

            StrikeInfo info = new StrikeInfo(collider.bounds.center, (collider.bounds.center - _transform.position).normalized, damage, this, collider);
            DealStrike(info);
        }
    }

    private void DoExpanding()
    {
        int stepIndex = Mathf.RoundToInt(AnimUtil.RangeConvert(0, _speed, 0, this._steps, Time.fixedTime - _lastStrikeTime));
        // Several physics steps can round to the same index; only the first of them casts.
        if (stepIndex > _lastStrikeStep)
        {
            float radius = (AnimUtil.RangeConvert(0, _speed, _minRadius, _maxRadius, Time.fixedTime - _lastStrikeTime));
            Collider[] colliders = Physics.OverlapSphere(_transform.position, radius, _layerMask.value);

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
                // Expanding hits carry the base damage, as InstantMax hits do.
                DealStrike(collider.bounds.center, (collider.bounds.center - _transform.position).normalized, collider);
            }
            // Stored so that the next cast waits for a higher index.
            _lastStrikeStep = stepIndex;
        }
    }

    #endregion Main Methods

    #region Accessors

    #endregion Accessors

    #region Editor

    /// <summary>
    /// Draws the minimum radius as a wire sphere. During play inside the window it adds a red
    /// filled sphere, at the current radius for Expanding and the maximum for InstantMax; otherwise
    /// the filled sphere is green at the maximum radius.
    /// </summary>
    private void OnDrawGizmos()
    {
        Transform transform = this.transform;
        Color cachedColor = Gizmos.color;
        Gizmos.DrawWireSphere(transform.position, _minRadius);
        float radius = _maxRadius;

        if (Application.isPlaying && Time.fixedTime - _lastStrikeTime < this._speed)
        {
            switch (_radialMethod)
            {
                case RadialMethod.Expanding:
                    radius = AnimUtil.RangeConvert(0, _speed, _minRadius, _maxRadius, Time.fixedTime - _lastStrikeTime);
                    break;
                case RadialMethod.InstantMax:
                    break;
            }
            Gizmos.color = new Color(1, 0, 0, 0.3f);
        }
        else
        {
            Gizmos.color = new Color(0, 1, 0, 0.3f);
        }

        Gizmos.DrawSphere(transform.position, radius);
        Gizmos.color = cachedColor;
    }
    #endregion Editor
}
