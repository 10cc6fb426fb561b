using System;
using System.Collections;

using UnityEngine;

/// <summary>
/// Shows its GUITexts in turn: each entry waits its delay and then shows its text, which stays
/// shown. The texts are hidden until played.
/// </summary>
public class GUITextSequencer : Sequencer
{
    [Serializable]
    public class Entry
    {
        public float delay;
        public GUIText text;
    }

    [SerializeField]
    private Entry[] _sequence = null;

    private bool _isPlaying = false;

    #region Public Accessors
    public override bool isPlaying { get { return _isPlaying; } }
    #endregion

    #region MonoBehaviour Functions
    private void Awake()
    {
        foreach(Entry entry in _sequence) {
            if (entry != null && entry.text) {
                entry.text.enabled = false;
            }
        }
    }
    #endregion

    #region Coroutines
    private IEnumerator HandleSequence()
    {
        foreach(Entry entry in _sequence) {
            if (entry == null || !entry.text) { continue; }

            if (entry.delay > 0f) {
                yield return new WaitForSeconds(entry.delay);
            }
            entry.text.enabled = true;
        }

        _isPlaying = false;
    }
    #endregion

    public override void Play()
    {
        // A second Play while running is ignored.
        if (_isPlaying) { return; }

        _isPlaying = true;
        StartCoroutine(HandleSequence());
    }
}
