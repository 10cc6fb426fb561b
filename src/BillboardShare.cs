/*
 * Works out, once per frame, a single upright rotation from the current camera's yaw. Billboards
 * read it through BillboardRotation instead of each computing their own.
 */
using UnityEngine;

/// <summary>
/// 	Share code for a billboarding objects
/// </summary>
public class BillboardShare : MonoBehaviour {
	
	public bool _Flip = true;

	//=========================================================================
	Quaternion _BillboardRotation = Quaternion.identity;
	public Quaternion BillboardRotation { get { return _BillboardRotation; } }
	
	public float RelativeTurnAngle(Transform turn, Transform target) {
		Vector3		v = turn.position - target.position;
		return Mathf.Atan2(v.x, v.z) * Mathf.Rad2Deg;
	}
	
	// Update is called once per frame
	void Update () {
		// With no current camera, the rotation from the last frame that had one is kept.
		if (Camera.current == null) return;
		
		float		turnVal = Camera.current.transform.eulerAngles.y;
		// Flipping adds 180 degrees to the camera yaw, wrapped to -180..180: a yaw of 30 gives cos
		// 0.866 and sin 0.5, and Atan2(-0.5, -0.866) is -150.
		if (_Flip) {
			float 		x = Mathf.Cos(turnVal * Mathf.Deg2Rad),
						z = Mathf.Sin(turnVal * Mathf.Deg2Rad);
			turnVal = Mathf.Atan2(-z, -x) * Mathf.Rad2Deg;
		}
		
		_BillboardRotation = Quaternion.AngleAxis(turnVal, Vector3.up);
	}
}
