using UnityEngine;

/// <summary>
/// A plain MonoBehaviour, not an AIBehaviourNode.
/// </summary>
public class AIDecorator : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
