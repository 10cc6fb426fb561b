/*
 * Keeps a clamped float, shows it in a GUIText, and places a slider transform on the line between
 * two marker transforms. Every change of the value refreshes both the text and the position.
 */
using UnityEngine;

public class GUITextSlider : MonoBehaviour
{
	public float _MinValue = -1.0f;
	public float _MaxValue =  1.0f;
	public float _Increments = 0.1f;
	public GUIText _Label;
	public GUIText _Value;
	public Transform _MinTransform;
	public Transform _MaxTransform;
	public Transform _SliderTransform;
	public float _StartValue;
	public bool _RoundToIntegers = false;
	
	private float _CurrentValue;

    public float CurrentValue
    {
        get { return _CurrentValue; }
        set
        {
            _CurrentValue = Mathf.Clamp(value, _MinValue, _MaxValue);
            UpdateTransform();
            UpdateValue();
        }
    }
	
	void Start()
	{
		_CurrentValue = _StartValue;
		UpdateValue();
		UpdateTransform();
	}

	public void IncreaseValue()
	{
		var tempValue = _CurrentValue;
		if ( _RoundToIntegers )
		{
			// When rounding, the step is capped at 1: an increment of 0.1 stays 0.1, and 5 becomes
			// 1.
			tempValue += Mathf.Min(1, _Increments);
		}
		else
		{
			tempValue += _Increments;
		}
		_CurrentValue = Mathf.Clamp(tempValue, _MinValue, _MaxValue);
		UpdateValue();
		UpdateTransform();
	}

	public void DecreaseValue()
	{
		var tempValue = _CurrentValue;
		if ( _RoundToIntegers )
		{
			tempValue -= Mathf.Min(1, _Increments);
		}
		else
		{
			tempValue -= _Increments;
		}
		_CurrentValue = Mathf.Clamp(tempValue, _MinValue, _MaxValue);
		UpdateValue();
		UpdateTransform();
	}

	private void UpdateValue()
	{
		if ( !_Value )
		{
			return;
		}

		if ( _RoundToIntegers )
		{
			// The int cast truncates toward zero, so 2.9 shows as "2".
			_Value.text = string.Format("{0}", (int) _CurrentValue);
		}
		else
		{
			// The value shows with at most two decimals, so 1.256 shows as "1.26" and 0.5 as
			// "0.5".
			_Value.text = string.Format("{0:0.##}", _CurrentValue);
		}
	}

	/// <summary>
	/// Moves the slider along the line from min to max in proportion to the value; with range -1..1
	/// over 4 units, a value of 0 sits 2 units from _MinTransform. There is no null check here,
	/// unlike UpdateValue.
	/// </summary>
	private void UpdateTransform()
	{
		var vec = _MaxTransform.position - _MinTransform.position;
		var len = vec.magnitude;
		var range = (_MaxValue - _MinValue);
		vec.Normalize();
		var vstep = len / range;
		float distance = (_CurrentValue - _MinValue) * vstep;
		vec = (vec * distance) + _MinTransform.position;
		_SliderTransform.position = vec;
	}
}
