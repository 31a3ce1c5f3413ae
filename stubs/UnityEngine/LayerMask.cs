// Stand-in for the Unity engine (UnityEngine.LayerMask): layer names and numbers (Unity's built-in layers and the game's own).
namespace UnityEngine
{
    public struct LayerMask
    {
        // Index = layer number; the game's own layers (from its project settings) start at 8.
        private static readonly string[] _layerNames =
        {
            "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI", null, null,
            "HiddenForCameraLayer", "BlurBack"
        };

        private int _mask;

        public int value { get { return _mask; } set { _mask = value; } }

        public static implicit operator int(LayerMask mask) { return mask._mask; }

        public static implicit operator LayerMask(int intVal)
        {
            LayerMask mask = new LayerMask();
            mask._mask = intVal;
            return mask;
        }

        public static int NameToLayer(string layerName)
        {
            for (int i = 0; i < _layerNames.Length; i++)
            {
                if (_layerNames[i] != null && _layerNames[i] == layerName)
                {
                    return i;
                }
            }
            return -1;
        }

        public static string LayerToName(int layer)
        {
            if (layer < 0 || layer >= _layerNames.Length || _layerNames[layer] == null)
            {
                return "";
            }
            return _layerNames[layer];
        }
    }
}
