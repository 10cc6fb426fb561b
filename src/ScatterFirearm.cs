/*
 * Shotgun-style weapon: each DoFire spends one round yet spawns _shots projectiles, each dealing
 * damagePerShot. Each pellet leaves from a random point within _muzzleRadius of the fire point. It
 * heads for a point at the same angle within _scatterRadius on a plane _scatterDistance ahead, so
 * the pellets fan out into a cone. A fire interval that DoFire stamps and isFiring reads limits
 * the rate.
 */
using UnityEngine;

[AddComponentMenu("Combat Kit/Firearms/Scatter")]
public class ScatterFirearm : FireArm
{
    [SerializeField]
    private MuzzleFlasher _muzzleFlasher;
    [SerializeField]
    private ShellEjector _shellEjector;
    [SerializeField]
    private GameObject _projectile;
    [SerializeField]
    private Transform _firePoint;
    [SerializeField]
    private AudioSource _fireSound;
    [SerializeField]
    private AudioSource _emptyClip;
    [SerializeField]
    private AudioSource _reloadClip;
    [SerializeField]
    private float _damagePerShot = 5;
    [SerializeField]
    private int _shots = 10;
    [SerializeField]
    private float _muzzleRadius = 0.05f;
    [SerializeField]
    private float _scatterRadius = 1f;
    /// <summary>
    /// Not serialized, so the scatter plane sits 5 units ahead.
    /// </summary>
    private float _scatterDistance = 5;
    [SerializeField]
    private float _rateOfFire = 4;

    private float _lastFireTime;
    private float _fireInterval;

    public float damagePerShot
    {
        get
        {
            return _damagePerShot;
        }
        set
        {
            _damagePerShot = value;
        }
    }

    public int shots
    {
        get
        {
            return _shots;
        }
        set
        {
            _shots = value;
        }
    }

    public float scatterRadius
    {
        get
        {
            return _scatterRadius;
        }
        set
        {
            _scatterRadius = value;
        }
    }

    public float rateOfFire
    {
        get
        {
            return _rateOfFire;
        }
        set
        {
            // Rates below 1 become 1, so the interval never exceeds 1 s.
            _rateOfFire = Mathf.Max(1f, value);
            _fireInterval = 1.0f / _rateOfFire;
        }
    }

    public override bool isFiring
    {
        get { return Time.time < _lastFireTime + _fireInterval; }
    }

    void Awake()
    {
        if (!_firePoint)
        {
            _firePoint = transform;
        }
    }

    protected override void Start()
    {
        // Rates below 1 are raised to 1, here and in the property setter.
        _rateOfFire = Mathf.Max(1f, _rateOfFire);
        _fireInterval = 1.0f / _rateOfFire;
        base.Start();
    }

    private GameObject CreateProjectile(Vector3 position, Vector3 forward)
    {
        Quaternion rot = Quaternion.LookRotation(forward);
        GameObject bullet = (GameObject)Instantiate(_projectile, position, rot);

        Projectile projectile = bullet.GetComponent<Projectile>();

        if (projectile)
        {
            if (mainController)
            {
                // Damage is per pellet and cast to int.
                projectile.dealDamage = (int)mainController.ComputeDamage(bullet, _damagePerShot);
            }
            else
            {
                projectile.dealDamage = (int)_damagePerShot;
            }
        }
        return bullet;
    }

    public override bool DoFire()
    {
        if (Time.time < _lastFireTime + _fireInterval)
        {
            return false;
        }

        // The empty click stamps the time, so it repeats at most once per interval.
        if (isClipEmpty || !hasAmmo)
        {
            if (_emptyClip)
            {
                _emptyClip.Play();
            }
            _lastFireTime = Time.time;
            return false;
        }

        for (int i = 0; i < _shots; i++)
        {
            // The two radii are drawn separately but share one angle, so the muzzle offset and the
            // target lie on the same side of the axis. With the defaults, the widest pellet is
            // close to atan(1 / 5) ≈ 11.3° off axis.
            float scatterRadius = Random.Range(0f, _scatterRadius);
            float radius = Random.Range(0, _muzzleRadius);
            float angle = Random.Range(-180f, 180f) * Mathf.Deg2Rad;

            Vector3 muzzlePoint;
            muzzlePoint = new Vector3();
            muzzlePoint.x = Mathf.Sin(angle) * radius;
            muzzlePoint.y = Mathf.Cos(angle) * radius;
            // Muzzle points lie in the fire point's local XY plane (z = 0).
            muzzlePoint = _firePoint.TransformPoint(muzzlePoint);

            Vector3 scatterPoint;
            scatterPoint = new Vector3();
            scatterPoint.x = Mathf.Sin(angle) * scatterRadius;
            scatterPoint.y = Mathf.Cos(angle) * scatterRadius;
            scatterPoint.z = _scatterDistance;
            scatterPoint = _firePoint.TransformPoint(scatterPoint);

            Vector3 dir = (scatterPoint - muzzlePoint).normalized;
            CreateProjectile(muzzlePoint, dir);

            Debug.DrawRay(muzzlePoint, scatterPoint - muzzlePoint);
        }

        if (_fireSound)
        {
            _fireSound.Play();
        }

        // One round covers the whole volley.
        ExpendAmmo();

        if (_muzzleFlasher)
        {
            _muzzleFlasher.DoFlash();
        }

        if (_shellEjector)
        {
            _shellEjector.DoEject();
        }

        _lastFireTime = Time.time;
        return true;
    }

    void OnDrawGizmos()
    {
        // Draws the scatter circle 5 units ahead; in edit mode without a fire point, the object's
        // own transform is used.
        Transform t = _firePoint ? _firePoint : transform;
        Vector3 circleCenter = t.forward * _scatterDistance + t.position;
        Gizmos.DrawLine(t.position, circleCenter);

        DrawHelper.DrawGizmoCircle(circleCenter, t.forward, _scatterRadius, 16);
    }
}
