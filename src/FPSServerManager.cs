using UnityEngine;

/// <summary>
/// Sits beside the FPSNetworkManager lobby and spawns players' objects through it.
/// </summary>
public class FPSServerManager : MonoBehaviour {
	/// <summary>
	/// Creates the player's object with the lobby's player prefab at its spawn point. Network.Instantiate
	/// makes the calling peer the owner, so the player is this peer's own (Network.player).
	/// </summary>
	public void Spawn(NetworkPlayer player)
	{
		GetComponent<FPSNetworkManager>().SpawnPlayer();
	}
}
