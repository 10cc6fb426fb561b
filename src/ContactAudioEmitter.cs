using UnityEngine;

/// <summary>
/// Plays its source on each collision, up to _emitCount times when _limit is set.
/// </summary>
[AddComponentMenu("Keystone/Audio/Contact Emitter")]
[RequireComponent(typeof(AudioSource))]
public class ContactAudioEmitter : MonoBehaviour
{
	/// <summary>
	/// The audio source.
	/// </summary>
	private AudioSource _audio;

	/// <summary>
	/// Limit number of time this Contact Emitter emits audio?
	/// </summary>
	[SerializeField]
	private bool _limit;

	[SerializeField]
	private int _emitCount = 1;

	/// <summary>
	/// The emit count so far.
	/// </summary>
	private int _emittedCount;

	/// <summary>
	/// Awake this instance.
	/// </summary>
	private void Awake()
	{
		_audio = audio;
	}

	/// <summary>
	/// Raises the collision enter event.
	/// </summary>
	private void OnCollisionEnter()
	{
		// check limit
		if(_limit && _emittedCount >= _emitCount)
		{
			return;
		}

		_audio.Play();
		// Counts every play, including ones made while _limit is off.
		_emittedCount++;
	}
}
