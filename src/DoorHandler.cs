/*
 * Keeps a door's open flag and runs the subclass's OnOpen or OnClose hook only when the state
 * actually changes, so repeated calls do nothing.
 */
using UnityEngine;

public abstract class DoorHandler : MonoBehaviour, IDoorDelegate {

	private	bool	_IsOpen;

	public bool isOpen { get { return _IsOpen; } }

	public void Open () {

		if( _IsOpen ) {

			return;

		}

		this.OnOpen();

		_IsOpen	=	true;

	}

	public void Close () {

		if( !_IsOpen ) {

			return;

		}

		this.OnClose();

		_IsOpen	=	false;

	}

	public abstract void OnOpen ();

	public abstract void OnClose ();

}
