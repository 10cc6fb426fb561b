/*
 * Marks a goal point in a graph with a label, an attached script and a radius. It draws a yellow
 * wire sphere of that radius over the base node gizmo.
 */
using UnityEngine;

public class AIGoal : AINode {
	[SerializeField]
	private string _label;
	[SerializeField]
	private AIScript _script;
	[SerializeField]
	private float _radius = 0.5f;


	public string label {
		get {
			return _label;
		}
	}

	public float radius {
		get {
			return _radius;
		}
		set {
			_radius = value;
		}
	}

	public AIScript script {
		get {
			return _script;
		}
		set {
			_script = value;
		}
	}

	protected override void OnAwaken() {
	}

	protected override void OnDrawGizmos() {
		base.OnDrawGizmos();

		Color originalColor = Gizmos.color;

		Gizmos.color = Color.yellow;
		Gizmos.DrawWireSphere(transform.position, _radius);
		Gizmos.color = originalColor;
	}
}
