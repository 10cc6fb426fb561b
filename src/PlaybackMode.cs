/// <summary>
/// Playback status of a sequence.
/// </summary>
public enum PlaybackMode
{
    Stopped,
    Play,
    Pause
}
