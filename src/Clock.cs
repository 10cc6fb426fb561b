using UnityEngine;

/// <summary>
/// A scene clock. House disables every Clock while paused and enables them again on unpause.
/// </summary>
public class Clock : MonoBehaviour
{
}
