// Stands in for the Unity engine: LayerMask (layers named by the host).
namespace UnityEngine
{
    public struct LayerMask
    {
        private int _mask;

        public int value { get { return _mask; } set { _mask = value; } }

        public static implicit operator LayerMask(int intVal) { return new LayerMask { _mask = intVal }; }

        /// <summary>The index of the named layer, or -1.</summary>
        public static int NameToLayer(string layerName)
        {
            for (int i = 0; i < Host.s_layers.Length; i++) {
                if (Host.s_layers[i] == layerName) {
                    return i;
                }
            }
            return -1;
        }
    }
}
