/*
 * Controls a group of lights through an on/off state and a power flag, and animates a toggle with
 * a sound. State and power are separate: after power is cut, switching changes the state and the
 * toggle but never lights anything.
 */
using UnityEngine;

public class LightSwitch : MonoBehaviour
{
    public enum InternalState { On, Off, Broken }

    [SerializeField]
    private Light[] _lights = null;
    [SerializeField]
    private InternalState _startState = InternalState.Off;
    [SerializeField]
    private Transform _toggleTransform = null;
    [SerializeField]
    private float _toggleAngle = 70f;
    [SerializeField]
    private AudioSource _toggleSound = null;

    /// <summary>
    /// Cleared only by DoNoPower; nothing here restores it.
    /// </summary>
    private bool _powered = true;
    /// <summary>
    /// Starts as On; Awake replaces it with _startState only when there is at least one light, so
    /// with an empty array it stays On.
    /// </summary>
    private InternalState _state = InternalState.On;
    private Transform _transform = null;

    #region Public Accessors
    public bool isUnusable { get { return !_powered || _state == InternalState.Broken; } }
    public bool isTurnedOn { get { return _state == InternalState.On; } }
    public Vector3 position { get { return _transform.position; } }
    #endregion

    #region MonoBehaviour Functions
    private void Awake() {
        _transform = transform;

        if (_lights.Length == 0) {
            return;
        }

        // On lights the lamps; Off and Broken both start them dark.
        if (_startState == InternalState.On) {
            SetLights(true);
        }
        else {
            SetLights(false);
        }

        _state = _startState;
    }
    #endregion

    #region Internal Functions
    private void SetLights(bool state)
    {
        if (_lights.Length > 0) {
            foreach(Light light in _lights) {
                light.enabled = state;
            }
        }
    }
    #endregion

    #region Public Interface
    /// <summary>
    /// Leaves _state as it is, so a switch that was On still reports isTurnedOn while its lights
    /// are off.
    /// </summary>
    public void DoNoPower()
    {
        SetLights(false);
        _powered = false;
    }

    public void DoTurnOn()
    {
        _state = InternalState.On;
        if (_powered) {
            SetLights(true);
        }

        // The toggle is tilted to _toggleAngle about X when on and returned to zero when off.
        if (_toggleTransform) {
            _toggleTransform.localEulerAngles = new Vector3(_toggleAngle, 0f, 0f);
        }
        if (_toggleSound) {
            _toggleSound.Play();
        }
    }

    public void DoTurnOff()
    {
        _state = InternalState.Off;
        if (_powered) {
            SetLights(false);
        }

        if (_toggleTransform) {
            _toggleTransform.localEulerAngles = new Vector3(0f, 0f, 0f);
        }
        if (_toggleSound) {
            _toggleSound.Play();
        }
    }

    /// <summary>
    /// Anything other than On, including Broken, is turned on.
    /// </summary>
    public void DoToggle()
    {
        if (_state == InternalState.On) {
            DoTurnOff();
        } else {
            DoTurnOn();
        }
    }
    #endregion
}
