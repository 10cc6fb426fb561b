using UnityEngine;

/// <summary>
/// One wire of a BreakerBox, on the collider tagged "BreakerWire". Disconnect cuts it once; later
/// calls do nothing.
/// </summary>
public class BreakerWire : MonoBehaviour
{
    [SerializeField]
    private BreakerBox _breakerBox = null;
    [SerializeField]
    private BreakerBox.Wire _wire = BreakerBox.Wire.Red;

    private bool _isDisconnected = false;

    public void Disconnect()
    {
        if (_isDisconnected) { return; }
        _isDisconnected = true;
        _breakerBox.DoDisconnect(_wire);
    }
}
