/*
 * Drives a MeleeStrike: an attack strikes at once or, when delayed, after _delayLength seconds
 * measured in FixedUpdate, and each hit the MeleeStrike reports deals its damage to the struck
 * object's Health. _internalState holds a pending delayed strike and whether a Hide call arrived
 * during it, so hiding waits until that strike has happened. Show, Hide and attacks call protected
 * hooks that subclasses override.
 */
using UnityEngine;

[AddComponentMenu("Combat Kit/Melee Controller")]
public class MeleeController : MonoBehaviour {
	[SerializeField] private MeleeStrike _strike;
	[SerializeField] private bool _isDelayed;
	[SerializeField] private int _damagePoints = 1;
    [SerializeField] private float _delayLength = 1.0f;
	[SerializeField] private int _maxDetect = 3;

    private Renderer _renderer;
    private float _lastAttackTime;

	/// <summary>
	/// Unsubscribing from the old strike first keeps it from still reporting hits to this
	/// controller.
	/// </summary>
	public void SetStrike(MeleeStrike strike)
	{
		if (_strike)
			_strike.OnStrike -= MeleeStrike_OnStrike;

		_strike = strike;

		if (_strike)
        {
			_strike.SetController(this);
			_strike.OnStrike += MeleeStrike_OnStrike;
		}
	}

    void MeleeStrike_OnStrike(MeleeStrike strike, StrikeInfo info)
    {
        Debug.Log("Hit: " + info.other.name);
        // For the sake of a fps, we will deal damage here
        ComputeDamage(info);
    }
	
	protected virtual void ComputeDamage(StrikeInfo info)
	{
		Health health = info.GetHealth();
		
		if (!health)
			return;
		
		health.DealDamage(info.damage);
	}

    public int damagePoints {
        get { return _damagePoints; }
        set { _damagePoints = value; }
    }
	
	public bool isVisible {
        get { return this.gameObject.activeSelf; }
	}

	protected virtual void Awake()
	{
		_maxDetect = Mathf.Max(1, _maxDetect);
        // Backdating the last attack by one delay lets canAttack be true from the start; with a
        // delay of 1 at time 0 it becomes -1.
        _lastAttackTime = Time.time - _delayLength;
		
		if (_strike)
        {
			_strike.SetController(this);
			_strike.OnStrike += MeleeStrike_OnStrike;
		}
	}
	
	public enum InternalState
    {
		None,
		Delay,
        Hide
	}

	private InternalState _internalState = InternalState.None;
	private float _delayStartTime;
	
	private void FixedUpdate()
  	{
		if (_internalState == InternalState.None)
      		return;
		
		// With a delay of 1 started at time 3.2, the strike happens in the first fixed step at or
		// after time 4.2.
		if (Time.time - _delayStartTime >= _delayLength)
        {
		    Strike();

            if (_internalState == InternalState.Hide)
            {
                DoHide();
            }

            _internalState = InternalState.None;
        }
  	}

	private bool _showing;
	
	public bool isShowing {
		get { return _showing; }
	}
	
	public void Show()
	{
		OnShow();

        _showing = true;
	}
	
	public void Hide()
	{
		// While a delayed strike is pending, hiding is deferred until FixedUpdate has struck.
		if (_internalState == InternalState.None)
			DoHide();
		else
			_internalState = InternalState.Hide;
	}

	public bool isStriking {
		get { return _strike && _strike.isStriking; }
	}
	
	/// <summary>
	/// canAttack respects the cooldown since the last strike started; DoAttack itself does not
	/// check it.
	/// </summary>
	public bool canAttack {
		get {
			if (Time.time - _lastAttackTime < _delayLength)
				return false;
			
			return _strike ? _strike.canStrike : true;
		}
	}
	
	/// <summary>
	/// A delayed attack starts the delay, and FixedUpdate strikes once it is over; a request while
	/// one is pending is dropped.
	/// </summary>
	public void DoAttack()
	{
		if (_isDelayed)
		{
			if (_internalState == InternalState.None)
			{
				_internalState = InternalState.Delay;
				_delayStartTime = Time.time;
			}
			return;
		}

		Strike();
	}

	private void Strike()
	{
		if (_strike && _strike.canStrike)
        {
			// Only a strike that actually starts resets the cooldown, but OnAttack runs either
			// way.
			_lastAttackTime = Time.time;
			_strike.DoStrike();
		}

		OnAttack();
	}
	
    private void DoHide()
    {
        // Hiding an already hidden controller does not call OnHide again.
        if (!_showing)
            return;
        
        OnHide();

        _showing = false;
    }

    protected virtual void OnAttack()
    {

    }

    protected virtual void OnShow()
    {

    }
	
    protected virtual void OnHide()
    {

    }
}
