/*
 * Turns the object about the vertical axis toward the camera. It either copies a shared
 * BillboardShare rotation or works out its own yaw from where the camera stands.
 */
using UnityEngine;

/// <summary>
/// 	Billboard transform script
/// </summary>
public class BillboardTransform : MonoBehaviour {
	public BillboardShare	_Shared;
	
	Transform				_Transform;
	
	void			Awake() {
		_Transform = transform;
	}
	/// <summary>
	/// Yaw in degrees of the direction from target to turn, measured from +Z toward +X: turn one
	/// unit along +X from target gives Atan2(1, 0) = 90.
	/// </summary>
	public float	RelativeTurnAngle(Transform turn, Transform target) {
		Vector3		v = turn.position - target.position;
		return Mathf.Atan2(v.x, v.z) * Mathf.Rad2Deg;
	}
	
	/// <summary>
	/// Unity sends these for this object's renderers, so Update runs only while some camera can see
	/// the object.
	/// </summary>
	void OnBecameVisible() { 	enabled = true; }
	void OnBecameInvisible() {  enabled = false; }
	
	void Update()
	{	
		if (Camera.current == null) return;

		if (_Shared) {
			_Transform.rotation = _Shared.BillboardRotation;
		} else {
			float turnVal = RelativeTurnAngle(Camera.current.transform, _Transform);
			_Transform.rotation = Quaternion.AngleAxis(turnVal, Vector3.up);
		}
	}
}
