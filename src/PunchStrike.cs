/*
 * DoStrike starts a coroutine that waits for the optional delay and then the next physics step
 * before casting. It also records the time, so canStrike stays false for _length seconds. In area
 * mode, each ray runs from a random point on a small disc at the fist toward a point at the same
 * angle on a wider disc _distance ahead. A per-strike set of collider ids, cleared when the
 * coroutine starts, stops the area and All modes from hitting one collider twice while strike-once
 * is on.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Casts rays forward from the transform after an optional delay, either as one line (its closest
/// hit or all of them) or as several random rays through a cone.
/// </summary>
[AddComponentMenu("Combat Kit/Melee Strikes/Punch")]
public class PunchStrike : MeleeStrike {
    
    /// <summary>
    /// Applies only when _hitArea is off: Closest strikes the nearest hit on the forward ray, and
    /// All strikes every collider along it.
    /// </summary>
    public enum HitMethod
    {
        Closest,
        All,
    }
    
    #region Variables

    [SerializeField]
    private HitMethod _hitMethod;

    [SerializeField]
    private float _force = 100;

    /// <summary>
    /// Length of every ray, and also the depth of the target disc in area mode.
    /// </summary>
    [SerializeField]
    private float _distance = 1;

    /// <summary>
    /// Seconds to wait after DoStrike before casting; zero skips the wait.
    /// </summary>
    [SerializeField]
    private float _delay;

    /// <summary>
    /// Cooldown in seconds, counted from DoStrike and checked by canStrike.
    /// </summary>
    [SerializeField]
    private float _length = 2;

    /// <summary>
    /// Radius of the disc at the transform from which area-mode rays start.
    /// </summary>
    [SerializeField]
    private float _fistRadius = 0.01f;

    /// <summary>
    /// Radius of the disc _distance ahead that area-mode rays aim at.
    /// </summary>
    [SerializeField]
    private float _hitRadius = 0.2f;

    [SerializeField]
    private bool _hitArea = false;

    /// <summary>
    /// Number of rays in area mode; Awake raises it to at least 1.
    /// </summary>
    [SerializeField]
    private int _maxRayCount = 3;

    [SerializeField]
    private LayerMask _layerMask;

    [SerializeField]
    private bool _strikeOnce = true;

    /// <summary>
    /// Instance ids of colliders already struck in the current strike.
    /// </summary>
    private HashSet<int> _strikeTable = new HashSet<int>();

    private float _lastStrikeTime;
    private Transform _transform;
    
    #endregion Variables

    #region Public Properties

    #endregion Public Properties
    
    #region Monobehaviour Events

    private void Awake()
    {
        _transform = transform;
        _maxRayCount = Mathf.Max(1, _maxRayCount);
    }
    #endregion Monobehaviour Events

    #region Main Methods

    /// <summary>
    /// Prepares and executes the strike
    /// </summary>
    private IEnumerator HandleStrike()
    {
        // Cleared at the start of each run, so repeat hits are blocked only within a single
        // strike.
        _strikeTable.Clear();

        if (_delay != 0)
        {
            yield return new WaitForSeconds(_delay);
        }

        // Resumes after the physics step, so the casts see the latest physics positions.
        yield return new WaitForFixedUpdate();

        if (_hitArea)
        {
            for (int i = 0; i < _maxRayCount; ++i)
            {
                // Random length and radius
                float radius = Random.Range(0.0f, _hitRadius);
                float fistRadius = Random.Range(0.0f, _fistRadius);

                // Random Angle
                float angle = Random.Range(-180.0f, 180.0f) * Mathf.Deg2Rad;

                // find points in cone
                Vector3 fistPoint = new Vector3(
                    Mathf.Sin(angle) * fistRadius,
                    Mathf.Cos(angle) * fistRadius,
                    0);

                fistPoint = this._transform.TransformPoint(fistPoint);

                // Both points use the same angle, so each ray fans outward. Example: angle 0, fist
                // radius 0.01, hit radius 0.2 and distance 1 give local points (0, 0.01, 0) and
                // (0, 0.2, 1).
                Vector3 target = new Vector3(
                    Mathf.Sin(angle) * radius,
                    Mathf.Cos(angle) * radius,
                    this._distance);

                target = this._transform.TransformPoint(target);

                Vector3 dir = (target - fistPoint).normalized;

                Debug.DrawRay(fistPoint, target - fistPoint);
                RaycastHit hit;
                // The ray length is _distance rather than the distance to the target, so a slanted
                // ray ends slightly short of the target disc's plane.
                if (Physics.Raycast(fistPoint, dir, out hit, _distance, _layerMask.value))
                {
                    if (_strikeOnce)
                    {
                        // continue skips only this ray; the remaining rays still run.
                        if (_strikeTable.Contains(hit.collider.GetInstanceID()))
                        {
                            continue;
                        }
                        _strikeTable.Add(hit.collider.GetInstanceID());
                    }
                    DoHit(hit);
                }
            }
        }
        else
        {
            switch (_hitMethod)
            {
                // A single Raycast yields at most one collider, so this case does not use the
                // strike table.
                case HitMethod.Closest:
                    RaycastHit closest;
                    if (Physics.Raycast(_transform.position, _transform.forward, out closest, _distance, _layerMask.value))
                    {
                        DoHit(closest);
                    }
                    break;
                // Any value other than Closest lands here.
                default:
                    RaycastHit[] hits = Physics.RaycastAll(_transform.position, _transform.forward, _distance, _layerMask.value);
                    foreach (RaycastHit hit in hits)
                    {
                        if (_strikeOnce)
                        {
                            if (_strikeTable.Contains(hit.collider.GetInstanceID()))
                            {
                                continue;
                            }
                            _strikeTable.Add(hit.collider.GetInstanceID());
                        }
                        DoHit(hit);
                    }
                    break;
            }
        }

        yield return null;
    }

    /// <summary>
    /// The cooldown starts when the strike is requested, not when the delayed casts run.
    /// </summary>
    public override void DoStrike()
    {
        StartCoroutine(HandleStrike());
        _lastStrikeTime = Time.time;
    }

    #endregion Main Methods

    #region Accessors


    public override bool canStrike
    {
        get
        {
            // Example: with _length 2, a strike at 5.0 s allows the next strike only after 7.0 s.
            return (Time.time - _lastStrikeTime) > _length;
        }
    }
    #endregion Accessors

    #region Editor

    /// <summary>
    /// Draws the forward reach line and, in area mode, the target circle with 16 segments at that
    /// reach.
    /// </summary>
    private void OnDrawGizmos()
    {
        Transform transform = this.transform;
        if (_hitArea)
        {
            Vector3 center = transform.forward * _distance + transform.position;
            Gizmos.DrawLine(transform.position, center);
            DrawHelper.DrawGizmoCircle(center, transform.forward, _hitRadius, 16);
        }
        Gizmos.DrawLine(transform.position, transform.forward * _distance + transform.position);
    }

    #endregion Editor
}
