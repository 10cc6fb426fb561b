using UnityEngine;

using MoveResult = AIMovement.MoveResult;
using PathResult = AIMovement.PathResult;


/// <summary>
/// Abstract class of all AI should have so other movement controllers can reuse AI scripts
/// </summary>
public abstract class AIMovement : MonoBehaviour
{
    public const int MAX_PATH_LENGTH = 16;


    /// <summary>
    /// The using aliases at the top of this file let the rest of it name these enums without the
    /// AIMovement prefix.
    /// </summary>
    public enum PathResult
    {
        Unreachable,
        Incomplete,
        Complete
    }

    public enum MoveResult
    {
        Stopped,
        Moving,
        Blocked
    }


    /// <summary>
    /// Checks to see if the current transform
    /// </summary>
    /// <param name="target"></param>
    /// <returns></returns>
    public abstract bool IsFacing(Vector3 target);
    public abstract void Face(Vector3 target);

    public abstract Vector3 velocity { get; }

    public abstract bool SetDestination(Vector3 target);
    public abstract void MoveTowards(Vector3 target);
    public abstract void Stop();
}
