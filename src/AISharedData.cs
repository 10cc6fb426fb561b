using UnityEngine;

/// <summary>
/// whenever you want an AI to use the same data use this script.
/// 
/// This is used to reduce the amount of memory allocated for when a group of 
/// AI are spawned.
/// </summary>
/// <remarks>
/// <para>
/// Example: Spawn 30 flying birds, each one spawned uses the same flight / flock
/// movement path. Only have one set of waypoints and share the AI waypoint data.
/// </para>
/// </remarks>
public class AISharedData : MonoBehaviour
{
}
