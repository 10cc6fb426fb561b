using UnityEngine;

/// <summary>
/// Both Unity messages are empty, so the component has no behaviour yet.
/// </summary>
public class AISensor : MonoBehaviour {
	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}
}
