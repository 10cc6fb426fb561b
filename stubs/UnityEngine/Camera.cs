// Stands in for the Unity engine: Camera. Nothing is rendered; the members hold their values.
namespace UnityEngine
{
    public class Camera : Behaviour
    {
        private float _aspect = -1f;
        private float[] _layerCullDistances = new float[32];

        public float fieldOfView { get; set; } = 60f;
        public float nearClipPlane { get; set; } = 0.3f;

        /// <summary>Width over height: the screen's, until set.</summary>
        public float aspect
        {
            get { return _aspect > 0f ? _aspect : (float)Screen.width / Screen.height; }
            set { _aspect = value; }
        }

        /// <summary>Per layer; 0 culls at the far plane. Read and written as copies.</summary>
        public float[] layerCullDistances
        {
            get { return (float[])_layerCullDistances.Clone(); }
            set { _layerCullDistances = (float[])value.Clone(); }
        }

        /// <summary>The projection follows fieldOfView, aspect and the clip planes; no other is ever set.</summary>
        public void ResetProjectionMatrix() { }

        /// <summary>The first enabled camera on an active object tagged MainCamera.</summary>
        public static Camera main
        {
            get
            {
                foreach (Camera camera in Object.FindObjectsOfType(typeof(Camera))) {
                    if (camera.enabled && camera.CompareTag("MainCamera")) {
                        return camera;
                    }
                }
                return null;
            }
        }

        /// <summary>The camera that renders: the main camera, else the first enabled one.</summary>
        public static Camera current
        {
            get
            {
                Camera camera = main;
                if (camera != null) {
                    return camera;
                }
                foreach (Camera c in Object.FindObjectsOfType(typeof(Camera))) {
                    if (c.enabled) {
                        return c;
                    }
                }
                return null;
            }
        }
    }
}
