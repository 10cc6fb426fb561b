/*
 * Drives the intro screen: plays the start sequence, waits for it to finish, then accepts Space,
 * which plays the exit sequence and loads the scene at build index 1.
 */
using UnityEngine;
using System.Collections;

public class IntroController : MonoBehaviour
{
    public enum InternalState { Start, Waiting, Exit }

    [SerializeField]
    private Sequencer _startSequencer = null;
    [SerializeField]
    private Sequencer _exitSequencer = null;

    private InternalState _currentState = InternalState.Start;

    private IEnumerator HandleStart()
    {
        _currentState = InternalState.Start;
        
        _startSequencer.Play();
        // Polls once per frame until the sequencer reports it has finished.
        while(_startSequencer.isPlaying) {
            yield return new WaitForEndOfFrame();
        }
        
        _currentState = InternalState.Waiting;
        yield return null;
    }

    private IEnumerator HandleExit()
    {
        _currentState = InternalState.Exit;
        
        _exitSequencer.Play();
        while(_exitSequencer.isPlaying) {
            yield return new WaitForEndOfFrame();
        }
        Application.LoadLevel(1);
        
        yield return null;
    }

    private void Start()
    {
        StartCoroutine(HandleStart());
    }

    private void Update()
    {
        // Space is read only in Waiting; HandleExit switches to Exit at once, so further presses
        // cannot start a second exit.
        if (_currentState == InternalState.Waiting) {
            if (Input.GetKeyDown(KeyCode.Space)) {
                StartCoroutine(HandleExit());
            }
        }
    }
}
