using UnityEngine;

/// <summary>
/// Base of the things a PlayerCollector takes and an inventory (IInventoryDelegate) holds.
/// </summary>
public class Item : MonoBehaviour {

}
