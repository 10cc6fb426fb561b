/*
 * Flies the camera with WASD: W and S move it along its forward axis, A and D along its right
 * axis, at _MoveSpeed units per second.
 */
using UnityEngine;

[RequireComponent (typeof (Camera), typeof (MouseLookPlus))]
public class FreeCamera : MonoBehaviour {


	private Transform _transform;
	private Camera _Camera;
	private MouseLookPlus _MouseLook;
	public float _MoveSpeed;

	void Awake () {

		_transform = transform;
		_Camera = camera;

	}

	void Start () {

	}

	void Update () {

		float forwardSpeed = 0.0f;
		float sideSpeed = 0.0f;

		if ( Input.GetKey (KeyCode.W) ) {

			// Opposite keys cancel: W and S together leave forwardSpeed at zero.
			forwardSpeed += _MoveSpeed;

		}

		if ( Input.GetKey (KeyCode.S) ) {

			forwardSpeed -= _MoveSpeed;

		}

		if ( Input.GetKey (KeyCode.A) ) {

			sideSpeed -= _MoveSpeed;

		}

		if ( Input.GetKey (KeyCode.D) ) {

			sideSpeed += _MoveSpeed;

		}

		Vector3 forwardVelocity = _transform.forward * forwardSpeed;
		Vector3 sideVelocity = _transform.right * sideSpeed;

		// Scaling by deltaTime makes the speed independent of frame rate; the forward and side
		// parts add, so W with D covers about 1.41 times _MoveSpeed along the diagonal.
		_transform.position += ( forwardVelocity + sideVelocity ) *  Time.deltaTime;

	}

}
