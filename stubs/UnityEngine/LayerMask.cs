// Stand-in for the Unity engine (UnityEngine.LayerMask): layer numbers by name (Unity's built-in layers and the game's own).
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
    }
}
