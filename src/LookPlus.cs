/*
 * Turns an object's local rotation from the input chosen by _InputMethod: mouse motion, arrow
 * keys, or the cursor's offset from screen centre. Update runs one of these paths each frame,
 * optionally only while the cursor is locked. Yaw is read back from the transform each time, while
 * pitch accumulates in rotationY and is clamped to minimumY..maximumY, so SetPitch has to update
 * rotationY as well as the transform. The axes setting limits turning to yaw, pitch or both.
 */
using UnityEngine;

[AddComponentMenu("Camera-Control/Look Plus")]
public class LookPlus : MonoBehaviour {
	public enum InputMethods {
		Mouse,
		Keyboard,
		CenterMouse
	}

	public enum RotationAxes {
		AxisXAndY,
		AxisX,
		AxisY
	}

	/// <summary>
	/// Distances are screen pixels from the centre: inside the inner radius nothing turns, beyond
	/// the outer radius the turn is at full speed, and between the two it scales linearly.
	/// </summary>
	[System.Serializable]
	public class CenterMouse {
		public float _InnerInputRadius = 10.0f;
		public float _OuterInputRadius = 150.0f;
		public bool _StopWhenOutsideScreen = true;
	}



	public RotationAxes axes = RotationAxes.AxisXAndY;
	public InputMethods _InputMethod = InputMethods.Mouse;

	public float sensitivityX = 15f;
	public float sensitivityY = 15f;
	public bool _InvertX;
	public bool _InvertY;
	/// <summary>
	/// Accumulated pitch in degrees, positive meaning up; it is written to the transform negated
	/// because a positive Euler x tilts down.
	/// </summary>
	private float rotationY = 0F;
	public bool _lookOnScreenLockOnly;
	public float minimumX = -360F;
	public float maximumX = 360F;
	public float minimumY = -60F;
	public float maximumY = 60F;
	public CenterMouse _CenterMouse = new CenterMouse();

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
		// rotationY holds pitch with the opposite sign, so the next input continues from this
		// angle instead of jumping back to the old one.
		rotationY = -angle;

		_transform.localRotation = Quaternion.Euler(angles);

	}

	public float SensitivityX {

		get {
			return	_InvertX ? -sensitivityX : sensitivityX;
		}

	}

	public float SensitivityY {
	
		get {
			return	_InvertY ? -sensitivityY : sensitivityY;
		}

	}

	private void DoKeyboardInput ( ) {

		float yRot = 0.0f;
		float xRot = 0.0f;

		if (Input.GetKey (KeyCode.LeftArrow)) {

			yRot -= 0.5f;

		}

		if (Input.GetKey (KeyCode.RightArrow)) {

			yRot += 0.5f;

		}

		if (Input.GetKey (KeyCode.UpArrow)) {

			xRot += 0.5f;

		}

		if (Input.GetKey (KeyCode.DownArrow)) {

			xRot -= 0.5f;

		}

		if (axes == RotationAxes.AxisXAndY) {

			// Each arrow key adds 0.5 per frame before sensitivity, so at the default 15 one frame
			// turns 7.5 degrees; the step is not scaled by deltaTime.
			float rotationX = _transform.localEulerAngles.y + yRot * SensitivityX;

			rotationY += xRot * SensitivityY;
			rotationY = Mathf.Clamp(rotationY, minimumY, maximumY);

			_transform.localEulerAngles = new Vector3(-rotationY, rotationX, 0);

		} else if (axes == RotationAxes.AxisX) {

			Quaternion xQuaternion = Quaternion.AngleAxis(yRot * SensitivityX, Vector3.up);

			_transform.localRotation *= xQuaternion;

		} else {

			rotationY += xRot * SensitivityY;
			rotationY = Mathf.Clamp(rotationY, minimumY, maximumY);

			_transform.localEulerAngles = new Vector3(-rotationY, _transform.localEulerAngles.y, 0);

		}

	}

	private void DoMouseInput () {

		if (axes == RotationAxes.AxisXAndY) {

			float rotationX = _transform.localEulerAngles.y + Input.GetAxis("Mouse X") * SensitivityX;

			rotationY += Input.GetAxis("Mouse Y") * SensitivityY;
			rotationY = Mathf.Clamp(rotationY, minimumY, maximumY);

			_transform.localEulerAngles = new Vector3(-rotationY, rotationX, 0);

		} else if (axes == RotationAxes.AxisX) {

			Quaternion xQuaternion = Quaternion.AngleAxis(Input.GetAxis("Mouse X") * SensitivityX, Vector3.up);

			_transform.localRotation *= xQuaternion;

		} else {
			
			rotationY += Input.GetAxis("Mouse Y") * SensitivityY;
			rotationY = Mathf.Clamp(rotationY, minimumY, maximumY);
			
			_transform.localEulerAngles = new Vector3(-rotationY, _transform.localEulerAngles.y, 0);
			
		}

	}

	private void DoCenterMouseInput () {

		Vector3 mPosition = Input.mousePosition;

		if ( _CenterMouse._StopWhenOutsideScreen ) {

			if ( mPosition.x < 0.0f || mPosition.x > Screen.width || mPosition.y < 0.0f || mPosition.y > Screen.height) {

				return;

			}

		}

		// Width of the proportional zone; with the defaults it is 150 − 10 = 140 pixels.
		float bandWidth = _CenterMouse._OuterInputRadius - _CenterMouse._InnerInputRadius;

		// Both axes turn in AxisXAndY: the yaw first, then the pitch.
		if (axes != RotationAxes.AxisY) {

			float halfScreen = Screen.width * 0.5f;

			float xValue = mPosition.x < halfScreen ? -1.0f : ( mPosition.x > halfScreen  ? 1.0f : 0.0f );

			// In yaw-only mode, a cursor exactly on the vertical centre line leaves nothing to do;
			// with both axes, the pitch part still runs.
			if ( xValue == 0.0f && axes == RotationAxes.AxisX ) {

				return;

			}

			float xDelta = Mathf.Abs( mPosition.x - halfScreen );

			// Yaw-only turns about the object's own up; with both axes, about its parent's up, so
			// the turn adds no roll to the pitch below.
			Vector3 upAxis = axes == RotationAxes.AxisX ? Vector3.up : Quaternion.Inverse(_transform.localRotation) * Vector3.up;

			if ( xDelta > _CenterMouse._OuterInputRadius ) {

				Quaternion xQuaternion = Quaternion.AngleAxis( SensitivityX * xValue, upAxis);

				_transform.localRotation *= xQuaternion;

			} else if ( xDelta > _CenterMouse._InnerInputRadius ) {

				// Example with the defaults: 80 pixels right of centre gives (80 − 10) / 140 =
				// 0.5, a 7.5-degree turn this frame at sensitivity 15.
				float newXValue = Mathf.Clamp( ( xDelta - _CenterMouse._InnerInputRadius ) / bandWidth, 0.0f, 1.0f ) * xValue;

				Quaternion xQuaternion = Quaternion.AngleAxis( SensitivityX * newXValue, upAxis);
				
				_transform.localRotation *= xQuaternion;

			}
			
		}

		if (axes != RotationAxes.AxisX) {
			
			float halfScreen = Screen.height * 0.5f;

			float yValue = mPosition.y < halfScreen ? -1.0f : ( mPosition.y > halfScreen  ? 1.0f : 0.0f );

			// A cursor exactly on the horizontal centre line ends the method; any yaw above has
			// already been applied.
			if ( yValue == 0.0f ) {

				return;

			}

			float yDelta = Mathf.Abs( mPosition.y - halfScreen );

			if ( yDelta > _CenterMouse._OuterInputRadius ) {

				rotationY += SensitivityY * yValue;
				rotationY = Mathf.Clamp(rotationY, minimumY, maximumY);
				
				_transform.localEulerAngles = new Vector3(-rotationY, _transform.localEulerAngles.y, 0);

			} else if ( yDelta > _CenterMouse._InnerInputRadius ) {

				float newYValue = Mathf.Clamp( ( yDelta - _CenterMouse._InnerInputRadius ) / bandWidth, 0.0f, 1.0f ) * yValue;

				rotationY += SensitivityY * newYValue;
				rotationY = Mathf.Clamp(rotationY, minimumY, maximumY);
				
				_transform.localEulerAngles = new Vector3(-rotationY, _transform.localEulerAngles.y, 0);

			}
			
		}

	}

	void Update () {

		// When this is set, the view turns only while the cursor is locked, so a free cursor can
		// move without moving the view.
		if (_lookOnScreenLockOnly == true && Screen.lockCursor == false) {

			return;

		}

		switch ( _InputMethod ) {

			case InputMethods.Keyboard:

				this.DoKeyboardInput();

				break;

			case InputMethods.Mouse:

				this.DoMouseInput();

				break;

			case InputMethods.CenterMouse:

				this.DoCenterMouseInput();

				break;

		}



	}

	/// <summary>
	/// Freezing the rigidbody's rotation stops physics from turning the object against the rotation
	/// this script writes.
	/// </summary>
	void Start () {
		// Make the rigid body not change rotation
		if (rigidbody)

			rigidbody.freezeRotation = true;

	}

}
