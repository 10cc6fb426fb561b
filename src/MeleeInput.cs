using UnityEngine;

public class MeleeInput : MonoBehaviour {
	[SerializeField] private MeleeController _meleeController;
	[SerializeField] private bool _endlessFire;
	
	private void Awake()
    {
		// Without a controller the component disables itself, so FixedUpdate never dereferences a
		// missing controller.
		if (!_meleeController)
        {
			this.enabled = false;
		}
	}
	
	private void FixedUpdate()
	{
	    // With endless fire on, an attack is requested every physics step; button presses may be
	    // missed if no physics step runs that frame.
	    if (Input.GetButtonDown("Fire1") || _endlessFire)
        {
	        _meleeController.DoAttack();
	    }
	}
}
