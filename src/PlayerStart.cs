using UnityEngine;

/// <summary>
/// Marks a point where a player object starts (see PlayerStartHandler).
/// </summary>
public class PlayerStart : MonoBehaviour {

}
