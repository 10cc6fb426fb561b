using UnityEngine;

/// <summary>
/// Flies the camera along its own forward and right axes with WASD; looking around is left to the
/// required MouseLookPlus.
/// </summary>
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

		float vel = 0.0f;
		float hel = 0.0f;

		if ( Input.GetKey (KeyCode.W) ) {

			// Opposite keys cancel: W and S together leave vel at zero.
			vel += _MoveSpeed;

		}

		if ( Input.GetKey (KeyCode.S) ) {

			vel -= _MoveSpeed;

		}

		if ( Input.GetKey (KeyCode.A) ) {

			hel -= _MoveSpeed;

		}

		if ( Input.GetKey (KeyCode.D) ) {

			hel += _MoveSpeed;

		}

		Vector3 velocity = _transform.forward * vel;
		Vector3 helocity = _transform.right * hel;

		// Scaling by deltaTime makes _MoveSpeed units per second; diagonal movement is faster by
		// about 1.41, since the two axes are not normalised.
		_transform.position += ( velocity + helocity ) *  Time.deltaTime;

	}

}
