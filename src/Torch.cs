/*
 * Links a Light with an optional capsule beam collider. Enabling or disabling the component
 * switches both, and FixedUpdate can shorten the beam to the first hit within the light's range on
 * the chosen layers.
 */
using UnityEngine;

[RequireComponent(typeof(Light))]
public class Torch : MonoBehaviour {

    [SerializeField]
    private CapsuleCollider _beamCollider;

    [SerializeField]
    private bool _resizeCollider;

    [SerializeField]
    private LayerMask _layerMask;

    private Transform _transform;
    private Transform _beamTransform;
    private Light _light;

    public Vector3 position {
        get { return _transform.position; }
    }

    private void Awake() {
        // RequireComponent guarantees that a Light exists, and OnEnable and OnDisable use it
        // without a check.
        _light = light;
        _transform = transform;

        if(_beamCollider) {
            _beamTransform = _beamCollider.transform;
        }
    }

    void OnEnable() {
        _light.enabled = true;

        if(_beamCollider) {
            _beamCollider.enabled = true;
        }
    }

    void OnDisable() {
        _light.enabled = false;

        if(_beamCollider) {
            _beamCollider.enabled = false;
        }
    }

    private void FixedUpdate() {
        if (_resizeCollider && _beamTransform) {
            Ray ray = new Ray(_transform.position, _transform.forward);
            RaycastHit hit;

            // shoot a ray to check if we hit something to cut the beam
            if (Physics.Raycast(ray, out hit, _light.range, _layerMask.value)) {
                // The capsule is centred halfway along the ray. A hit at 6 units sets its local z
                // to 3 and its height to 6. When nothing is hit, the last length stays.
                Vector3 pos = new Vector3(0f, 0f, hit.distance * 0.5f);
                _beamTransform.localPosition = pos;
                _beamCollider.height = hit.distance;
            }
        }
    }
}
