using UnityEngine;

/// <summary>
/// Base for components that play a sound by Play, PlayOneShot or PlayAtPoint; AudioTable finds its
/// children of this type and calls them by game object name.
/// </summary>
public abstract class AudioPlayer : MonoBehaviour
{
	/// <summary>
	/// Plays this instance.
	/// </summary>
	public abstract void Play();

	/// <summary>
	/// Plays one shot and returns the play time in seconds.
	/// </summary>
	public abstract float PlayOneShot();

	/// <summary>
	/// Plays at point.
	/// </summary>
	public abstract void PlayAtPoint(Vector3 position);

	/// <summary>
	/// Plays the audio clip at the specified point with volume.
	/// </summary>
	/// <param name="clip">The audio clip</param>
	/// <param name="point">The point in world coordinates</param>
	/// <param name="volume">The volume (the linear distance function curverendering is not affected by this value)</param>
	public static void PlayAtPoint(AudioClip clip, Vector3 point, float volume)
	{
		// The temporary object takes the clip's name, so clip must not be null.
		GameObject go = new GameObject(clip.name);
		go.transform.position = point;
		AudioSource audio = go.AddComponent<AudioSource>();

		audio.clip = clip;
		audio.loop = false;
		audio.volume = volume;
		audio.Play();

		// Destroyed after exactly the clip length; pitch is left at its default, so the clip has
		// finished by then.
		Destroy(go, clip.length); // plays clip then destroys game object
	}

	/// <summary>
	/// Plays the audio source at point.
	/// </summary>
	/// <param name="baseSource">The base AudioSource which holds the data for ours</param>
	/// <param name="clip">The audio clip to play</param>
	public static void PlayAtPoint(AudioSource baseSource, AudioClip clip)
	{
		PlayAtPoint(baseSource, clip, baseSource.volume);
	}

	/// <summary>
	/// Plays the audio source at point with the specified volume.
	/// </summary>
	/// <param name="baseSource">The base AudioSource which holds the data for ours</param>
	/// <param name="clip">The audio clip to play</param>
	/// <param name="volume">The volume (the linear distance function curverendering is not affected by this value)</param>
	public static void PlayAtPoint(AudioSource baseSource, AudioClip clip, float volume)
	{
		// create temporary game object and AudioSource
		GameObject go = new GameObject(baseSource.name);
		// The copy plays from the base source's position, not from any point passed in.
		go.transform.position = baseSource.transform.position;
		AudioSource audio = go.AddComponent<AudioSource>();

		audio.clip = clip;
		audio.bypassEffects = baseSource.bypassEffects;
		audio.volume = volume;
		audio.pitch = baseSource.pitch;
		audio.loop = false;

		// set 2D parameters
		audio.priority = baseSource.priority;
		audio.dopplerLevel = baseSource.dopplerLevel;
		audio.rolloffMode = baseSource.rolloffMode;
		audio.minDistance = baseSource.minDistance;
		audio.maxDistance = baseSource.maxDistance;
		audio.spread = baseSource.spread;
		audio.pan = baseSource.pan;
		audio.panLevel = baseSource.panLevel;

		audio.Play();

		// Playback takes the clip length over the copied pitch; the extra half second keeps the
		// object alive past the clip end.
		Destroy(go, clip.length / Mathf.Abs(audio.pitch) + 0.5f); // plays clip then destroys game object
	}

	/// <summary>
	/// Gets the audio source.
	/// </summary>
	public AudioSource GetAudioSource()
	{
		// Order of lookup: own AudioSource, then an AudioTable on the direct parent only, then a
		// new AudioSource added here, so the result is never null.
		AudioSource source = audio;

		// check if we have an AudioTable component in our parent game objects	
		if (!source && transform.parent)
		{
			Transform parent = transform.parent;
			AudioTable table = parent.GetComponent<AudioTable>();
			if (table)
			{
				source = table.audio;
			}
		}

		// finally, add us
		if (!source)
		{
			// Adding a source here means a sibling calling this later finds this one first.
			source = gameObject.AddComponent<AudioSource>();
		}

		return source;
	}
}
