/*
 * One key of a safe keypad. Pressing it reports the key to its SafePuzzle and then briefly pushes
 * the key in. SafePuzzle links itself in its own Awake, and DoPress dereferences that link, so a
 * press before then fails.
 */
using System.Collections;
using UnityEngine;

public class SafeButton : MonoBehaviour
{
    /// <summary>
    /// Button_0 to Button_9 hold the values 0 to 9, which SafePuzzle casts to int to get the digit;
    /// OK is 10 and Reset is 11.
    /// </summary>
    public enum Button
    {
        Button_0,
        Button_1,
        Button_2,
        Button_3,
        Button_4,
        Button_5,
        Button_6,
        Button_7,
        Button_8,
        Button_9,
        OK,
        Reset
    }

    [SerializeField]
    private Button _button = Button.Reset;
    [SerializeField]
    private float _pressOffset = 0.01f;
    [SerializeField]
    private float _pressLength = 0.1f;

    private SafePuzzle _safePuzzle = null;
    /// <summary>
    /// The rest position is captured in Awake and restored after each press.
    /// </summary>
    private Vector3 _original_position = Vector3.zero;
    private Transform _transform = null;

    public void SetSafePuzzle(SafePuzzle safe)
    {
        _safePuzzle = safe;
    }

    #region Public Accessors
    public string buttonString
    {
        get
        {
            switch(_button)
            {
                case Button.Button_0: return "0";
                case Button.Button_1: return "1";
                case Button.Button_2: return "2";
                case Button.Button_3: return "3";
                case Button.Button_4: return "4";
                case Button.Button_5: return "5";
                case Button.Button_6: return "6";
                case Button.Button_7: return "7";
                case Button.Button_8: return "8";
                case Button.Button_9: return "9";
                case Button.OK: return "Ok";
                default: return "Reset";
            }
        }
    }
    public bool isReset { get { return _button == Button.Reset; } }
    public bool isOk { get { return _button == Button.OK; } }
    #endregion

    #region MonoBehaviour Functions
    private void Awake()
    {
        _transform = transform;
        _original_position = _transform.localPosition;
    }
    #endregion

    #region ButtonPressed
    private IEnumerator HandlePress()
    {
        // Moves the key by _pressOffset along the parent's negative Z, for example 0.01 units,
        // then holds it there for _pressLength seconds.
        _transform.localPosition += (Vector3.forward * -_pressOffset);
        
        yield return new WaitForSeconds(_pressLength);
        
        // Restores the captured position rather than adding the offset back, so overlapping
        // presses cannot make the key drift.
        _transform.localPosition = _original_position;
        
        yield return null;
    }
    
    public void DoPress()
    {
        // The puzzle is told first; the key still animates even when the puzzle ignores the press.
        _safePuzzle.HandleButton(_button);

        StartCoroutine(HandlePress());
    }
    #endregion
}
