/*
 * Fires one projectile per call at a capped rate, and can bend each shot inside a cone that widens
 * during sustained fire. DoFire first checks the fire interval and then the ammo held by the
 * FireArm base. It then picks a direction, either straight from the fire point or a spray
 * direction, and spawns the projectile with damage from the controller when one is set. Finally it
 * plays effects and spends one round through ExpendAmmo. The single _lastFireTime stamp drives the
 * cooldown, isFiring and whether spray keeps growing, and Start sets _fireInterval from the rate.
 */
using UnityEngine;

[AddComponentMenu("Combat Kit/Firearms/Automatic")]
public class AutomaticFirearm : FireArm
{
    [System.Serializable]
    public class Spray
    {
        public bool enabled;
        [System.NonSerialized]
        public float inaccuracy;
        public float inaccuracyRate = 0.01f;
        public float maxInaccuracyRadius = 0.1f;

        /// <summary>
        /// Draws the maximum cone as a circle one unit ahead of t and the current inaccuracy in red
        /// on top, then restores the previous gizmo colour.
        /// </summary>
        public void DrawGizmo(Transform t)
        {
            Vector3 circleCenter = t.forward * 1f + t.position;
            Gizmos.DrawLine(t.position, circleCenter);

            DrawHelper.DrawGizmoCircle(circleCenter, t.forward, maxInaccuracyRadius, 16);

            if (inaccuracy != 0)
            {
                Color col = Gizmos.color;
                Gizmos.color = Color.red;
                DrawHelper.DrawGizmoCircle(circleCenter, t.forward, inaccuracy, 16);
                Gizmos.color = col;
            }
        }
    }

    [SerializeField]
    private GameObject _projectile;
    [SerializeField]
    private Transform _firePoint;
    [SerializeField]
    private MuzzleFlasher _muzzleFlasher;
    [SerializeField]
    private ShellEjector _shellEjector;
    [SerializeField]
    private AudioSource _fireSound;
    [SerializeField]
    private AudioSource _emptyClip;
    [SerializeField]
    private AudioSource _reloadClip;
    [SerializeField]
    private Spray _spray = new Spray();
    [SerializeField]
    private float _shellDespawnTimer = 6f;
    [SerializeField]
    private float _rateOfFire = 4;
    [SerializeField]
    private float _dealDamage = 4;

    /// <summary>
    /// Seconds between shots, 1 / rate; a rate of 4 gives 0.25 s.
    /// </summary>
    private float _fireInterval;
    private float _lastFireTime;

    public float rateOfFire
    {
        get
        {
            return _rateOfFire;
        }
        set
        {
            // The setter accepts rates down to 0.1, which is 10 s between shots, while Start
            // raises the serialized value to at least 1.
            _rateOfFire = Mathf.Max(0.1f, value);
            _fireInterval = 1.0f / _rateOfFire;
        }
    }

    public float dealDamage
    {
        get
        {
            return _dealDamage;
        }
        set
        {
            _dealDamage = value;
        }
    }

    public override bool isFiring
    {
        // Stays true for one interval after the last shot or empty-clip click.
        get { return Time.time < _lastFireTime + _fireInterval; }
    }

    void Awake()
    {
        if (!_firePoint)
        {
            // Without an assigned fire point, shots leave from this object's own position and
            // forward.
            _firePoint = transform;
        }
    }

    protected override void Start()
    {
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
                // The cast to int truncates the damage, so 4.9 becomes 4.
                projectile.dealDamage = (int)mainController.ComputeDamage(bullet, _dealDamage);
            }
            else
            {
                projectile.dealDamage = (int)_dealDamage;
            }
        }
        return bullet;
    }

    public override bool DoFire()
    {
        if (Time.time - _lastFireTime < _fireInterval)
        {
            return false;
        }

        if (isClipEmpty || !hasAmmo)
        {
            if (_emptyClip)
            {
                _emptyClip.Play();
            }
            // Stamping the time on an empty click limits the click sound to once per interval.
            _lastFireTime = Time.time;
            return false;
        }

        Vector3 forward = _firePoint.forward;

        if (_spray.enabled)
        {
            // Shots within two intervals of the previous one count as continuous. At the defaults
            // (rate 4, inaccuracyRate 0.01, max 0.1), a shot within 0.5 s grows the radius by 0.01
            // and reaches 0.1 after ten such shots; a longer pause resets it to zero.
            if (Time.time < _lastFireTime + _fireInterval * 2)
            {
                _spray.inaccuracy += _spray.inaccuracyRate;
                _spray.inaccuracy = Mathf.Min(_spray.inaccuracy, _spray.maxInaccuracyRadius);
            }
            else
            {
                _spray.inaccuracy = 0f;
            }

            // A random point on a disk of radius inaccuracy, one unit along the fire point's local
            // z, sets the shot direction; the radius is drawn uniformly, and zero inaccuracy
            // yields plain forward.
            float radius = Random.Range(0, _spray.inaccuracy);
            float angle = Random.Range(-180f, 180f) * Mathf.Deg2Rad;

            Vector3 sprayPoint;
            sprayPoint = new Vector3();
            sprayPoint.x = Mathf.Sin(angle) * radius;
            sprayPoint.y = Mathf.Cos(angle) * radius;
            sprayPoint.z = 1;
            sprayPoint = _firePoint.TransformPoint(sprayPoint);

            forward = (sprayPoint - _firePoint.position).normalized;

            Debug.DrawRay(_firePoint.position, forward);
        }

        CreateProjectile(_firePoint.position, forward);

        if (_shellEjector)
        {
            _shellEjector.DoEject();
        }

        if (_fireSound)
        {
            _fireSound.Play();
        }

        // ExpendAmmo runs after the projectile is spawned, so OnAmmoExpend and OnAmmoEmpty
        // handlers run with the shot already in the scene.
        ExpendAmmo();

        if (_muzzleFlasher)
        {
            _muzzleFlasher.DoFlash();
        }

        _lastFireTime = Time.time;
        return true;
    }

    public override bool DoReload()
    {
        if (_reloadClip)
        {
            _reloadClip.Play();
        }
        return base.DoReload();
    }
    void OnDrawGizmos()
    {
        if (_spray != null)
        {
            if (_spray.enabled)
            {
                // In edit mode Awake has not run, so the object's own transform is used when no
                // fire point is set.
                _spray.DrawGizmo(_firePoint ? _firePoint : transform);
            }
        }
    }
}
