// Stands in for the Unity engine: AudioSource and AudioClip (bare declarations; the physics part fills them).
namespace UnityEngine
{
    public enum AudioRolloffMode { Logarithmic, Linear, Custom }

    public class AudioClip : Object
    {
        public float length { get; internal set; }
    }

    public class AudioSource : Behaviour
    {
        public bool bypassEffects { get; set; }
        public AudioClip clip { get; set; }
        public float dopplerLevel { get; set; } = 1f;
        public bool isPlaying { get { return false; } }
        public bool loop { get; set; }
        public float maxDistance { get; set; } = 500f;
        public float minDistance { get; set; } = 1f;
        public float pan { get; set; }
        public float panLevel { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public bool playOnAwake { get; set; } = true;
        public int priority { get; set; } = 128;
        public AudioRolloffMode rolloffMode { get; set; }
        public float spread { get; set; }
        public float volume { get; set; } = 1f;
        public void Pause() { }
        public void Play() { }
        public void PlayOneShot(AudioClip clip) { }
        public void PlayOneShot(AudioClip clip, float volumeScale) { }
        public void Stop() { }
    }
}
