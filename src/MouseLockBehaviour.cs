/*
 * Locks the cursor on a left or right click. With _DoublePress it locks only when a second click
 * comes within _DoublePressTiming seconds of the first. It unlocks when _EscapeKey is released.
 */
using UnityEngine;

public class MouseLockBehaviour : MonoBehaviour {

	public bool _Enabled;
	public bool _DoublePress;
	public KeyCode _EscapeKey = KeyCode.Escape;
	public float _DoublePressTiming = 0.5f;
	private float _LastPressTime;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {

		if ( _Enabled == false ) {

			return ;

		}

		if (Screen.lockCursor == false ) {

		
			if ( Input.GetMouseButtonDown (0) || Input.GetMouseButtonDown (1) ) {

				if ( _DoublePress == true ) {

					// Example: clicks at 3.0 and 3.4 seconds lock with the default 0.5 window; a
					// click that comes too late just starts a new window.
					if ( Time.time <= _LastPressTime + _DoublePressTiming ) {

						Screen.lockCursor = true;

					} else {

						_LastPressTime = Time.time;

					}

				} else {

					Screen.lockCursor = true;

				}

			}

		} else {

			if ( Input.GetKeyUp (_EscapeKey ) ) {

				Screen.lockCursor = false;
				
			}

		}

	}


}
