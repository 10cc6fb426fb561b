using UnityEngine;

// Adds and controls an audio source component to a 3D object, for engine gameplay sounds 

[RequireComponent(typeof(AudioSource))]
public class SoundRepeater : MonoBehaviour
{
	public AudioClip	_Sound; // your sound clip

	private float		_StartPlayTime;
	private AudioSource	_audio;
	
	public float	_Timing = 2.0f;
	
	/// <summary>
	/// The first play happens _Timing seconds after Start, then repeats every _Timing seconds.
	/// </summary>
	private void Start() 
	{
		_audio = audio;
		_StartPlayTime = Time.time; // track when game scene started - enter 'game time'
	}
	
	private void Update() 
	{
		if(Time.time >= _StartPlayTime + _Timing)
		{
			_audio.PlayOneShot(_Sound);
			// Restarting from the current time, not adding _Timing, lets late frames push later
			// plays back.
			_StartPlayTime = Time.time; // reset counting start time
		}
	}
}
