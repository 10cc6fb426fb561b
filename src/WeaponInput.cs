/*
 * Reads fire and reload input every frame and forwards it to the assigned GunController.
 */
using UnityEngine;

public class WeaponInput : MonoBehaviour {
	public GunController _weapon;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		if (!_weapon)
        {
			return;
		}
		
		// Either the button or the axis counts as a press; the primary axis triggers below -0.1
		// and the secondary above 0.1.
		bool primaryPressed = Input.GetButton("Fire1") || Input.GetAxis("Fire1") < -0.1f;
		bool secondaryPressed = Input.GetButton("Fire2") || Input.GetAxis("Fire2") > 0.1f;

		// With dual fire off, pressing both falls through to primary alone, since DoFire would
		// refuse a combined request.
		if (_weapon.allowDualFire && primaryPressed && secondaryPressed)
        {
			_weapon.DoFire(GunController.FireModes.Primary | GunController.FireModes.Secondary);
		}
		else if (primaryPressed)
        {
			_weapon.DoFire(GunController.FireModes.Primary);
		}
		else if (secondaryPressed)
        {
			_weapon.DoFire(GunController.FireModes.Secondary);
		}
		
		// R reloads each firearm that reports it can reload, each checked on its own.
		if (Input.GetKeyDown(KeyCode.R))
        {
			if (_weapon.canReload_Primary)
            {
				if (_weapon.DoReload(GunController.FireModes.Primary))
                {
					Debug.Log("Reload Primary Successful!");
				}
			}
			
			if (_weapon.canReload_Secondary)
            {
				if (_weapon.DoReload(GunController.FireModes.Secondary))
                {
					Debug.Log("Reload Secondary Successful!");
				}
			}
		}
	}
}
