/*
 * A mouse-only form of the look logic: each Update turns the transform by the mouse axis deltas
 * times the signed sensitivities. Yaw is read back from the transform, while pitch accumulates in
 * rotationY and is clamped. SetHeading and SetPitch set angles directly, and SetPitch keeps
 * rotationY in step so later mouse input continues from the new pitch.
 */
using UnityEngine;

[AddComponentMenu("Camera-Control/Mouse Look Plus")]
public class MouseLookPlus : MonoBehaviour {
	
	public enum RotationAxes {
		MouseXAndY,
		MouseX,
		MouseY
	}
	
	public RotationAxes axes = RotationAxes.MouseXAndY;
	
	public float sensitivityX = 15F;
	public float sensitivityY = 15F;

	public bool _InvertX;
	public bool _InvertY;
	
	public float minimumX = -360F;
	public float maximumX = 360F;
	
	public float minimumY = -60F;
	public float maximumY = 60F;
	private float rotationY = 0F;

	public bool _lookOnScreenLockOnly;

	private Transform _transform;

	void Awake () {

		_transform = transform;

	}

	public void SetHeading( float angle ) {
		
		Vector3 angles = _transform.localRotation.eulerAngles;
		
		angles.y = angle;
		
		_transform.localRotation = Quaternion.Euler(angles);
		
	}
	
	public void SetPitch( float angle ) {
		
		Vector3 angles = _transform.localRotation.eulerAngles;
		
		angles.x = angle;
		rotationY = -angle;
		
		_transform.localRotation = Quaternion.Euler(angles);
		
	}

	public float SensitivityX {

		get {

			// Inverting flips the sign, so the same mouse motion turns the other way.
			return	_InvertX ? -sensitivityX : sensitivityX;

		}

	}

	public float SensitivityY {
		
		get {

			return	_InvertY ? -sensitivityY : sensitivityY;

		}

	}

	void Update () {

		if (_lookOnScreenLockOnly == true && Screen.lockCursor == false) {

			return;

		}

		if (axes == RotationAxes.MouseXAndY) {

			float rotationX = _transform.localEulerAngles.y + Input.GetAxis("Mouse X") * SensitivityX;
			
			rotationY += Input.GetAxis("Mouse Y") * SensitivityY;
			// Pitch is clamped from the stored value rather than from the transform, whose Euler x
			// reads back in 0..360 and would turn −10 into 350.
			rotationY = Mathf.Clamp (rotationY, minimumY, maximumY);
			
			_transform.localEulerAngles = new Vector3(-rotationY, rotationX, 0);

		} else if (axes == RotationAxes.MouseX) {

			// Yaw-only mode composes a quaternion about the local up axis instead of writing Euler
			// angles, which leaves the existing pitch and roll as they are.
			Quaternion xQuaternion = Quaternion.AngleAxis (Input.GetAxis("Mouse X") * SensitivityX, Vector3.up);

			_transform.localRotation *= xQuaternion;

		} else {

			rotationY += Input.GetAxis("Mouse Y") * SensitivityY;
			rotationY = Mathf.Clamp (rotationY, minimumY, maximumY);
			
			_transform.localEulerAngles = new Vector3(-rotationY, _transform.localEulerAngles.y, 0);

		}
		
	}
	
	void Start () {
		// Make the rigid body not change rotation
		if (rigidbody)

			rigidbody.freezeRotation = true;

	}

}
