/*
 * A keypad lock for a safe door. Awake links the child buttons to this puzzle and locks the child
 * door. Each digit fills the next of four display slots and spoils the entry if it does not match
 * the combination at that position. OK opens the door only if no digit was wrong and enough digits
 * were entered. Errors show ERROR, are counted, and on reaching _maxErrors set off the silent
 * alarm unless it is already on or disabled.
 */
using UnityEngine;

public class SafePuzzle : MonoBehaviour
{
    public enum InternalState { Valid, Error }


    [SerializeField]
    private SafeCombination _combination = null;
    [SerializeField]
    private SilentAlarm _silentAlarm = null;

    [SerializeField]
    private AudioSource _buttonSound = null;
    [SerializeField]
    private AudioSource _successSound = null;
    [SerializeField]
    private AudioSource _errorSound = null;

    [SerializeField]
    private int _maxErrors = 1;
    [SerializeField]
    private TextMesh _combinationDisplay = null;
    [SerializeField]
    private bool _resetAfterError = false;

    private Door _door = null;
    /// <summary>
    /// One wrong digit makes this false, and only DoReset makes it true again.
    /// </summary>
    private bool _valid = true;
    /// <summary>
    /// With _resetAfterError, this makes the next press clear the entry before it is handled.
    /// </summary>
    private bool _error = false;
    private bool _unlocked = false;    
    private int _errorCount = 0;
    private int _currentIndex =0;

    #region Public Accessors
    public bool isUnlocked { get { return _unlocked; } }
    #endregion

    #region Combination Lock Puzzle
    private void Awake()
    {
        SafeButton[] safeButtons = GetComponentsInChildren<SafeButton>();
        foreach(SafeButton button in safeButtons) {
            button.SetSafePuzzle(this);
        }

        // Needs a child Door and a display; the door stays locked until DoOK succeeds.
        _door = GetComponentInChildren<Door>();
        _door.isLocked = true;

        _combinationDisplay.text = "****";
    }

    public void DoDigit(SafeButton.Button button)
    {
        // The display has four slots, matching "****", so a fifth digit counts as an error rather
        // than overwriting a slot.
        if (_currentIndex == 4) {
            DisplayError();
        }
        else {
            if (_buttonSound) {
                _buttonSound.Play();
            }

            // For 2569, entering 2, 5, 9 fails at index 2, which expects 6; the display still
            // shows "259*".
            if (!_combination.IsValid(_currentIndex, (int)button)) {
                _valid = false;
            }

            char[] str = _combinationDisplay.text.ToCharArray();
            // The cast gives the digit 0 to 9, whose string is one character long.
            str[_currentIndex] = ((int)button).ToString()[0];

            _combinationDisplay.text = new string(str);
            _currentIndex++;
        }
    }

    private void DisplayError()
    {
        if (_errorSound) {
            _errorSound.Play();
        }

        _combinationDisplay.text = "ERROR";
        _errorCount++;
        _error = true;

        // With _maxErrors at 1, the first error sets off the alarm.
        if (_errorCount >= _maxErrors && _silentAlarm && !_silentAlarm.isActivated && !_silentAlarm.isDisabled) {
            _silentAlarm.DoActivate();
        }
    }

    public void DoOK()
    {
        // Opens only if every digit matched and at least as many digits were entered as the
        // combination has, so 2569 needs all four.
        if (!_valid || _currentIndex < _combination.combinationString.Length) {
            DisplayError();
        }
        else {
            _door.isLocked = false;
            _unlocked = true;
            _combinationDisplay.text = "OPEN";
            if (_successSound) {
                _successSound.Play();
            }
        }
    }

    /// <summary>
    /// _errorCount is kept, so errors still add up toward the alarm across resets.
    /// </summary>
    public void DoReset()
    {
        _currentIndex = 0;
        _valid = true;
        _error = false;
        if (_buttonSound) {
            _buttonSound.Play();
        }
        _combinationDisplay.text = "****";
    }
    #endregion

    #region SafeButtons
    public void HandleButton(SafeButton.Button button)
    {
        // Once the door is unlocked, every press is ignored.
        if (!_door.isLocked) { return; }

        if (_resetAfterError && _error) {
            DoReset();
        }

        switch(button) {
            case SafeButton.Button.OK: DoOK(); break;
            case SafeButton.Button.Reset: DoReset(); break;
            default: DoDigit(button); break;
        }
    }
    #endregion
}
