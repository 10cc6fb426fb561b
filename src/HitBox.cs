/*
 * Makes this object's box collider a trigger and raises Unity's trigger callbacks as the Entered,
 * Stayed and Exited events, passing itself and the other collider. Collision-enter contacts are
 * reported through Entered as well.
 */
using UnityEngine;

/// <summary>
/// 	Triggered on hit box events
/// </summary>
[RequireComponent(typeof(BoxCollider))]
[AddComponentMenu("DalviTra/Weapons/Hit Box")]
public class HitBox : MonoBehaviour {
	
	//============================================
	public event HitBoxHandler Entered;
	public event HitBoxHandler Stayed;
	public event HitBoxHandler Exited;
	
	BoxCollider _collider;
	Rigidbody _rigidbody;
	
	//============================================
	//	Properties
	//============================================
	public Vector3 center {
		// Before Awake has cached the collider the getters look it up directly; the setters rely
		// on the cached one.
		get { return (_collider == null) ? GetComponent<BoxCollider>().center : _collider.center; }
		set { _collider.center = value; }
	}
	
	public Vector3 size {
		get { return (_collider == null) ? GetComponent<BoxCollider>().size : _collider.size; }
		set { _collider.size = value; }	
	}
	
	//============================================	
	//	Cycle Methods 
	//============================================
	void Awake() {
		// A kinematic, gravity-free Rigidbody is added when none exists, since Unity reports
		// trigger contacts only when one of the two objects has a Rigidbody.
		_collider = collider as BoxCollider;
		_collider.isTrigger = true;

		_rigidbody = rigidbody;
		if (!_rigidbody) {
			_rigidbody = gameObject.AddComponent<Rigidbody>();
			_rigidbody.isKinematic = true;
			_rigidbody.useGravity = false;
		}
	}
	
	/// <summary>
	/// The collider follows the component's enabled state, as in HitSphere.
	/// </summary>
	void OnEnable() {
		_collider.enabled = true;
	}
	
	void OnDisable() {
		_collider.enabled = false;	
	}
	
	void OnTriggerEnter(Collider other) {
		// Events without subscribers are skipped.
		if (Entered != null) Entered(this, other);
	}
	
	void OnTriggerStay(Collider other) {
		if (Stayed != null) Stayed(this, other);
	}
	
	void OnTriggerExit(Collider other) {
		if (Exited != null) Exited(this, other);
	}

	/**
	 * Fake Trigger using Collisions instead of OnTrigger
	 * events
	 */
	void OnCollisionEnter(Collision hit) {
		if (Entered == null) return;

		// Entered fires once per contact point, so a collider touching at several points is
		// reported several times.
		foreach (ContactPoint contact in hit.contacts) {
			Entered(this, contact.otherCollider);
		}
	}
}
