/*
 * Moves a flame projectile forward on each physics step and sphere-casts, with the
 * SphereCollider's radius, along the path covered since the previous step, damaging whatever the
 * cast reaches. Nothing in this code destroys it on a hit. It keeps moving and dealing damage
 * every step until it is the maximum distance away from the point Start recorded. The cast mode
 * chooses between the first hit only and every collider along the path.
 */
using UnityEngine;

[AddComponentMenu("Combat Kit/Projectiles/Flame")]
[RequireComponent(typeof(SphereCollider), typeof(Rigidbody))]
public class Flame : Projectile
{
    /// <summary>
    /// SphereCast damages only the nearest collider on a step; SphereCastAll damages every collider
    /// the sphere sweeps through.
    /// </summary>
    public enum CastMethod
    {
        SphereCast,
        SphereCastAll
    }
    
    [SerializeField]
    private CastMethod _castMethod;

    [SerializeField]
    private float _speed = 3.0f;

    [SerializeField]
    private float _impactSkinWidth = 0.1f;

    [SerializeField]
    private float _maxDistance = 200f;

    private float _minimumExtent;
    private float _partialExtent;
    /// <summary>
    /// The SphereCollider's own radius, without transform scale, used as the cast radius in
    /// FixedUpdate.
    /// </summary>
    private float _radius;
    private Vector3 _startPosition;
    private Vector3 _previousPosition;
    private Transform _transform;
    private Rigidbody _rigidBody;
    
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

    private void Awake()
    {
        _rigidBody = GetComponent<Rigidbody>();
        _transform = transform;

        Collider collider = GetComponent<Collider>();
        // Get minimum extent
        _minimumExtent = (Mathf.Min(Mathf.Min(collider.bounds.extents.x, GetComponent<Collider>().bounds.extents.y), GetComponent<Collider>().bounds.extents.z));
        // Calculate effective extent
        _partialExtent = _minimumExtent * (1.0f - _impactSkinWidth);
        // Separate radius value
        _radius = (collider as SphereCollider).radius;
    }

    private void Start()
    {
        _startPosition = _previousPosition = _rigidBody.position;
    }

    /// <summary>
    /// Damage is multiplied by the frame time, so dealDamage acts as a rate: 30 with a 0.02 s step
    /// gives 0.6 per step that hits. The same hit can reach Health, WeakPoint and Flammable, and a
    /// Flammable is ignited on every step it is hit.
    /// </summary>
    private void Hit(ref RaycastHit hit)
    {
        float damage = dealDamage * Time.deltaTime;

        // Damage
        Health health = hit.collider.GetComponent<Health>();

        if (health && health.recieveProjectileDamage)
        {
            health.DealDamage(damage);
        }

        // Weak Spot
        WeakPoint weakPoint = hit.collider.GetComponent<WeakPoint>();
        if (weakPoint)
        {
            weakPoint.Hit(damage);
        }

        // Flammable
        Flammable flammable = hit.collider.GetComponent<Flammable>();
        if (flammable)
        {
            flammable.Ignite();
        }
    }

    private void FixedUpdate ()
    {
        // Destroy after max distance is reached
        if ((Vector3.Distance(_startPosition, _rigidBody.position)) >= maxDistance)
        {
            Destroy(gameObject);
            return;
        }

        Vector3 v = _transform.forward * (_speed) * Time.fixedDeltaTime;
        _rigidBody.position += v;
        // Simple raytrace
        Vector3 rayDir = (_rigidBody.position - _previousPosition);
        float sqrLengthOfTravel = rayDir.sqrMagnitude;

        // Cast
        if (sqrLengthOfTravel > 0f)
        {
            float len = Mathf.Sqrt(sqrLengthOfTravel);
            if (_castMethod == CastMethod.SphereCastAll)
            {
                // Every collider swept this step takes damage, so overlapping targets are all hit
                // together.
                RaycastHit[] hits = Physics.SphereCastAll(_previousPosition, _radius, rayDir, len, layerMask.value);
                for (int i = 0; i < hits.Length; ++i )
                {
                    Hit(ref hits[i]);
                }
            }
            else
            {
                RaycastHit hitInfo;
                if (Physics.SphereCast(_previousPosition, _radius, rayDir, out hitInfo, len, layerMask.value))
                {
                    Hit(ref hitInfo);
                }
            }
        }

        // Saved so that the next cast covers only the next step's movement.
        _previousPosition = _rigidBody.position;
    }
    #endregion Monobehaviour Events

    #region Main Methods


    #endregion Main Methods

    #region Accessors

    #endregion Accessors

    #region Editor

    /// <summary>
    /// Draws the collider radius in semi-transparent orange at the transform, then restores the
    /// previous gizmo colour.
    /// </summary>
    private void OnDrawGizmos()
    {
        Vector3 center = this.transform.position;
        Color col = Gizmos.color;
        Gizmos.color = new Color(1, 0.5f, 0, 0.5f);
        Gizmos.DrawWireSphere(center, (collider as SphereCollider).radius);
        Gizmos.color = col;
    }

    #endregion Editor
}
