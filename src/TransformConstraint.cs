using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Every method body is empty, so this component keeps weighted targets but never moves anything.
/// </summary>
public class TransformConstraint : MonoBehaviour {
	//===================================================================
	//	TargetTransform
	//===================================================================
	[System.Serializable]
	public class TargetTransform {
		public Transform transform;
		public float weight;
	}
	
	//===================================================================
	//	Constraint Attributes 
	//===================================================================
	[SerializeField]List<TargetTransform> _targets = new List<TargetTransform>();
	
	//===================================================================
	//	Support Methods 
	//===================================================================
	public void AddTarget(Transform transform, Vector3 offset) {}
	
	//===================================================================
	//	Cycle Methods 
	//===================================================================
	void Start () {}
	void Update () {}
}
