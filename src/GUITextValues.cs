/*
 * Cycles a GUIText through a list of strings, either wrapping around at the ends or holding there
 * when _Clamp is set.
 */
using System.Collections.Generic;
using UnityEngine;

public class GUITextValues : MonoBehaviour
{
	public GUIText _Label;
	public GUIText _Value;
	public List<string> _Values = new List<string>();
	public int _DefaultIndex;
	public bool _Clamp;

	private int _ActiveIndex;

    public int ActiveIndex
    {
        get { return _ActiveIndex; }
        set
        {
            // The setter clamps the index to the list bounds; Start instead takes _DefaultIndex as
            // it is.
            _ActiveIndex = Mathf.Clamp(value, 0, _Values.Count - 1);
            UpdateValue();
        }
    }

    public string ActiveValue
    {
        get { return _Values[_ActiveIndex]; }
    }

	void Start()
	{
		_ActiveIndex = _DefaultIndex;
		UpdateValue();
	}

	public void NextValue()
	{
		_ActiveIndex++;

		// Past the last entry, the index wraps to 0 unless _Clamp holds it at Count - 1. With 3
		// values and _Clamp off, index 2 goes to 0.
		if ( _Clamp && _ActiveIndex >= _Values.Count )
		{
			_ActiveIndex = _Values.Count - 1;
		}
		else if ( _ActiveIndex >= _Values.Count )
		{
			_ActiveIndex = 0;
		}

		UpdateValue();
	}

	public void PreviousValue()
	{
		_ActiveIndex--;

		if ( _Clamp && _ActiveIndex < 0 )
		{
			_ActiveIndex = 0;
		}
		else if ( _ActiveIndex < 0 )
		{
			_ActiveIndex = _Values.Count - 1;
		}

		UpdateValue();
	}

	private void UpdateValue()
	{
		if ( !_Value )
		{
			return;
		}

		_Value.text = ActiveValue;
	}
}
