/*
 * Lets an object burn for a set time. Ignite starts the particle effect and records the time, and
 * Update puts the fire out once _burnLength seconds have passed.
 */
using UnityEngine;

public class Flammable : MonoBehaviour
{
	//=======================================================
	//	Internal Variables 
	//=======================================================
	[SerializeField]ParticleSystem _particleSystem;
	[SerializeField]bool _onFire;
	[SerializeField]float _burnLength = 3.0f;
	float _ignitionStartTime;

	//=======================================================
	//	Properties 
	//=======================================================
	public bool IsOnFire { get { return _onFire; } }
	public float ignitionStartTime { get { return _ignitionStartTime; } } 

	//=======================================================
	//	Support Methods 
	//=======================================================
	public void Ignite() {
		// Calling Ignite while already burning restarts the timer, so the burn lasts _burnLength
		// from the latest call.
		_onFire = true;

		if (_particleSystem) {
			_particleSystem.Play();
		}

		_ignitionStartTime = Time.time;
	}

	//=======================================================
	//	Cycle Methods 
	//=======================================================
	void Start() {
		// An object saved as burning ignites at Start; otherwise its particles are stopped so it
		// begins unlit.
		if (_onFire) Ignite();
		else if (_particleSystem) _particleSystem.Stop();
	}

	void Update() {
		if (!_onFire) return;

		// Ignited at 10 seconds with a length of 3, the fire goes out on the first frame after 13.
		if (Time.time > _ignitionStartTime + _burnLength) {
			if (_particleSystem) {
				_particleSystem.Stop();
			}
			_onFire = false;
		}
	}
}
