/*
 * Handler signature pairing an AIGraphMovement with a Unity ControllerColliderHit, returning
 * nothing.
 */
using UnityEngine;

public delegate void AIGraphMovementHit(AIGraphMovement movement, ControllerColliderHit hit);
