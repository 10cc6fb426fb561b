using UnityEngine;

// Use this for sounds that have variations - actual audio files that is.
// An example would be having multiple gun shot sounds.

[AddComponentMenu("Keystone/Audio/Audio Variations")]
public class AudioVariations : AudioPlayer
{
	[SerializeField]
	private AudioClip[] _sounds; // array of sounds, index picked randomly when called

	[SerializeField]
	private bool _varyVolume; // picks a random volume between min and max for this sound

	[SerializeField]
	private float _minVolume = 0.3f;

	[SerializeField]
	private float _maxVolume = 1.0f;

	[SerializeField]
	private bool _forceEmit = false; // plays at point when the audio source's game object is inactive

	/// <summary>
	/// The audio source this is playing from.
	/// </summary>
	private AudioSource _audio;

	/// <summary>
	/// You may want to play this sound sequenced with others using an AudioSequencer.
	/// </summary>
	public override void Play()
	{
		// just emit a one shot!
		PlayOneShot();
	}

	/// <summary>
	/// Plays as one shot to the audio source with random:
	///		a) index variation(s) into the audio sounds and/or,
	///		b) volume setting between the min and max volume
	///		
	/// If the audio source's game object is inactive and emission is forced, play at point instead
	/// </summary>
	public override float PlayOneShot()
	{
		// Empty or missing clip list plays nothing and reports zero seconds.
		if(_sounds == null || _sounds.Length == 0)
		{
			return 0.0f;
		}

		// vary volume only
		float volume = _audio.volume;
		if(_varyVolume)
		{
			// Range is [_minVolume, _maxVolume], with Awake keeping min at least 0.01 and max at
			// least min.
			volume = Random.Range(_minVolume, _maxVolume);
		}

		// vary sound index each time
		int index = _sounds.Length > 1 ? Random.Range(0, _sounds.Length) : 0;
		AudioClip clip = _sounds[index];

		// check if this instance has been disabled, if so we play a static clip (a bit of a hack but ok for now)
		if(_audio.gameObject.activeInHierarchy) // some sounds may still need to play despite being disabled, we could force it
		{
			_audio.PlayOneShot(clip, volume);
		}
		else if(_forceEmit)
		{
			PlayAtPoint(_audio, clip, volume);
		}

		return clip.length;
	}

	/// <summary>
	/// Plays at point.
	/// </summary>
	public override void PlayAtPoint(Vector3 position)
	{
		if(_sounds == null || _sounds.Length == 0)
		{
			return;
		}

		// vary sound index each time
		int index = _sounds.Length > 1 ? Random.Range(0, _sounds.Length) : 0;
		AudioClip clip = _sounds[index];

		// vary volume only
		float volume = _audio.volume;
		if(_varyVolume)
		{
			volume = Random.Range(_minVolume, _maxVolume);
		}

		PlayAtPoint(clip, position, volume);
	}

	/// <summary>
	/// Awake this instance.
	/// </summary>
	private void Awake()
	{
		_audio = GetAudioSource();
		
		// ensure proper values
		_minVolume = Mathf.Max(0.01f, _minVolume);
		_maxVolume = Mathf.Max(_minVolume, _maxVolume);
	}
}
