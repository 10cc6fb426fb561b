// Stands in for the Unity engine: AudioSource and AudioClip. No sound is made; a source is playing
// for its clip's length in game time (or until stopped when looping).
namespace UnityEngine
{
    public enum AudioRolloffMode
    {
        Logarithmic = 0,
        Linear = 1,
        Custom = 2
    }

    /// <summary>A clip with a name and a length in seconds, made by Host.CreateClip.</summary>
    public sealed class AudioClip : Object
    {
        private readonly float _length;

        internal AudioClip(string name, float length)
        {
            this.name = name;
            _length = length;
        }

        public float length { get { return _length; } }
    }

    public class AudioSource : Behaviour
    {
        private bool _playing;
        private bool _paused;
        private float _startTime;
        private float _pausedAt;
        private float _oneShotsEnd = float.MinValue;

        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public bool loop { get; set; }
        public bool playOnAwake { get; set; } = true;
        public int priority { get; set; } = 128;
        public bool bypassEffects { get; set; }
        public float dopplerLevel { get; set; } = 1f;
        public AudioRolloffMode rolloffMode { get; set; }
        public float minDistance { get; set; } = 1f;
        public float maxDistance { get; set; } = 500f;
        public float spread { get; set; }
        public float pan { get; set; }
        public float panLevel { get; set; } = 1f;

        /// <summary>Playing its clip (running, not paused, within the clip unless looping) or a one-shot.</summary>
        public bool isPlaying
        {
            get
            {
                if (!isLive) {
                    return false;
                }
                float now = Time.time;
                bool main = _playing && !_paused && clip != null && (loop || now - _startTime < Duration(clip));
                return main || now < _oneShotsEnd;
            }
        }

        /// <summary>Plays the clip from its start, or on from where Pause left it.</summary>
        public void Play()
        {
            if (!CanPlay()) {
                return;
            }
            _startTime = _paused && _playing ? Time.time - (_pausedAt - _startTime) : Time.time;
            _playing = true;
            _paused = false;
        }

        public void Pause()
        {
            if (_playing && !_paused) {
                _paused = true;
                _pausedAt = Time.time;
            }
        }

        public void Stop()
        {
            _playing = false;
            _paused = false;
            _oneShotsEnd = float.MinValue;
        }

        public void PlayOneShot(AudioClip clip) { PlayOneShot(clip, 1f); }

        /// <summary>Plays the clip over whatever the source plays, once.</summary>
        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
            if (clip != null && CanPlay()) {
                _oneShotsEnd = System.Math.Max(_oneShotsEnd, Time.time + Duration(clip));
            }
        }

        private bool CanPlay()
        {
            if (!isLive) {
                Debug.LogWarning("Can not play a disabled audio source");
                return false;
            }
            return true;
        }

        /// <summary>Game time the clip takes at this pitch.</summary>
        private float Duration(AudioClip c)
        {
            return pitch == 0f ? float.MaxValue : c.length / System.Math.Abs(pitch);
        }

        /// <summary>With playOnAwake, a source starts its clip whenever it becomes enabled on an active object.</summary>
        private void OnEnable()
        {
            if (playOnAwake && clip != null) {
                Play();
            }
        }

        private void OnDisable()
        {
            Stop();
        }
    }
}
