/*
 * Sweeps a fan of rays across an arc in the transform's own horizontal plane. After DoStrike, each
 * physics step turns elapsed time into a rounded step index, and every index reached since the
 * last cast gets one ray at an angle blended between the start and end angles. Rays begin
 * _minDistance from the transform and end at _maxDistance. A per-strike set of collider ids stops
 * a collider from being struck twice while _hitOnce is on. The gizmo code draws the same arc as a
 * wedge with the step rays and marks the last one cast.
 */
using System.Collections.Generic;
using UnityEngine;

[AddComponentMenu("Combat Kit/Melee Strikes/Sweep")]
public class SweepStrike : MeleeStrike
{

    public enum Axis
    {
        X,
        Y,
        Z
    }

    public enum Direction
    {
        LeftToRight = -1,
        RightToLeft = 1
    }

    #region Variables

    [SerializeField]
    private BlendMethod _blendMethod = BlendMethod.Linear;

    /// <summary>
    /// Degrees from forward around the transform's up axis; positive angles turn toward the
    /// transform's right.
    /// </summary>
    [SerializeField]
    private float _startAngle = -45;

    [SerializeField]
    private float _endAngle = 45;

    /// <summary>
    /// Rays start this far out, so colliders nearer than this are not hit.
    /// </summary>
    [SerializeField]
    private float _minDistance = 0.1f;

    [SerializeField]
    private float _maxDistance = 1;

    /// <summary>
    /// Seconds from DoStrike after which FixedUpdate stops casting and canStrike allows another
    /// strike.
    /// </summary>
    [SerializeField]
    private float _length = 1;

    /// <summary>
    /// Time span across which the step rays are spread.
    /// </summary>
    [SerializeField]
    private float _speed = 1;

    /// <summary>
    /// Number of step rays; zero turns off both casting and the gizmo rays.
    /// </summary>
    [SerializeField]
    private int _steps = 10;

    [SerializeField]
    private LayerMask _layerMask;

    [SerializeField]
    private bool _hitOnce = true;

    private float _direction = 1;

    /// <summary>
    /// Instance ids of colliders already struck in the current strike.
    /// </summary>
    private HashSet<int> _strikeTable = new HashSet<int>();

    private float _currentAngle;
    private float _strikeTime;

    private Transform _transform;
    
    /// <summary>
    /// Index of the last step ray cast; DoStrike sets it to -1 so that step 0 is cast first.
    /// </summary>
    private int _lastStepIndex;

    #endregion Variables

    #region Public Properties

    #endregion Public Properties

    #region Monobehaviour Events

    private void Awake()
    {
        _transform = transform;
        // Backdated by _length, so canStrike turns true as soon as time moves past Awake.
        _strikeTime = Time.time - _length;
    }
    #endregion Monobehaviour Events

    #region Main Methods

    public override bool canStrike
    {
        get {
            return (Time.time - _strikeTime) > _length;
        }
    }

    public override void DoStrike()
    {
        _strikeTable.Clear();
        _strikeTime = Time.time;
        _lastStepIndex = -1;
    }

    private void FixedUpdate()
    {
        if ((Time.time - _strikeTime) > _length)
        {
            return;
        }

        // Zero steps or zero speed leave no range to spread rays over, so casting is skipped.
        if (_steps == 0 || _speed == 0)
        {
            return;
        }

        int stepIndex = Mathf.RoundToInt(AnimUtil.RangeConvert(0, _speed, 0, this._steps, Time.fixedTime - _strikeTime));
        if (stepIndex > _lastStepIndex)
        {
            // Time between step rays. Example: _speed 1 with 10 steps gives 1/9 s, which places
            // step 9 at exactly _speed. With one step the spacing is 1 so the division is avoided.
            float delta = (_steps <= 1) ? 1.0f : _speed / (_steps - 1);

            // Frame built from forward and up, so the step angles turn around the transform's up
            // axis.
            Quaternion rotation = Quaternion.LookRotation(_transform.forward, _transform.up);

            // Each advance casts the steps after the last one cast, up to this one.
            for (int i = _lastStepIndex + 1; i <= stepIndex; ++i)
            {
                float t = AnimUtil.RangeConvert(0, _speed, 0, 1, delta * i);
                float angle = AnimUtil.Blend(_blendMethod, _startAngle, _endAngle, t) * Mathf.Deg2Rad;

                // Angle 0 points along forward; 90 degrees points along the transform's right.
                Vector3 dir = rotation * new Vector3(Mathf.Sin(angle), 0, Mathf.Cos(angle)).normalized;

                Vector3 start = dir * _minDistance + this._transform.position;
                Debug.DrawLine(start, dir * _maxDistance + this._transform.position, Color.red);

                RaycastHit hit;
                // The ray starts at _minDistance, so its length is the remaining span to
                // _maxDistance.
                if (Physics.Raycast(start, dir, out hit, this._maxDistance - this._minDistance, this._layerMask.value))
                {
                    if (this._hitOnce)
                    {
                        int instanceId = hit.collider.GetInstanceID();

                        if (_strikeTable.Contains(instanceId))
                        {
                            // continue moves on to the next step ray; _lastStepIndex is still
                            // updated after the loop.
                            continue;
                        }
                        _strikeTable.Add(instanceId);
                    }

                    DoHit(hit);
                }
            }

            _lastStepIndex = stepIndex;
        }
    }

    #endregion Main Methods

    #region Accessors

    #endregion Accessors

    #region Editor

    /// <summary>
    /// Draws in a matrix placed at the transform, so the wedge and step rays use the same local
    /// angles as FixedUpdate; the ray at _lastStepIndex is shown in red.
    /// </summary>
    private void OnDrawGizmos()
    {
        Transform transform = this.transform;
        Matrix4x4 savedMatrix = Gizmos.matrix;
        Quaternion rotation = Quaternion.LookRotation(transform.forward, transform.up);
        Gizmos.matrix = Matrix4x4.TRS(transform.position, rotation, Vector3.one);

        DrawWedgeSegment(Gizmos.matrix, _startAngle, _endAngle, _minDistance, _maxDistance);

        if (_steps == 0 || _speed == 0)
        {
            return;
        }

        float delta = (_steps <= 1) ? 1.0f : _speed / (_steps - 1);

        Color savedColor = Gizmos.color;
        Gizmos.color = Color.yellow;
        for (int i = 0; i < _steps; ++i)
        {
            float f = AnimUtil.RangeConvert(0, _speed, 0, 1, delta * i);
            float angle = AnimUtil.Blend(_blendMethod, _startAngle, _endAngle, f) * Mathf.Deg2Rad;

            Vector3 pos = new Vector3(Mathf.Sin(angle), 0, Mathf.Cos(angle)) * _maxDistance;

            if (i == _lastStepIndex)
            {
                Gizmos.color = Color.red;
            }
            else
            {
                Gizmos.color = Color.yellow;
            }
            Gizmos.DrawLine(pos.normalized * _minDistance, pos);
        }

        Gizmos.matrix = savedMatrix;
        Gizmos.color = savedColor;
    }

    /// <summary>
    /// Draws a wedge between two angles in degrees under the given matrix, then restores the
    /// previous matrix. When end exceeds start by at least 20 degrees, the outer edge is drawn as
    /// 10-degree chords: -45 to 45 spans 90 degrees and gives 9 chords. Narrower or reversed spans
    /// instead get lines from the forward points at both distances out to the edges.
    /// </summary>
    public static void DrawWedgeSegment(Matrix4x4 matrix, float start, float end, float minDistance, float maxDistance)
    {
        Matrix4x4 save = Gizmos.matrix;
        Gizmos.matrix = matrix;

        float length = (end - start);

        // Convert to radian
        float startRadian = Mathf.Min(start, end) * Mathf.Deg2Rad;
        float endRadian = Mathf.Max(start, end) * Mathf.Deg2Rad;

        // Define points
        Vector3 forwardMax = Vector3.forward * maxDistance;
        Vector3 forwardMin = Vector3.forward * minDistance;
        Vector3 startMax = new Vector3(Mathf.Sin(startRadian), 0, Mathf.Cos(startRadian)) * maxDistance;
        Vector3 endMax = new Vector3(Mathf.Sin(endRadian), 0, Mathf.Cos(endRadian)) * maxDistance;
        Vector3 startMin = startMax.normalized * minDistance;
        Vector3 endMin = endMax.normalized * minDistance;

        Gizmos.DrawLine(startMin, startMax);
        Gizmos.DrawLine(endMin, endMax);

        float step = 10f;
        int segments = Mathf.FloorToInt(length / step);
        step *= Mathf.Deg2Rad;
        if (segments > 1)
        {
            Vector3 previous = startMax;
            for (int i = 1; i <= segments; ++i)
            {
                Vector3 pos = new Vector3(Mathf.Sin( (step * i) + startRadian), 0, Mathf.Cos( (step * i) + startRadian)) * maxDistance;
                Gizmos.DrawLine(previous, pos);
                previous = pos;
            }
            Gizmos.DrawLine(previous, endMax);
        }
        else
        {
            Gizmos.DrawLine(forwardMin, startMin);
            Gizmos.DrawLine(forwardMin, endMin);
            Gizmos.DrawLine(forwardMax, startMax);
            Gizmos.DrawLine(forwardMax, endMax);
        }

        Gizmos.matrix = save;
    }

    #endregion Editor
}
