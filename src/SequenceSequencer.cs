/*
 * A Sequencer that plays a list of other Sequencers in order inside one coroutine. A Delay entry
 * holds the list until that sequencer stops playing, then for delayTilNext seconds more. An
 * Instant entry lets the next one start in the same frame. isPlaying stays true from Play until
 * the last entry has been started or waited out, after which the object can destroy itself.
 */
using System.Collections;
using UnityEngine;

public class SequenceSequencer : Sequencer
{
	[System.Serializable]
	public class Sequence {
		public Sequencer sequence;
		public PlayMethod playMethod;
		public float delayTilNext = 0.0f;	

		public enum PlayMethod {
			Delay,
			Instant
		}
	}

	//====================================================
	//	Attributes 
	//====================================================
	[SerializeField]bool _destroyOnComplete = false;
	[SerializeField] float _destroyDelay = 2.0f;
	[SerializeField] Sequence[] _sequences;

	bool _isPlaying = false;

	//====================================================
	//	Propeties 
	//====================================================
	public override bool isPlaying { get { return _isPlaying; } }
	
	//====================================================
	//	Cycle Methods 
	//====================================================
	IEnumerator HandleSequence() {
	
		int currentIndex = 0;
		while (currentIndex < _sequences.Length) {
			Sequence player = _sequences[currentIndex];

			// Empty slots and missing or destroyed sequencers are skipped.
			if (player == null || !player.sequence) {
				currentIndex++;
				continue;
			}

			// Play the Sequence
			player.sequence.Play();

			if (player.playMethod == Sequence.PlayMethod.Delay) {
				// Checked once per end of frame; delayTilNext applies only to Delay entries.
				while (player.sequence.isPlaying) 
					yield return new WaitForEndOfFrame();
				
				if (player.delayTilNext > 0) 
					yield return new WaitForSeconds(player.delayTilNext);
			}

			// Increment the current index
			currentIndex++;
		}
		
		// When the last entry is Instant, this is reached in the frame it starts, while that entry
		// may still be playing.
		_isPlaying = false;

		if (_destroyOnComplete) Destroy(gameObject, _destroyDelay);

		yield return null;
	}

	//====================================================
	//	Public Methods 
	//====================================================
	public override void Play() {
		// Calls made while playing are ignored, so a running list is neither restarted nor run
		// twice.
		if (_isPlaying) return;
		
		_isPlaying = true;
		StartCoroutine(HandleSequence());
	}
}
