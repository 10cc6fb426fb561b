/*
 * Fires timed bursts of flame. One DoFire starts a burst lasting burnLength and spends one round.
 * During the burst, FixedUpdate spawns flame projectiles every emit interval while the particle
 * effect and light run, and it stops them when the burst ends. Each flame's lifetime is the burst
 * time left, so it is destroyed when its burst ends. Start builds a particle instance, and
 * SetParticlePrefab rebuilds it; it is parented either to the fire point or to a separate
 * constraint object that LateUpdate advances.
 */
using UnityEngine;

[AddComponentMenu("Combat Kit/Firearms/Flamethrower")]
public class FlamethrowerFirearm : FireArm
{
    [SerializeField]
    private GameObject _projectile;
    [SerializeField]
    private GameObject _particlePrefab;
    [SerializeField]
    private Transform _firePoint;
    [SerializeField]
    private AudioSource _fireSound;
    [SerializeField]
    private AudioSource _emptyClip;
    [SerializeField]
    private AudioSource _reloadClip;
    /// <summary>
    /// When true, the particles hang under a separate constraint object rather than under the fire
    /// point itself.
    /// </summary>
    [SerializeField]
    private bool _particlesToConstraint = true;
    [SerializeField]
    private float _rateOfEmittion = 4;
    [SerializeField]
    private float _burnLength = 6;
    [SerializeField]
    private float _burnDistance = 6;
    [SerializeField]
    private float _dealDamage = 4;
    private AudioSource _audio;

    private ParticleGrp _particleGrp;
    private GameObject _particleInstance;
    private Transform _transform;
    private ParentConstraint _constraint;
    private bool _isFiring;
    private float _startBurnTime;
    private float _lastEmitTime;
    private float _emitInterval;

    public GameObject particlePrefab
    {
        get
        {
            return _particlePrefab;
        }
    }

    public void SetParticlePrefab(GameObject gameObj)
    {
        _particlePrefab = gameObj;

        // Rebuilds only when particles already exist; otherwise Start creates them.
        if (_particleInstance)
        {
            CreateParticles();
        }
    }

    public float burnLength
    {
        get
        {
            return _burnLength;
        }
        set
        {
            _burnLength = value;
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

    void Awake()
    {
        if (!_firePoint)
        {
            _firePoint = transform;
        }

        _audio = audio;

        if (_fireSound && !_audio)
        {
            _audio = gameObject.AddComponent<AudioSource>();
            _audio.playOnAwake = false;
        }
    }

    protected override void Start()
    {
        // Rates below 0.2 are raised to it, so flames spawn at least every 5 s; the default 4
        // gives 0.25 s.
        _emitInterval = 1.0f / Mathf.Max(0.2f, _rateOfEmittion);
        // Starting one burn length in the past lets the first DoFire pass its cooldown at once.
        _startBurnTime = -_burnLength;

        if (_particlePrefab)
        {
            CreateParticles();
        }

        base.Start();
    }

    private void CreateParticles()
    {
        // Replacing the particles destroys the previous instance and, in constraint mode, its
        // constraint object.
        if (_particleInstance)
        {
            _particleGrp = null;
            Destroy(_particleInstance);

            if (_particlesToConstraint)
            {
                Destroy(_constraint.gameObject);
            }
        }

        _particleInstance =
            Instantiate(_particlePrefab, _firePoint.position, _firePoint.rotation) as GameObject;

        _particleGrp = _particleInstance.GetComponent<ParticleGrp>();

        if (!_particleGrp)
        {
            _particleGrp = _particleInstance.AddComponent<ParticleGrp>();
        }

        // Particles stay idle until DoFire calls Emit.
        _particleGrp.StopEmitting();

        Transform particleTransform = _particleInstance.transform;

        if (_particlesToConstraint)
        {
            GameObject constraintObject =
                new GameObject(string.Format("{0}_Constraint", _particlePrefab.name));

            constraintObject.transform.position = _firePoint.position;
            constraintObject.transform.rotation = _firePoint.rotation;

            ParentConstraint constraint = constraintObject.AddComponent<ParentConstraint>();
            constraint.updateMethod = ConstraintUpdateMethods.Late;
            constraint.target = _firePoint;
            constraint.maintainOffset = false;

            // The constraint object is created without a parent, so the particles move with it;
            // its target is _firePoint, and LateUpdate calls its UserUpdate each frame.
            particleTransform.parent = constraint.transform;
            _constraint = constraint;
        }
        else
        {
            particleTransform.parent = _firePoint;
        }
    }

    private GameObject CreateProjectile(Vector3 position, Vector3 forward)
    {
        Quaternion rot = Quaternion.LookRotation(forward);
        GameObject flame = (GameObject)Instantiate(_projectile, position, rot);
        Projectile projectile = flame.GetComponent<Projectile>();

        if (projectile)
        {
            if (mainController)
            {
                projectile.dealDamage = (int)mainController.ComputeDamage(flame, _dealDamage);
            }
            else
            {
                projectile.dealDamage = (int)_dealDamage;
            }
        }

        if (projectile is Flame)
        {
            Flame flameScript = projectile as Flame;
            // Flame projectiles get the burst's reach as their maxDistance.
            flameScript.maxDistance = _burnDistance;
        }

        // Lifetime is the time left in the burst: with burnLength 6, a flame spawned 2 s in lives
        // 4.01 s, so all flames of a burst vanish together.
        float delta = _burnLength - (Time.time - _startBurnTime);
        Destroy(flame, delta + 0.01f);

        return flame;
    }

    public override bool DoFire()
    {
        // No new burst can start until the current one's burnLength has elapsed.
        if (Time.time - _startBurnTime < _burnLength)
        {
            return false;
        }

        if (isClipEmpty || !hasAmmo)
        {
            if (_emptyClip)
            {
                _emptyClip.Play();
            }
            // An empty click starts a dry burst period, so the click sound repeats at most once
            // per burnLength.
            _startBurnTime = Time.time;
            return false;
        }

        // The burst starts before its first flame, which is destroyed when the burst ends.
        _startBurnTime = Time.time;
        CreateProjectile(_firePoint.position, _firePoint.forward);

        if (_particleGrp && !_particleGrp.isEmitting)
        {
            _particleGrp.Emit();
        }

        ExpendAmmo();

        if (light)
        {
            light.enabled = true;
        }

        if (_fireSound)
        {
            _fireSound.Play();
        }

        // Time.time is fixed within a frame, so this matches the stamp above; setting
        // _lastEmitTime makes FixedUpdate wait a full interval before the next flame.
        _lastEmitTime = _startBurnTime = Time.time;
        _isFiring = true;
        return true;
    }

    void FixedUpdate()
    {
        if (!_isFiring)
        {
            return;
        }

        // Spawns at most one flame per FixedUpdate call, so intervals shorter than the physics
        // step are capped by that step.
        if (Time.time - _lastEmitTime > _emitInterval)
        {
            CreateProjectile(_firePoint.position, _firePoint.forward);
            _lastEmitTime = Time.time;
        }

        // At burst end, particles and light stop; flames already spawned are removed by their own
        // Destroy timers.
        if (Time.time - _startBurnTime > _burnLength)
        {
            if (_particleGrp)
            {
                _particleGrp.StopEmitting();
            }

            if (light)
            {
                light.enabled = false;
            }

            _isFiring = false;
        }
    }

    void LateUpdate()
    {
        if (_constraint)
        {
            // Advances the constraint after all Update calls of the frame.
            _constraint.UserUpdate();
        }
    }

    public override bool isFiring
    {
        get { return _isFiring; }
    }
}
