/*
 * Launches a Volley prefab from this transform, either toward a target point or over a distance
 * along this transform, and rate-limits shots by _fireRate seconds.
 */
using UnityEngine;

[AddComponentMenu("DalviTra/Weapons/Volley Controller")]
public class VolleyController : ProjectileController {
    [SerializeField] private GameObject _volleyPrefab;
    [SerializeField] private float _fireRate = 1.0f;
	private Transform _transform;
    private float _lastFireTime;
	
	private void Awake()
	{
		_transform = transform;
	}

    /// <summary>
    /// True only with a prefab assigned and once _fireRate seconds have passed; with a rate of 1, a
    /// shot at time 5.0 allows the next from 6.0.
    /// </summary>
    public override bool canFire {
        get { return _volleyPrefab && (Time.time - _lastFireTime >= _fireRate); }
    }

    public override void Fire(Vector3 target)
    {
        GameObject volleyObj = Instantiate(_volleyPrefab, _transform.position, _transform.rotation) as GameObject;

        if (volleyObj.GetComponent<Volley>())
        {
            Volley volley = volleyObj.GetComponent<Volley>();

            volley.Fire(_transform.position, target);

            Debug.DrawLine(_transform.position, target);
        }

        // The timestamp is updated even when the spawned object lacks a Volley, so that still
        // counts as a shot.
        _lastFireTime = Time.time;
    }

    public void Fire(float distance)
    {
        GameObject volleyObj = Instantiate(_volleyPrefab, _transform.position, _transform.rotation) as GameObject;

        if (volleyObj.GetComponent<Volley>())
        {
            Volley volley = volleyObj.GetComponent<Volley>();

            volley.Fire(distance, _transform);
        }

        _lastFireTime = Time.time;
    }
}
