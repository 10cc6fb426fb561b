// Stands in for the Unity engine: Light, Renderer, Material and ParticleSystem. Nothing is drawn;
// the members hold their values.
namespace UnityEngine
{
    public class Light : Behaviour
    {
        public float range { get; set; } = 10f;
    }

    public class Material : Object
    {
        public Material(string contents) { }

        public Color color { get; set; } = Color.white;
        public Vector2 mainTextureOffset { get; set; }
    }

    public class Renderer : Component
    {
        private Material[] _materials = new Material[0];

        public bool enabled { get; set; } = true;

        public Material[] materials
        {
            get { return (Material[])_materials.Clone(); }
            set { _materials = (Material[])value.Clone(); }
        }
    }

    /// <summary>Plays from Play until Stop, or for its duration when not looping.</summary>
    public class ParticleSystem : Component
    {
        private bool _playing;
        private float _startTime;

        public float duration { get; internal set; } = 5f;
        public bool loop { get; set; } = true;
        public bool enableEmission { get; set; } = true;

        public bool isPlaying
        {
            get { return _playing && (loop || Time.time - _startTime < duration); }
        }

        public void Play()
        {
            _playing = true;
            _startTime = Time.time;
        }

        public void Stop() { _playing = false; }
    }
}
