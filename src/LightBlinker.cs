/*
 * Update adds up frame time while blinking and, each time the total reaches _interval, flips the
 * shared _lightsOn flag through SetLights, which writes it to every light in _lights. Play starts
 * from lights on with a fresh timer, and Stop halts the flipping and forces them off.
 */
using UnityEngine;

/// <summary>
/// Blinks its lights on and off every interval while playing. Stop leaves them off.
/// </summary>
public class LightBlinker : MonoBehaviour
{
    [SerializeField]
    private Light[] _lights = null;
    [SerializeField]
    private float _interval = 0.5f;

    private bool _isBlinking = false;
    private bool _lightsOn = false;
    private float _timer = 0f;

    #region Public Accessors
    public bool isBlinking { get { return _isBlinking; } }
    #endregion

    #region MonoBehaviour Functions
    private void Update()
    {
        if (!_isBlinking) { return; }

        _timer += Time.deltaTime;
        if (_timer >= _interval) {
            // Subtracting keeps the overshoot, so the blinking does not drift: with an interval of
            // 0.5 and a timer of 0.52, the next flip counts from 0.02. A long frame that spans
            // several intervals still flips only once.
            _timer -= _interval;
            SetLights(!_lightsOn);
        }
    }
    #endregion

    #region Internal Functions
    private void SetLights(bool state)
    {
        _lightsOn = state;
        foreach(Light light in _lights) {
            light.enabled = state;
        }
    }
    #endregion

    #region Public Interface
    public void Play()
    {
        if (_isBlinking) { return; }
        _isBlinking = true;
        _timer = 0f;
        SetLights(true);
    }

    public void Stop()
    {
        _isBlinking = false;
        SetLights(false);
    }
    #endregion
}
