/*
 * Snaps this object to a target's world position and rotation, optionally with offsets. The moment
 * in the frame is chosen by _updateMethod: Update, FixedUpdate, LateUpdate, or only when
 * UserUpdate is called. Each hook checks the method first, so at most one of them moves the
 * object.
 */
using UnityEngine;

public class ParentConstraint : MonoBehaviour
{

	[SerializeField]Transform _target;
	[SerializeField]bool _maintainOffset = false;
	[SerializeField]Vector3 _pointOffset;
	[SerializeField]Vector3 _rotationOffset;
	[SerializeField] ConstraintUpdateMethods _updateMethod = ConstraintUpdateMethods.Late;

	Transform _transform;
	
	public ConstraintUpdateMethods updateMethod { get { return _updateMethod; } set { _updateMethod = value; } }
	public Transform target { get { return _target; } set { _target = value; } }
	public bool maintainOffset { get { return _maintainOffset; } set { _maintainOffset = value; } }
	public Vector3 pointOffset { get { return _pointOffset; } set { _pointOffset = value; } }
	public Vector3 rotationOffset { get { return _rotationOffset; } set { _rotationOffset = value; } }
	
	//============================================	
	//	Cycle Methods
	//============================================	
	void Awake() {
		_transform = transform;
	}

	void UpdateConstraint() {
		if (_maintainOffset) {
			// The point offset is added in world space and does not turn with the target: an
			// offset of (0, 1, 0) stays one unit straight above it.
			_transform.position = _target.position + _pointOffset;
			// The rotation offset is applied after the target's rotation, so it turns about the
			// target's own axes.
			_transform.rotation = _target.rotation * Quaternion.Euler(_rotationOffset);
		} else {
			_transform.position = _target.position;
			_transform.rotation = _target.rotation;
		}
	}

	void Update() {
		if (_updateMethod == ConstraintUpdateMethods.Default) UpdateConstraint();
	}
	
	void FixedUpdate() {
		if (_updateMethod == ConstraintUpdateMethods.Fixed) UpdateConstraint();
	}
	
	void LateUpdate() {
		// The default, Late, runs after every Update, so a target moved during Update is followed
		// in the same frame.
		if (_updateMethod == ConstraintUpdateMethods.Late) UpdateConstraint();
	}
	
	//============================================	
	//	Public Methods 
	//============================================
	public void UserUpdate() {
		if (_updateMethod == ConstraintUpdateMethods.User) UpdateConstraint();
	}
}
