using System;
using System.Collections;

using UnityEngine;

/// <summary>
/// Plays each source in turn, waits for it to finish plus its delay, and can pause, resume and
/// loop.
/// </summary>
public class AudioSequencer : Sequencer
{
	[SerializeField]
	private Player[] _audioSequence;
	
	[SerializeField]
	private bool _loop;
	
	private PlaybackMode _playback = PlaybackMode.Stopped; // audio sequence playback status
	private bool _wasPlaying; // stores playback status when disabled
	
	private Player _currentPlayer;
	private int _currentIndex;
	private int _run; // counts started sequences, so an older one still waiting knows to end
	
	[Serializable]
	public class Player
	{
		public float delay;
		public AudioSource audioSource;
	}
	
///////////////////////////////////////////////////////////////////////////////////////
// Methods
	
	public override bool isPlaying
	{
		get { return _playback == PlaybackMode.Play; }
	}
	
	public bool isPaused
	{
		get { return _playback == PlaybackMode.Pause; }
	}
	
	private void OnEnable()
	{
		// Resumes only a sequence that OnDisable paused, not one the caller paused.
		if (isPaused && _wasPlaying)
		{
			Play();
		}
	}
	
	private void OnDisable()
	{
		_wasPlaying = isPlaying;
		if (_wasPlaying)
		{
			Pause();
		}
	}
	
	private IEnumerator HandleSequence(int index)
	{
		// Kept in a field so a resumed sequence can find where it stopped.
		_currentIndex = index; // store index so we can query if using paused
		
		// Snapshot of the mode and run; a Pause or Stop changes _playback, and a newer sequence
		// (Play after Pause) changes _run, which ends this loop at its next check.
		PlaybackMode playback = _playback;
		int run = ++_run;
		
		// continue loop while index is within bounds of the array
		// and while the playback status hasn't change (ie. paused or stopped)
		while (_currentIndex < _audioSequence.Length && playback == _playback && run == _run)
		{
			// get the next player sequence and increment index
			_currentPlayer = _audioSequence[_currentIndex++];
			// Empty or unassigned entries are skipped without a wait.
			if (_currentPlayer == null || !_currentPlayer.audioSource)
			{
			}
			else
			{	
				// play current audio source
				_currentPlayer.audioSource.Play();
				
				// wait 'til this source has finished playing
				while (_currentPlayer.audioSource.isPlaying)
				{
					// Polled once per frame, so a paused source counts as not playing and the loop
					// moves on to the mode check.
					yield return new WaitForEndOfFrame();
				}
				
				// apply delay after finished playing
				if (_currentPlayer.delay != 0.0f)
				{		
					yield return new WaitForSeconds(_currentPlayer.delay);
				}
				
				// Wrapping only after a played entry; with loop on and every entry empty, the
				// sequence simply ends.
				if (_loop && _currentIndex >= _audioSequence.Length)
				{
					_currentIndex = 0;
				}   
			}
		}
		
		// finished, unless paused or a newer sequence runs on
		if (_playback != PlaybackMode.Pause && run == _run)
		{
			_playback = PlaybackMode.Stopped;
			// Cleared only when stopping, so Pause keeps it for Play to resume from.
			_currentPlayer = null;
		}
		
		yield return null;
	}
	
	// make sure not private to get context option
	[ContextMenu("Play Sequence")]
	public override void Play()
	{
		// already playing
		if (isPlaying)
		{
			return;
		}
		
		if (isPaused)
		{
			_playback = PlaybackMode.Play;
			
			// Resumes at the paused entry, which is played again from its start.
			int index = Array.IndexOf(_audioSequence, _currentPlayer);
			StartCoroutine(HandleSequence(index));
		}
		else
		{
			_playback = PlaybackMode.Play;
			StartCoroutine(HandleSequence(0));
		}
	}
	
	public void Pause()
	{
		// already paused, or stopped with nothing to resume
		if (!isPlaying)
		{
			return;
		}
		
		// Setting the mode first lets the running coroutine see the change and leave its loop.
		_playback = PlaybackMode.Pause;
		if (_currentPlayer != null)
		{
			_currentPlayer.audioSource.Pause();
		}
	}
	
	private void Awake()
	{
		_currentIndex = 0;
	}
}
