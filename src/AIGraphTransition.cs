/*
 * A goal that links to another graph. Without a target graph it disables itself in OnAwaken.
 */
using UnityEngine;

public class AIGraphTransition : AIGoal {
	[SerializeField]
	private AIGraph _targetGraph;
	[SerializeField]
	private AINode _entryPoint;


	public AIGraph targetGraph {
		get {
			return _targetGraph;
		}
	}

	public AINode entryPoint {
		get {
			return _entryPoint;
		}
	}

	protected override void OnAwaken() {
		if (_targetGraph == null) {
			enabled = false;
		}
	}

	/// <summary>
	/// Unity skips Start on a disabled component, so the entry point is filled with the target
	/// graph's nearest node only while the component is enabled.
	/// </summary>
	private void Start() {
		if (_entryPoint == null) {
			_entryPoint = _targetGraph.GetNearest(position);
		}
	}

	protected override void OnDrawGizmos() {
		base.OnDrawGizmos();

		if (_entryPoint != null) {
			Color color = Gizmos.color;

			Gizmos.color = Color.red;
			Gizmos.DrawLine(position, _entryPoint.position);
			Gizmos.color = color;
		}
	}
}
