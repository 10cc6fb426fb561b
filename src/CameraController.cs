/*
 * Orbits a camera around a target point, keeps it out of walls and eases it into place each frame.
 * Orbit accumulates yaw and pitch. Each LateUpdate clamps pitch and distance, then computes the
 * orbit position and linecasts from the target to the near-plane corners there, pulling the camera
 * in until the view is clear or the check limit is reached. UpdatePosition then smooths the camera
 * toward that position and aims it at TargetPosition. Awake must run first, because it resolves
 * the camera and caches both transforms.
 */
using UnityEngine;

// Third person camera controller...

public class CameraController : MonoBehaviour
{
	/// <summary>
	/// Current orbit distance. Occlusion steps and SmoothDamp rewrite it, and LateUpdate clamps it
	/// into next frame's _desiredDistance.
	/// </summary>
	public float _distance = 4.0f;
	[SerializeField] private Camera _camera;
	public LayerMask _layerMask;
	public Transform _target;
	
	public float _minDistance = 2.0f;
	public float _maxDistance = 10.0f;
	
	/// <summary>
	/// SmoothDamp time for distance. CheckIfOccluded replaces it with _distanceResumeSmooth on
	/// every call.
	/// </summary>
	public float _distanceSmooth = 0.05f;
	public float _distanceResumeSmooth = 1.0f;
	public float _xSmooth = 0.001f;
	public float _ySmooth = 0.1f;

	public float _occlusionRadius = 0.5f;
	public float _occlusionDistanceStep = 0.5f;
	/// <summary>
	/// Caps the step-ins made in one LateUpdate before the distance jumps straight to the nearest
	/// hit.
	/// </summary>
	public int _maxOcclusionChecks = 10;
	
	public float _minYLimit = 5.0f;
	public float _maxYLimit = 80.0f;
	public float _targetYOffset = 0.7f; // look at center around head height instead of zero height
	
	/// <summary>
	/// SmoothDamp velocity state, kept between frames: one per axis plus one for distance.
	/// </summary>
	private float _velocityX = 0.0f;
	private float _velocityY = 0.0f;
	private float _velocityZ = 0.0f;
	private float _velocityDist = 0.0f;
	private float _startDistance = 0.0f;
	
	private Vector3 _currentPosition;
	private float _desiredDistance = 0.0f;
	
	private Vector3 _desiredPosition;
	/// <summary>
	/// x holds yaw and y holds pitch, in degrees; CalculatePosition receives them in swapped order.
	/// </summary>
	private Vector2 _desiredOrbit = Vector2.zero;
	private Vector2 _startOrbit = Vector2.zero;
	
	/// <summary>
	/// Distance before occlusion pulled the camera in, so ResetDesiredDistance can return to it
	/// once the view is clear.
	/// </summary>
	private float _preOccludedDistance = 0.0f;

	private Transform _cameraTransform;
	private Transform _transform;
	
	/// <summary>
	/// Gets the attached Unity Camera.
	/// </summary>
	public Camera attachedCamera
	{
		get { return _camera; }
	}
	
	/// <summary>
	/// Camera forward vector.
	/// </summary>
	public Vector3 forward
	{
		get { return _cameraTransform.forward; }
	}
	
	/// <summary>
	/// Camera right vector.
	/// </summary>
	public Vector3 right
	{
		get { return _cameraTransform.right; }
	}
	
	/// <summary>
	/// Camera up vector.
	/// </summary>
	public Vector3 up
	{
		get { return _cameraTransform.up; }
	}
	
	/// <summary>
	/// Gets the camera's transform.
	/// </summary>
	public Transform cameraTransform
	{
		get { return _cameraTransform; }
	}
	
	private void Awake()
	{
		// ensure we have a camera
		if (!_camera)
		{
			_camera = Camera.main;
		}
		
		_cameraTransform = _camera.transform;
		_transform = transform;
	}
	
	private void Start()
	{
		_startDistance = _desiredDistance = _distance;
		Vector3 angles = _transform.localRotation.eulerAngles;
		// Only yaw is read from the rotation; pitch always starts at zero.
		_startOrbit = _desiredOrbit = new Vector2(angles.y, 0.0f);
		
		CalculateDesiredPosition();
	}
	
	/// <summary>
	/// State machine dependent reset function.
	/// </summary>
	private void Reset()
	{
		_distance = _startDistance;
		_desiredOrbit = _startOrbit;
		
		CalculateDesiredPosition();
	}
	
	private void OnLevelWasLoaded()
	{
		// Reacquires Camera.main if the referenced camera is gone, then restores the framing
		// captured in Start.
		if (!_camera)
		{
			_camera = Camera.main;
			_cameraTransform = _camera.transform;
		}
		
		_distance = _startDistance;
		_desiredOrbit = _startOrbit;
		CalculateDesiredPosition();
	}
	
	/// <summary>
	/// Wraps the angle by 360 until it lies within -360..360, then clamps it. For example, 370
	/// becomes 10 and stays 10 within 5..80, while -400 becomes -40 and clamps to 5.
	/// </summary>
	public static float ClampAngle(float angle, float min, float max)
	{
		// normalize angle (-360/360) 
		while (angle < -360 || angle > 360)
		{
			if (angle < -360)
			{
				angle += 360;
			}
			if (angle > 360)
			{
				angle -= 360;
			}
		}

		return Mathf.Clamp(angle, min, max);
	}
	
	// This code will create clip plane points that do not clip with the near plane. Use just like Camera.CalculateFrustumCorners

	public static ClipPlanePoints ClipPlaneAtNear(Camera camera, Vector3 pos)
	{
		// A null camera gets this zero-valued struct back, with every corner at the origin.
		ClipPlanePoints clipPlanePoints = new ClipPlanePoints();

		if (camera ==  null) 
		{
			return clipPlanePoints;
		}
		
		var transform = camera.transform;
		
		var halfFOV = (camera.fieldOfView / 2) * Mathf.Deg2Rad;
		var aspect = camera.aspect;
		var distance = camera.nearClipPlane;
		
		// Half-height of the near plane. A 60 degree FOV and 0.3 near plane give 0.3 × tan 30° ≈
		// 0.173; a 16:9 aspect then gives a half-width of about 0.308.
		var height = distance * Mathf.Tan(halfFOV);
		var width = height * aspect;
		
		// Corners use the camera's current axes, not an orientation derived from pos.
		clipPlanePoints.lowerRight = pos + transform.right * width;
		clipPlanePoints.lowerRight -= transform.up * height;
		clipPlanePoints.lowerRight += transform.forward * distance;

		clipPlanePoints.lowerLeft = pos - transform.right * width;
		clipPlanePoints.lowerLeft -= transform.up * height;
		clipPlanePoints.lowerLeft += transform.forward * distance;

		clipPlanePoints.upperRight = pos + transform.right * width;
		clipPlanePoints.upperRight += transform.up * height;
		clipPlanePoints.upperRight += transform.forward * distance;

		clipPlanePoints.upperLeft = pos - transform.right * width;
		clipPlanePoints.upperLeft += transform.up * height;
		clipPlanePoints.upperLeft += transform.forward * distance;

		return clipPlanePoints;
	}

	public struct ClipPlanePoints 
	{
		public Vector3 upperLeft;
		public Vector3 upperRight;
		public Vector3 lowerLeft;
		public Vector3 lowerRight;
	}

	public Vector3 TargetPosition
	{
		get
		{
			Vector3 targetPosition;
			if (_target)
			{
				targetPosition = _target.position; // controller
			}
			else if (!_transform)
			{
				// Used only when Awake has not yet cached _transform.
				targetPosition = transform.position; // not sure what this is for yet, it is only used for self...
			}
			else
			{
				targetPosition = _transform.position; // old
			}

			targetPosition.y += _targetYOffset;

			return targetPosition;
		}
	}

	private Vector3 CalculatePosition(float rotationX, float rotationY, float distance)
	{
		Vector3 direction = new Vector3(0, 0, -distance);
		Quaternion rotation = Quaternion.Euler(rotationX, rotationY, 0);
		// The offset (0,0,-distance) places the camera behind the target along the rotated forward
		// axis.
		return TargetPosition + rotation * direction;
	}
	
	// If the camera clipped with a wall it will see if it can reposition closer so it does not clip with walls and ceilings, it is the responsibility of 
	// whatever is rendering the camera's view to do this or not (i.e. occlude this camera himself)...
	
	private float CheckCameraPoints(Vector3 From, Vector3 to)
	{
		// Stays -1 when no linecast hits. Otherwise it holds the smallest distance from From to a
		// hit, skipping colliders tagged Player.
		float distance = -1;
		RaycastHit hit;
		ClipPlanePoints clipPlanePoints = ClipPlaneAtNear(_camera, to);

		if (Physics.Linecast(From, clipPlanePoints.upperLeft, out hit, _layerMask.value) && !hit.collider.CompareTag("Player"))
		{
			distance = hit.distance;
		}
		
		if (Physics.Linecast (From, clipPlanePoints.lowerLeft, out hit, _layerMask.value) && !hit.collider.CompareTag("Player"))
		{
			if (hit.distance < distance || distance == -1)
			{
				distance = hit.distance;
			}
		}
		
		if (Physics.Linecast (From, clipPlanePoints.upperRight, out hit, _layerMask.value) && !hit.collider.CompareTag("Player"))
		{
			if (hit.distance < distance || distance == -1)
			{
				distance = hit.distance;
			}
		}
		
		if (Physics.Linecast (From, clipPlanePoints.lowerRight, out hit, _layerMask.value) && !hit.collider.CompareTag("Player"))
		{
			if (hit.distance < distance || distance == -1)
			{
				distance = hit.distance;
			}
		}

		// A fifth cast goes to a point set back from `to` by the near-plane distance, along this
		// object's forward axis rather than the camera's.
		if(Physics.Linecast(From, to + transform.forward * -_camera.nearClipPlane, out hit, _layerMask.value) && !hit.collider.CompareTag("Player"))
		{
			if(hit.distance < distance || distance == -1)
			{
				distance = hit.distance;
			}
		}

		return distance;
	}
	
	/// <summary>
	/// Orbit by the specified amounts.
	/// </summary>
	public void Orbit(float x, float y)
	{
		_desiredOrbit.x += x;
		_desiredOrbit.y += y;
	}
	
	/// <summary>
	/// Acts only after occlusion has pulled _desiredDistance below the pre-occluded distance. It
	/// restores that distance if a cast there is clear or first hits beyond it.
	/// </summary>
	private void ResetDesiredDistance()
	{
		if (_desiredDistance < _preOccludedDistance)
		{
			Vector3 pos = CalculatePosition(_desiredOrbit.y, _desiredOrbit.x, _preOccludedDistance);
			float distance = CheckCameraPoints(TargetPosition, pos);
			if (distance == -1 || distance > _preOccludedDistance)
			{
				_desiredDistance = _preOccludedDistance;
			}
		}
	}
	
	private void CalculateDesiredPosition()
	{
		ResetDesiredDistance();
		// Eases _distance toward _desiredDistance, so a restored distance is reached over several
		// frames.
		_distance = Mathf.SmoothDamp(_distance, _desiredDistance, ref _velocityDist, _distanceSmooth);
		_desiredPosition = CalculatePosition(_desiredOrbit.y, _desiredOrbit.x, _distance);
	}
	
	/// <summary>
	/// Returns true to ask LateUpdate for another pass. With the defaults (10 checks, step 0.5), a
	/// blocked camera at 4.0 steps to 3.5, 3.0 and so on, reaching the 1.0 floor after six passes.
	/// On the tenth pass it instead sets the distance to the nearest hit minus the near-plane
	/// distance, and the loop ends.
	/// </summary>
	private bool CheckIfOccluded(int count)
	{
		bool isOccluded = false;
		float nearestDistance = CheckCameraPoints(TargetPosition, _desiredPosition);
		if (nearestDistance != -1)
		{
			if (count < _maxOcclusionChecks)
			{
				isOccluded = true;
				_distance -= _occlusionDistanceStep;
				
				if (_distance < 1f)
				{
					_distance = 1f;
				}
			}
			else
			{
				_distance = nearestDistance - _camera.nearClipPlane;
			}

			_desiredDistance = _distance;
			_distanceSmooth = _distanceResumeSmooth; // this makes the transition faster
		}
		else
		{
			// With a clear view the camera widens by one step, capped at _maxDistance, so it backs
			// out gradually over frames.
			_distance += _occlusionDistanceStep;
			if (_distance > _maxDistance)
			{
				_distance = _maxDistance;
			}

			_distanceSmooth = _distanceResumeSmooth;
		}
		
		return isOccluded;
	}
	
	/// <summary>
	/// Updates the camera position.
	/// </summary>
	private void UpdatePosition()
	{
		// x and z share _xSmooth while height uses _ySmooth, so vertical motion can settle at a
		// different rate.
		_currentPosition.x = Mathf.SmoothDamp(_currentPosition.x, _desiredPosition.x, ref _velocityX, _xSmooth);
		_currentPosition.y = Mathf.SmoothDamp(_currentPosition.y, _desiredPosition.y, ref _velocityY, _ySmooth);
		_currentPosition.z = Mathf.SmoothDamp(_currentPosition.z, _desiredPosition.z, ref _velocityZ, _xSmooth);
		
		_cameraTransform.position = _currentPosition;
		
		_camera.ResetProjectionMatrix();
		
		_cameraTransform.LookAt(TargetPosition, Vector3.up);
	}
	
	private void LateUpdate()
	{
		_desiredOrbit.y = ClampAngle(_desiredOrbit.y, _minYLimit, _maxYLimit);
		// The clamped current distance becomes this frame's target. Recording it as the
		// pre-occluded distance lets ResetDesiredDistance return to it.
		_desiredDistance = Mathf.Clamp(_distance, _minDistance, _maxDistance);
		_preOccludedDistance = _desiredDistance;
		
		int count = 0;
		// The do-while always runs at least one position calculation, even when nothing blocks the
		// view.
		do
		{
			CalculateDesiredPosition();
			count++;

		} while (CheckIfOccluded(count));
		
		UpdatePosition();
	}
	
	// Used to draw the 'target look at position' in the inspector...

	private	void OnDrawGizmos()
	{
		// save current color
		Color oldColor = Gizmos.color;
		
		Gizmos.color = Color.red;
		
		// draw our gizmo
		Vector3 targetPosition = transform.position;
		// Drawn at this object's own position plus the offset, even when _target is set.
		targetPosition.y += _targetYOffset;
		Gizmos.DrawSphere(targetPosition, 0.05f);
		
		// restore color
		Gizmos.color = oldColor;
	}
}
