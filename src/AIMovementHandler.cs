/*
 * Handler signature taking a single AIMovement argument and returning nothing.
 */
using UnityEngine;

public delegate void AIMovementHandler(AIMovement movement);
