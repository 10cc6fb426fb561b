using UnityEngine;

/// <summary>
/// Callback that receives the motor raising the event.
/// </summary>
public delegate void EmbeddedMotorHandler(EmbeddedMotor motor);
