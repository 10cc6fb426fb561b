/*
 * Raises the sphere collider's trigger callbacks as Entered, Stayed and Exited events, passing
 * itself and the other collider. It also carries a settable id that handlers can read back.
 */
using UnityEngine;

/// <summary>
/// 	Triggered on hit sphere events
/// </summary>
[RequireComponent(typeof(SphereCollider))]
public class HitSphere : MonoBehaviour {
	//===================================================
	// Attributes 
	//===================================================
	int _id;
	SphereCollider _collider;
	
	//====================================================
	//	Event Handling Variables 
	//====================================================
	public event HitSphereHandler Entered;
	public event HitSphereHandler Stayed;
	public event HitSphereHandler Exited;
	
	//====================================================
	//	Properties 
	//====================================================
	public int id { 
		get { return _id; }
		set { _id = value; }
	}
	/// <summary>
	/// Radius and center are the collider's own local values, read from the collider cached in
	/// Awake.
	/// </summary>
	public float radius { get { return _collider.radius; } }
	public Vector3 center { get { return _collider.center; } }
	
	//============================================	
	//	Cycle Methods 
	//============================================
	void Awake() {
		// Unlike HitBox, nothing here sets isTrigger or adds a Rigidbody, so the trigger events
		// depend on how the object is set up.
		_collider = collider as SphereCollider;	
	}
	
	/// <summary>
	/// The collider is switched on and off with the component, so a disabled sphere raises no
	/// trigger events.
	/// </summary>
	void OnEnable() {
		_collider.enabled = true;
	}
	
	void OnDisable() {
		_collider.enabled = false;
	}
	
	void OnTriggerEnter(Collider other) {
		if (Entered != null) Entered(this, other);
	}
	
	void OnTriggerStay(Collider other) {
		if (Stayed != null) Stayed(this, other);
	}
	
	void OnTriggerExit(Collider other) {
		if (Exited != null) Exited(this, other);
	}
}
