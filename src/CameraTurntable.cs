/*
 * Orbits the camera around _center at _turnSpeed degrees per second. It holds the camera at
 * _offsetPosition turned about the vertical axis, always looking at the center.
 */
using UnityEngine;

/// <summary>
/// 	Turns camera around a point. Useful for pretty scenes
/// </summary>
[RequireComponent(typeof(Camera))]
public class CameraTurntable : MonoBehaviour {
	//==================================================================
	//	Attributes 
	//==================================================================
	Transform _transform;
	float _currentTurn;
	Vector3 _turnPosition;
	
	public Vector3 _center = Vector3.zero;
	public Vector3 _offsetPosition = new Vector3(0, 10, 20);
	public float _turnSpeed = 1.0f;
	
	//==================================================================
	//	Cycle Methods
	//==================================================================
	void Start() {
		_transform = transform;
		_turnPosition = _offsetPosition;
		_transform.position = _center + _offsetPosition;
		_transform.LookAt(_center, Vector3.up);
	}
	
	void Update() {
		_currentTurn += _turnSpeed * Time.deltaTime;
		
		// Keeps the angle within 0 to 360 for either sign of speed, as long as less than a full
		// turn passes in one frame.
		if (_currentTurn > 360) _currentTurn -= 360;
		else if (_currentTurn < 0) _currentTurn += 360;
		
		Matrix4x4	m = Matrix4x4.TRS(Vector3.zero, 
			Quaternion.AngleAxis(_currentTurn, Vector3.up),
			Vector3.one);
		
		// MultiplyVector ignores the matrix's translation, so only the rotation applies: an offset
		// of (0, 10, 20) at 90 degrees becomes (20, 10, 0).
		_turnPosition = m.MultiplyVector(_offsetPosition);

		_transform.position = _center + _turnPosition;
		_transform.LookAt(_center, Vector3.up);
	}
}
