/*
 * Groups up to two FireArm components, a primary and a secondary, behind one controller that
 * checks, fires and reloads them through a flag set of modes. Awake hands each assigned firearm
 * this controller and forwards its ammo events through the controller's own events, so listeners
 * need only subscribe here. The firing method is consulted only by the canFire properties.
 * Subclasses hook in through OnFire, OnEquip and ComputeDamage.
 */
using UnityEngine;

[AddComponentMenu("Combat Kit/Gun Controller")]
public class GunController : MonoBehaviour {

	// Fire Modes is a flag to determine what weapons should fire
	[System.Flags]
	public enum FireModes
    {
		Primary = 1,
		Secondary = 2
	}

	public enum FireMethod
    {
		PrimaryOnly,
		SecondaryOnly,
		Both
	}

	public event GunHandler OnFired;

    public event GunHandler OnReload;

    public event AmmoHandler OnAmmoExpend;

    public event AmmoHandler OnAmmoEmpty;

	[SerializeField] private FireMethod _firingMode;
	[SerializeField] private bool _allowDualFire;

	[SerializeField] private FireArm _primary;
	[SerializeField] private FireArm _secondary;
	
	private bool _isEquiped;
	
	public FireMethod firingMode {
		get { return _firingMode; }
		protected set { _firingMode = value; }
	}
	
	public bool allowDualFire {
		get { return _allowDualFire; }
		set { _allowDualFire = value; }
	}
	
	public FireArm primary {
		get { return _primary; }
		protected set { _primary = value; }
	}
	
	public FireArm secondary {
		get { return _secondary; }
		protected set { _secondary = value; }
	}
	
	protected virtual void Awake()
	{
		// Unity's object truth test skips slots that are unassigned or destroyed.
		if (_primary)
		{
			_primary.SetController(this);

            _primary.OnAmmoExpend += Firearm_OnAmmoExpend;
            _primary.OnAmmoEmpty += Firearm_OnAmmoEmpty;
		}

		if (_secondary)
		{
			_secondary.SetController(this);

            _secondary.OnAmmoExpend += Firearm_OnAmmoExpend;
            _secondary.OnAmmoEmpty += Firearm_OnAmmoEmpty;
		}
	}

    void Firearm_OnAmmoEmpty(FireArm fireArm)
    {
        if (OnAmmoEmpty != null)
            OnAmmoEmpty(fireArm);
    }

    void Firearm_OnAmmoExpend(FireArm fireArm)
    {
        if (OnAmmoExpend != null)
            OnAmmoExpend(fireArm);
    }
	
	public bool canFire_Primary {
		// Primary may fire under PrimaryOnly or Both, provided the firearm is assigned and reports
		// it is ready.
		get { return _firingMode != FireMethod.SecondaryOnly && _primary && _primary.canFire; }
	}
	
	public bool canFire_Secondary {
		get { return _firingMode != FireMethod.PrimaryOnly && _secondary && _secondary.canFire; }
	}
	
	public bool canReload_Primary {
		get { return _primary && _primary.canReload; }
	}
	
	public bool canReload_Secondary {
		get { return _secondary && _secondary.canReload; }
	}
	
	public bool canFire {
		get { return canFire_Primary || canFire_Secondary; }
	}
	
	public bool canReload {
		get { return (_primary && _primary.canReload) || (_secondary && _secondary.canReload); }
	}
	
	public bool shouldReload {
		get { return shouldReload_Primary || shouldReload_Secondary; }
	}
	
	public bool shouldReload_Primary {
		get { return _primary && _primary.shouldReload; }
	}
	
	public bool shouldReload_Secondary {
		get { return _secondary && _secondary.shouldReload; }
	}
	
	public bool IsFiring {
		get { return (_primary && _primary.isFiring) || (_secondary && _secondary.isFiring); }
	}
	
	public bool IsFiringSecondary {
		get { return _secondary.isFiring; }
	}
	
	public bool DoFire_Primary()
	{
		if (!_primary)
			return false;
		
		return _primary.DoFire();
	}
	
	public bool DoFire_Secondary()
	{
		if (!_secondary)
			return false;

        return _secondary.DoFire();
	}
	
	/// <summary>
	/// Each requested firearm fires, except that when both modes are requested at once with both
	/// firearms assigned, neither fires unless dual fire is allowed.
	/// </summary>
	public bool DoFire(FireModes fireModes)
	{
		bool fired = false;
		
		if (_primary && (fireModes & FireModes.Primary) != 0)
        {
			// With modes 3, both firearms assigned and dual fire off, both this test and the
			// secondary one fail, so DoFire returns false and OnFired is not raised.
			if (!_secondary || (fireModes & FireModes.Secondary) == 0 || _allowDualFire)
			{
				// fired means a shot was attempted, not that the firearm's own DoFire succeeded;
				// OnFire runs only for shots that did happen.
				fired = true;
				
				if (_primary.DoFire())
                {
					OnFire(_primary);
				}
			}
		}
		
		if (_secondary && (fireModes & FireModes.Secondary) != 0)
        {
			if (!_primary || (fireModes & FireModes.Primary) == 0 || _allowDualFire)
			{
				if (_secondary.DoFire())
                {
					OnFire(_secondary);
				}
				
				fired = true;
			}
		}
		
		// OnFired is raised once per call, even when both firearms fired.
		if (fired && OnFired != null)
        {
			OnFired(this);
		}

		return fired;
	}
	
	public bool DoReload(FireModes fireModes)
	{
		bool reloading = false;
		
		// reloading reports only that a requested firearm exists; the result of its DoReload is
		// not consulted.
		if (_primary && (fireModes & FireModes.Primary) != 0)
        {
			reloading = true;

			_primary.DoReload();
		}
		
		if (_secondary && (fireModes & FireModes.Secondary) != 0)
        {
			reloading = true;

			_secondary.DoReload();
		}

		return reloading;
	}
	
	/// <summary>
	/// Returns the damage unchanged, so subclasses can scale it per projectile.
	/// </summary>
	public virtual float ComputeDamage(GameObject projectileObj, float damage)
    {
		return damage;
	}
	
	public bool isEquiped {
		get { return _isEquiped; }
	}
	
	public void Equip()
	{
		// OnEquip runs before isEquiped turns true, so an override still sees the earlier value.
		OnEquip();

		_isEquiped = true;
	}

	protected virtual void OnEquip()
	{

	}

	protected virtual void OnFire(FireArm firearm)
	{

	}
}
