using UnityEngine;
using System;

/// <summary>
/// The house's breaker box. Each of its three wires raises its own event when cut; House
/// subscribes to all three.
/// </summary>
public class BreakerBox : MonoBehaviour
{
    public enum Wire { Red, Green, Blue }

    public event EventHandler OnDisconnectRed;
    public event EventHandler OnDisconnectGreen;
    public event EventHandler OnDisconnectBlue;

    /// <summary>
    /// Raises the event of the wire that was cut. BreakerWire calls this once per wire.
    /// </summary>
    public void DoDisconnect(Wire wire)
    {
        EventHandler handler;
        switch(wire) {
            case Wire.Red: handler = OnDisconnectRed; break;
            case Wire.Green: handler = OnDisconnectGreen; break;
            default: handler = OnDisconnectBlue; break;
        }

        if (handler != null) {
            handler(this, EventArgs.Empty);
        }
    }
}
