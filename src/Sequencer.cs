using UnityEngine;

/// <summary>
/// Base of every sequencer: something that plays over time and reports while it is playing.
/// </summary>
public abstract class Sequencer : MonoBehaviour
{
    public abstract bool isPlaying { get; }

    public abstract void Play();
}
