// Stands in for the Unity engine: Camera (bare declarations; the physics part fills them).
namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public static Camera current { get { return null; } }
        public static Camera main { get { return null; } }
        public float aspect { get; set; } = 4f / 3f;
        public float fieldOfView { get; set; } = 60f;
        public float[] layerCullDistances { get; set; } = new float[32];
        public float nearClipPlane { get; set; } = 0.3f;
        public void ResetProjectionMatrix() { }
    }
}
