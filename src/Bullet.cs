/*
 * Moves a projectile forward by hand on each physics step. When a step is longer than the
 * collider's smallest half-extent, it raycasts along that step and pulls the bullet back to just
 * before any hit point. Awake derives the extents used by that check. Start records where travel
 * began, so FixedUpdate can remove the bullet once it passes its maximum distance. Trigger and
 * collision callbacks both route into HitObject, which spawns effects, pushes rigid bodies, deals
 * damage, plays a sound and then destroys the bullet.
 */
using UnityEngine;
using System;

[AddComponentMenu("Combat Kit/Projectiles/Bullet")]
[RequireComponent(typeof(Rigidbody))]
public class Bullet : Projectile 
{

    #region Variables

    /// <summary>
    /// Units per second along the transform's forward axis; FixedUpdate multiplies it by the fixed
    /// time step, and HitObject also uses it as the push magnitude.
    /// </summary>
    [SerializeField]
    private float _speed;

    /// <summary>
    /// Fraction of the smallest extent that is given up when the bullet is pulled back from a
    /// raycast hit.
    /// </summary>
    [SerializeField]
    private float _impactSkinWidth = 0.1f;

    /// <summary>
    /// Impact effect used when the struck collider's ProjectileSurface supplies no particles of its
    /// own.
    /// </summary>
    [SerializeField]
    private GameObject _genericParticles;

    [SerializeField]
    private float _maxDistance = 200f;

    [SerializeField]
    private bool _impartForce;

    [SerializeField]
    private AudioClip _impactSound;

    /// <summary>
    /// Square of _minimumExtent, compared with the squared step length so that short steps need no
    /// square root.
    /// </summary>
    private float _sqrMinimumExtent;
    private float _minimumExtent;
    private float _partialExtent;
    /// <summary>
    /// Set in Start; the reference for the range limit and for the fallback ray direction in
    /// OnTriggerEnter.
    /// </summary>
    private Vector3 _startPosition;
    /// <summary>
    /// Rigidbody position at the end of the previous FixedUpdate; each step's raycast starts here.
    /// </summary>
    private Vector3 _previousPosition;
    private Transform _transform;
    private Rigidbody _rigidBody;
    private AudioSource _audio;

    #endregion Variables

    #region Public Properties

    public float speed
    {
        get { return _speed; }
        set { _speed = value; }
    }
    
    public float maxDistance
    {
        get { return _maxDistance; }
        set { _maxDistance = value; }
    }
    #endregion Public Properties

    #region Monobehaviour Events

    private void Awake ()
    {
        _rigidBody = GetComponent<Rigidbody>();
        _transform = transform;
        _audio = audio;
        // If no AudioSource exists, one is added with playOnAwake off, so it stays silent until a
        // hit.
        if (!_audio)
        {
            _audio = gameObject.AddComponent<AudioSource>();
            _audio.playOnAwake = false;
        }

        Collider collider = GetComponent<Collider>();
        // Get extents
        _minimumExtent = (Mathf.Min(Mathf.Min(collider.bounds.extents.x, GetComponent<Collider>().bounds.extents.y), GetComponent<Collider>().bounds.extents.z));
        // Example: extents (0.05, 0.05, 0.2) give a minimum extent of 0.05, a partial extent of
        // 0.045 and a squared extent of 0.0025.
        _partialExtent = _minimumExtent * (1.0f - _impactSkinWidth);
        _sqrMinimumExtent = _minimumExtent * _minimumExtent;
    }

    private void Start()
    {
        _startPosition = _previousPosition = _rigidBody.position;
    }

    private void FixedUpdate ()
    {
        // The range check runs before moving, so the bullet can exceed _maxDistance by up to one
        // step before it is removed.
        if ( (Vector3.Distance(_startPosition, _rigidBody.position)) >= _maxDistance)
        {
            Destroy(gameObject);
            return;
        }

        // Example: speed 100 with a 0.02 s fixed step moves the bullet 2 units per step.
        Vector3 v = _transform.forward * (_speed) * Time.fixedDeltaTime;
        _rigidBody.position += v;
        // Simple raytrace
        Vector3 rayDir = (_rigidBody.position - _previousPosition);
        float sqrLengthOfTravel = rayDir.sqrMagnitude;
        // Steps no longer than the smallest half-extent are left to the collider; only longer
        // steps are raycast from the previous position.
        if (sqrLengthOfTravel > _sqrMinimumExtent)
        {
            float len = Mathf.Sqrt(sqrLengthOfTravel);
            RaycastHit hitInfo;
            // Cast
            if (Physics.Raycast(_previousPosition, rayDir, out hitInfo, len, layerMask.value))
            {
                // Places the centre _partialExtent short of the hit point along the travel
                // direction. With extent 0.05 and skin 0.1, the collider overlaps the surface by
                // 0.005, which leaves it touching the surface.
                _rigidBody.position = hitInfo.point - (rayDir / len) * _partialExtent;
            }
        }
        
        // Stored after any pull-back, so the next ray starts where the bullet actually is.
        _previousPosition = _rigidBody.position;
    }

    /// <summary>
    /// A ProjectileSurface on the struck collider overrides the bullet's own sound and particles.
    /// Particles face along the normal and, when they carry a ParticleSystem, are destroyed after
    /// its duration. Health (only if it accepts projectile damage) and WeakPoint each receive the
    /// damage independently.
    /// </summary>
    private void HitObject(Vector3 point, Vector3 normal, Collider other)
    {
        // Effects
        ProjectileSurface surface = other.GetComponent<ProjectileSurface>();
        AudioClip sound = (surface && surface.impactSound) ? (surface.impactSound) : (_impactSound);
        GameObject particleObj = (surface && surface.impactParticles) ? surface.impactParticles : _genericParticles;
        if (particleObj)
        {
            GameObject obj = Instantiate(particleObj, point, Quaternion.LookRotation(normal)) as GameObject;
            obj.SetActive(true);
            ParticleSystem system = obj.particleSystem;
            if (system)
            {
                system.enableEmission = true;
                Destroy(obj, system.duration);
            }
        }

        if (_impartForce && other && other.rigidbody)
        {
            Rigidbody otherBody = other.rigidbody;
            // Pushes along the incoming direction with a magnitude equal to the bullet speed;
            // a kinematic body is not pushed.
            if (!otherBody.isKinematic)
            {
                otherBody.AddForceAtPosition(-normal * _speed, point, ForceMode.Force);
            }
        }

        // Damage
        Health health = other.GetComponent<Health>();
        if (health && health.recieveProjectileDamage)
        {
            health.DealDamage(dealDamage);
        }

        WeakPoint weakPoint = other.GetComponent<WeakPoint>();
        if (weakPoint)
        {
            weakPoint.Hit(dealDamage);
        }
        
        if (sound && _audio)
        {
            AudioPlayer.PlayAtPoint(_audio, sound);
        }

        // The bullet is always destroyed after its first impact.
        Destroy(gameObject);

    }

    /// <summary>
    /// A trigger gives no contact point, so the last step is raycast again to find one. If that ray
    /// misses, the midpoint of the step and the reversed step direction are used instead.
    /// </summary>
    private void OnTriggerEnter(Collider other)
    {
        Vector3 rayDir = _rigidBody.position - _previousPosition;

        // If the bullet collided without its position changing, then use the line from it's start point, to where it wanted to go
        if (rayDir == Vector3.zero)
        {
            rayDir = (_rigidBody.position - _startPosition) * 0.01f;
        }

        RaycastHit hitInfo;

        // The ray length equals rayDir's length, so it covers only the last step, or a hundredth
        // of the whole flight when the bullet had not moved.
        if (Physics.Raycast(_previousPosition, rayDir, out hitInfo, rayDir.magnitude, layerMask.value))
        {
            HitObject(hitInfo.point, hitInfo.normal, other);
        }
        else
        {
            Vector3 normal = -Vector3.Normalize(rayDir);
            HitObject(Vector3.Lerp(_rigidBody.position, _previousPosition, 0.5f), normal, other);
        }
    }

    private void OnCollisionEnter(Collision collision)
    {
        // Only the first contact is used; HitObject destroys the bullet, so later contacts are not
        // handled.
        ContactPoint contact = collision.contacts[0];
        HitObject(contact.point, contact.normal, contact.otherCollider);
    }
    #endregion Monobehaviour Events

    #region Main Methods


    #endregion Main Methods

    #region Accessors

    #endregion Accessors

    #region Editor

    #endregion Editor
}
