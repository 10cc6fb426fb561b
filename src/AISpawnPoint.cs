/*
 * Marks a spawn location with an editor icon. When detection is on, it counts colliders on the
 * target layers inside a trigger sphere of _detectRadius. Each matching entry raises OnDetect with
 * this spawn point, and hasDetectedTargets stays true while the count is above zero.
 */
using UnityEngine;


public class AISpawnPoint : MonoBehaviour
{
    [SerializeField]
    private bool _detectTargets;
    
    [SerializeField]
    private float _detectRadius = 2.0f;
    
    /// <summary>
    /// What layer will the spawn detect?
    /// </summary>
    [SerializeField]
    private LayerMask _targetMask;

    // How many targets are within our spawn range?
    private int _detected = 0;

    /// <summary>
    /// Do we contain any detectable targets
    /// </summary>
    public bool hasDetectedTargets { get{ return _detected > 0; } }

    public event AISpawnPointHandler OnDetect;

    SphereCollider _collider;

    void Awake()
    {
        if (!_detectTargets)
        {
            return;
        }

        // The trigger is added once, in Awake, from the serialized radius, so later changes to
        // _detectTargets or _detectRadius do not affect it.
        _collider = gameObject.AddComponent<SphereCollider>();
        _collider.radius = _detectRadius;
        _collider.isTrigger = true;

        _collider.hideFlags = HideFlags.HideInHierarchy | HideFlags.DontSaveInEditor | HideFlags.NotEditable;
    }

    void OnDrawGizmos()
    {
        Gizmos.DrawIcon(transform.position, "ai_spawn.png");

        if (!_detectTargets)
        {
            return;
        }

        Color col = Gizmos.color;
        Gizmos.color = Color.cyan;
        Gizmos.DrawWireSphere(transform.position, _detectRadius);
        
        Gizmos.color = col;
    }

    void OnTriggerEnter(Collider other)
    {
        // Shifting 1 left by the layer number gives that layer's mask bit (layer 8 gives 256), so
        // only layers set in _targetMask pass.
        if (((1 << other.gameObject.layer) & _targetMask.value) != 0)
        {
            _detected++;

            if (OnDetect != null)
            {
                OnDetect(this);
            }
        }
    }

    void OnTriggerExit(Collider other)
    {
        if (((1 << other.gameObject.layer) & _targetMask.value) != 0)
        {
            _detected--;
        }
    }
}
