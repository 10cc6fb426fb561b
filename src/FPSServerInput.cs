using UnityEngine;

/// <summary>
/// Marks a spawned player whose input the server has authority over (added by FPSNetworkManager.SpawnPlayer).
/// </summary>
public class FPSServerInput : MonoBehaviour {
}
