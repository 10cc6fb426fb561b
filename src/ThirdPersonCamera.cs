using UnityEngine;

/// <summary>
/// Third Person Camera controller...
/// </summary>
public class ThirdPersonCamera : MonoBehaviour
{
	/// <summary>
	/// The attached Unity camera.
	/// </summary>
	[SerializeField]
	private Camera _camera;

	/// <summary>
	/// The layers to occlude for.
	/// </summary>
	[SerializeField]
	private LayerMask _layerMask;

	/// <summary>
	/// The desired camera position.
	/// </summary>
	[SerializeField]
	private float _optimalDistance = 5.0f;

	/// <summary>
	/// The minimum camera position before clipping.
	/// </summary>
	[SerializeField]
	private float _minDistance = 1.0f;
	
	/// <summary>
	/// Gets the attached Unity Camera.
	/// </summary>
	public Camera attachedCamera
	{
		// Only the camera is exposed; the distance and layer fields are kept for the inspector.
		get { return _camera; }
	}
}
