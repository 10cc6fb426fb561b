// Stands in for the Unity engine: Light, Renderer, Material, ParticleSystem (bare declarations; the physics part fills them).
namespace UnityEngine
{
    public class Light : Behaviour
    {
        public float range { get; set; } = 10f;
    }

    public class Material : Object
    {
        public Color color { get; set; } = Color.white;
        public Vector2 mainTextureOffset { get; set; }
    }

    public class Renderer : Component
    {
        public bool enabled { get; set; } = true;
        public Material[] materials { get; set; } = new Material[0];
    }

    public class ParticleSystem : Component
    {
        public float duration { get { return 5f; } }
        public bool enableEmission { get; set; } = true;
        public void Play() { }
        public void Stop() { }
    }
}
