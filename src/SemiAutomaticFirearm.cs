/*
 * Weapon that fires one projectile per trigger pull. Besides the rate cap, DoFire refuses calls
 * that arrive within two frames of the last recorded frame, so calling it every frame fires once
 * and then nothing until the calls stop. Damage comes from the controller when one is set, and
 * each shot spends one round through the FireArm base.
 */
using UnityEngine;

[AddComponentMenu("Combat Kit/Firearms/Semi Automatic")]
public class SemiAutomaticFirearm : FireArm
{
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
    private float _rateOfFire = 4;
    [SerializeField]
    private float _dealDamage = 4;

    private float _fireInterval;
    private float _lastFireTime;
    private int _lastFireFrame;

    public float rateOfFire
    {
        get
        {
            return _rateOfFire;
        }
        set
        {
            // Rates below 0.1 become 0.1, so shots are at most 10 s apart.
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
        _rateOfFire = Mathf.Max(0.1f, _rateOfFire);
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
        // Held input blocks itself: after a shot at frame 100, a call at 101 is refused and
        // records 101, a call at 102 records 102, and so on. Only a gap of more than two frames
        // without calls gets past this check.
        if (Time.frameCount - _lastFireFrame <= 2)
        {
            _lastFireFrame = Time.frameCount;
            return false;
        }

        // Cooldown refusals do not record the frame, so a trigger pressed again during the
        // cooldown and held fires as soon as the interval ends.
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

            // An empty click records both frame and time, so a held trigger clicks once per press.
            _lastFireFrame = Time.frameCount;
            _lastFireTime = Time.time;
            return false;
        }

        CreateProjectile(_firePoint.position, _firePoint.forward);

        if (_shellEjector)
        {
            _shellEjector.DoEject();
        }

        if (_fireSound)
        {
            _fireSound.Play();
        }

        ExpendAmmo();

        if (_muzzleFlasher)
        {
            _muzzleFlasher.DoFlash();
        }

        _lastFireTime = Time.time;
        _lastFireFrame = Time.frameCount;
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
}
