/*
 * A silent alarm with separate activated and disabled flags. Activating always sets the flag but
 * plays the blinker and sound only while not disabled. Disabling stops any effects, and no method
 * here clears it again.
 */
using UnityEngine;

public class SilentAlarm : MonoBehaviour
{
    [SerializeField]
    private AudioSource _activatedSound = null;
    [SerializeField]
    private LightBlinker _blinker = null;
    /// <summary>
    /// Serialized so a scene can start with the alarm activated, but no effects play in that case.
    /// </summary>
    [SerializeField]
    private bool _isActivated = false;

    private bool _isDisabled = false;

    #region Public Accessors
    public bool isActivated { get { return _isActivated; } }
    public bool isDisabled { get { return _isDisabled; } }
    #endregion

    public void DoDisable()
    {
        if (_blinker && _blinker.isBlinking) {
            _blinker.Stop();
        }
        if (_activatedSound && _activatedSound.isPlaying) {
            _activatedSound.Stop();
        }
        _isDisabled = true;
    }

    public void DoActivate()
    {
        if (!_isDisabled) {
            if (_blinker) { _blinker.Play(); }
            if (_activatedSound) { _activatedSound.Play(); }
        }
        // Set even when disabled, so isActivated can be true while nothing is showing.
        _isActivated = true;
    }

    public void DoDeactivate()
    {
        if (_blinker) { _blinker.Stop(); }
        if (_activatedSound) { _activatedSound.Stop(); }
        _isActivated = false;
    }
}
