/*
 * Targets are kept in a serialized list, and AddTarget appends to it with weight 1. Each Update
 * sums every target's offset position times its weight and divides by the total weight.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps the object at the weighted mean of its targets' positions, each plus its offset.
/// </summary>
public class TransformConstraint : MonoBehaviour {
	//===================================================================
	//	TargetTransform
	//===================================================================
	[System.Serializable]
	public class TargetTransform {
		public Transform transform;
		/// <summary>
		/// Only the ratios between weights affect the result.
		/// </summary>
		public float weight;
		public Vector3 offset;
	}
	
	//===================================================================
	//	Constraint Attributes 
	//===================================================================
	[SerializeField]List<TargetTransform> _targets = new List<TargetTransform>();
	
	//===================================================================
	//	Support Methods 
	//===================================================================
	public void AddTarget(Transform transform, Vector3 offset) {
		_targets.Add(new TargetTransform { transform = transform, weight = 1f, offset = offset });
	}
	
	//===================================================================
	//	Cycle Methods 
	//===================================================================
	void Start () {}
	void Update () {
		Vector3 sum = Vector3.zero;
		float weights = 0f;
		foreach (TargetTransform target in _targets) {
			// Targets at (0, 0, 0) with weight 1 and (4, 0, 0) with weight 3 give (12, 0, 0) / 4 =
			// (3, 0, 0).
			sum += (target.transform.position + target.offset) * target.weight;
			weights += target.weight;
		}
		// With no targets, or a total weight of zero or below, the position is left as it was.
		if (weights > 0f) transform.position = sum / weights;
	}
}
