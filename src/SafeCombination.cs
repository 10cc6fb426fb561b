/*
 * Holds the safe's combination as an integer, optionally replaces it with a random one in Start,
 * shows it on a text mesh, and checks one digit at a given position.
 */
using UnityEngine;

public class SafeCombination : MonoBehaviour
{
    [SerializeField]
    private int _combination = 2569;
    [SerializeField]
    private bool _randomize = false;
    [SerializeField]
    private TextMesh _textMesh = null;

    #region Public Accessors
    public string combinationString { get { return _combination.ToString(); } }
    #endregion

    public bool IsValid(int index, int value)
    {
        string integer_str = combinationString;
        if (index < 0 || index >= integer_str.Length) {
            return false;
        }

        // For 2569, index 2 reads '6' and matches only the value 6; an index outside the string
        // returns false.
        return (int)(char.GetNumericValue(integer_str[index])) == value;
    }

    private void Start()
    {
        DoRandomize();
    }

    [ContextMenu("Randomize")]
    public void DoRandomize()
    {
        if (_randomize) {
            // The integer Range excludes its upper bound, so this yields 1000 to 9998, always four
            // digits.
            _combination = Random.Range(1000,9999);
        }
        _textMesh.text = _combination.ToString();
    }
}
