using UnityEngine;

/// <summary>
/// Marks a spawned player as driven by this peer's input (added by FPSNetworkManager.SpawnPlayer).
/// </summary>
public class FPSClientInput : MonoBehaviour {
}
