/*
 * Shows a muzzle flash for a fixed number of frames: DoFlash enables the flash renderer and light,
 * jitters the transform's rotation and scale around the pose captured in Start, and may spawn a
 * particle effect. LateUpdate switches the renderer and light off once _flashFrameLength frames
 * have passed. _flashFrame holds the frame of the last flash, or -1 when none is showing, and also
 * spaces flashes at least _flashFrameLength + _flashInterval frames apart.
 */
using UnityEngine;

[AddComponentMenu("Combat Kit/Effects/Muzzle Flasher")]
public class MuzzleFlasher : MonoBehaviour {
    [SerializeField] private GameObject _particlePrefab;
    [SerializeField] private Renderer _flashRenderer;
    [SerializeField] private Light _flashLight;
        
    [SerializeField] private bool _enableRotations = true;
    [SerializeField] private float _minRotateX = -5.0f;
    [SerializeField] private float _maxRotateX = 5.0f;
    [SerializeField] private float _minRotateY = -5.0f;
    [SerializeField] private float _maxRotateY = 5.0f;
    [SerializeField] private float _minSpinRate = 10.0f;
    [SerializeField] private float _maxSpinRate = 20.0f;

    [SerializeField] private bool _enableScaling = true;
    [SerializeField] private Vector3 _scaleVariant = new Vector3(0.1f, 0.1f, 0.3f);

    [SerializeField] private int _flashFrameLength = 2;
	[SerializeField] private int _flashInterval = 1;

    private Vector3 _rotation;
    private Vector3 _scale;

    private Transform _transform;
    private int _flashFrame = -1;

    private void Awake()
    {
        _transform = transform;

        if (_flashRenderer)
        {
            // The flash starts hidden until the first DoFlash.
            _flashRenderer.enabled = false;
        }

        if (_flashLight)
        {
            _flashLight.enabled = false;
        }
    }
    
    private void Start()
    {
        // This rest pose is what every flash offsets from, so the x and y jitter and the scale do
        // not build up from one flash to the next.
        _rotation = _transform.localEulerAngles;
        _scale = _transform.localScale;
    }

    private void DoParticles()
    {
        GameObject particleObj = Instantiate(_particlePrefab, _transform.position, _transform.rotation) as GameObject;

        // The particle object is destroyed after its particle system's duration, so the prefab
        // needs a particle system here.
        Destroy(particleObj, particleObj.particleSystem.duration);
    }

    [ContextMenu("Flash")]
    public void DoFlash()
    {
		// With the defaults of 2 and 1, a flash in frame 100 blocks further flashes until frame
		// 103; before any flash _flashFrame is -1, so the test passes.
		if (Time.frameCount < _flashFrame + _flashFrameLength + _flashInterval)
			return;

        if (_enableRotations)
        {
            // Only the spin around z accumulates across flashes.
            _rotation.z += Random.Range(_minSpinRate, _maxSpinRate);
            Vector3 targetRotation = _rotation;
            targetRotation.x = _rotation.x + Random.Range(_minRotateX, _maxRotateX);
            targetRotation.y = _rotation.y + Random.Range(_minRotateY, _maxRotateY);
            _transform.localEulerAngles = targetRotation;
        }

        if (_enableScaling)
        {
            Vector3 targetScale = _scale;
            // Scale only grows: each axis lands between its rest value and that value plus its
            // variant.
            targetScale.x = Random.Range(_scale.x, _scale.x + _scaleVariant.x);
            targetScale.y = Random.Range(_scale.y, _scale.y + _scaleVariant.y);
            targetScale.z = Random.Range(_scale.z, _scale.z + _scaleVariant.z);
            _transform.localScale = targetScale;
        }

        if (_flashLight)
        {
            _flashLight.enabled = true;
        }
        
        if (_flashRenderer)
        {
            _flashRenderer.enabled = true;
        }

        if (_particlePrefab)
        {
            DoParticles();
        }

        _flashFrame = Time.frameCount;
    }

	private void LateUpdate()
	{
		if (_flashFrame == -1)
			return;

		// With the default length of 2, a flash in frame 100 is switched off in the LateUpdate of
		// frame 102.
		if (Time.frameCount < _flashFrame + _flashFrameLength)
			return;

		if (_flashLight)
		{
			_flashLight.enabled = false;
		}

		if (_flashRenderer)
		{
			_flashRenderer.enabled = false;
		}

		_flashFrame = -1;
	}
}
