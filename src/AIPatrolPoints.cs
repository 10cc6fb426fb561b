using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Patrol points gets spawned and set on the current patrolling object
/// when a controller spots a new target it resets the position on all
/// objects.
/// 
/// The patrol edit window works with only this script in mind so it is important
/// to read the script in the edit controller. It is designed to only use this
/// script and not be reliant on other waypoint code.
/// </summary>
public class AIPatrolPoints : MonoBehaviour
{
    [SerializeField]
    private PatrolMethod _method;

    public PatrolMethod method { get { return _method; } set { _method = value; } }

    [SerializeField]
    private List<AIPatrolPoint> _points = new List<AIPatrolPoint>();
    
    /// <summary>
    /// Returns the live list rather than a copy, so callers that add or remove points change the
    /// serialized route directly.
    /// </summary>
    public List<AIPatrolPoint> points { get { return _points; } }
}
