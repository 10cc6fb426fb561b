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
	
	private void Update()
	{
	    // With endless fire on, an attack is requested every frame; a press is read in the frame
	    // it happens, whether or not a physics step runs in it.
	    if (Input.GetButtonDown("Fire1") || _endlessFire)
        {
	        _meleeController.DoAttack();
	    }
	}
}
