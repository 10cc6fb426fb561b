using UnityEngine;

// Put this script on  a trigger zone to play a sound... 

// Must have an audio source component on Game Object attached to this script to play sounds
[RequireComponent(typeof(AudioSource))]
public class SoundTrigger : MonoBehaviour
{
	/// <summary>
	/// The sound to play at this location.
	/// </summary>
	[SerializeField]
	private AudioClip _sound;

	/// <summary>
	/// Whether this sound trigger should always emit every time it is triggered.
	/// </summary>
	[SerializeField]
	private bool _alwaysEmit;

	/// <summary>
	/// Whether to emit the sound from the contact object as positional emitter.
	/// </summary>
	[SerializeField]
	private bool _emitFromContactObject;

	/// <summary>
	/// The audio source.
	/// </summary>
	private AudioSource _audio;

	// for sound triggers specified a single time only
	
	[SerializeField]
	private int _emitCount = 1;

	/// <summary>
	/// The emission count so far.
	/// </summary>
	private int _emittedCount;
	
	private void Awake()
	{
		_audio = audio;
	}
	
	/// <summary>
	/// Unless _alwaysEmit is set, plays at most _emitCount times, then disables the component.
	/// </summary>
	private void OnTriggerEnter(Collider other)
	{
		// Should we emit this time?
		if(!_alwaysEmit && _emittedCount >= _emitCount)
		{
			return;
		}

		// if this is a 3D emitter for this collider, we'll fake it with another permanent 'positional' audio source on it...
		AudioSource source;
		// Plays on the entering object's own source when it has one, else falls back to this one.
		if(_emitFromContactObject && other.audio)
		{
			source = other.audio;
		}
		else
		{
			source = _audio;
		}

		// play the one shot to the audio source...
		if(_sound)
		{
			source.PlayOneShot(_sound);
		}
		
		// Counted even when no clip is set, so empty triggers still use up their emits.
		_emittedCount++;
		
		// One time sounds only...disable the trigger on the inactive clip after played
		if(!_alwaysEmit && _emittedCount >= _emitCount)
		{
			// A disabled MonoBehaviour still receives trigger messages, so the count check above
			// is what stops further plays.
			enabled = false;
		}
	}
}
