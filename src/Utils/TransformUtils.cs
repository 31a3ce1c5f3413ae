using UnityEngine;

namespace Utils
{
    public static class TransformUtils
    {
        /// <summary> Sets the layer on the object and its whole hierarchy; objects already on ignoredLayer keep it. </summary>
        public static void SetLayerRecursively(GameObject obj, int layer, int ignoredLayer = -1)
        {
            if (obj.layer != ignoredLayer)
            {
                obj.layer = layer;
            }
            foreach (Transform child in obj.transform)
            {
                SetLayerRecursively(child.gameObject, layer, ignoredLayer);
            }
        }
    }
}
