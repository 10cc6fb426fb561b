using UnityEngine;
using System.Collections.Generic;

// Add to Game object to hold a table of game sounds for easy look-up...

[AddComponentMenu("Keystone/Audio/Audio Table")]
[RequireComponent(typeof(AudioSource))]
public class AudioTable : MonoBehaviour
{
	/// <summary>
	/// The audio players.
	/// </summary>
	private AudioPlayer[] _audioPlayers;

	/// <summary>
	/// The audio source.
	/// </summary>
	private AudioSource _audioSource;

	/// <summary>
	/// The table of audio players stored for look-up by name.
	/// </summary>
	private Dictionary<string, AudioPlayer> _table = new Dictionary<string, AudioPlayer>();
	
	/// <summary>
	/// Awake this instance.
	/// </summary>
	private void Awake()
	{
		// if we don't have an AudioSource, create it
		_audioSource = audio;
		// RequireComponent normally supplies a source; this covers the case where it is missing.
		if (!_audioSource)
		{
			_audioSource = gameObject.AddComponent<AudioSource>();
		}

		// get all our audio player scripts
		_audioPlayers = GetComponentsInChildren<AudioPlayer>();
		// Keys are the child game object names, so two players on the same object or with the same
		// name collide; only the first one found is kept.
		foreach (AudioPlayer player in _audioPlayers)
		{
			// if already in table, bail with warning
			if (_table.ContainsKey(player.name))
			{
				Debug.LogWarning(string.Format("AudioPlayer with name \"{0}\" already exists!", player.name));
			}
			else
			{
				// or else add to table
				_table.Add(player.name, player);
			}
		}
	}

	/// <summary>
	/// Unknown names are ignored silently, as in the other two lookups.
	/// </summary>
	public void Play(string name)
	{
		// bail if no audio player in table with this name
		if (!_table.ContainsKey(name))
		{
			return;
		}

		_table[name].Play();
	}

	public void PlayOneShot(string name)
	{
		// bail if no audio player in table with this name
		if (!_table.ContainsKey(name))
		{
			return;
		}

		_table[name].PlayOneShot();
	}

	public void PlayAtPoint(string name, Vector3 point)
	{
		// bail if no audio player in table with this name
		if (!_table.ContainsKey(name))
		{
			return;
		}

		_table[name].PlayAtPoint(point);
	}
}
