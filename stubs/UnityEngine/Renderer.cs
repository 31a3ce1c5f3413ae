// Stand-in for the Unity engine (UnityEngine.Renderer, SpriteRenderer, TextMesh): hold their sorting, material, sprite, colour and text; nothing is drawn.
using System;

namespace UnityEngine
{
    public class Renderer : Component
    {
        public bool enabled = true;
        public string sortingLayerName = "Default";
        public int sortingOrder;
        public Material sharedMaterial;

        [NonSerialized]
        private bool _materialInstanced;

        // As in Unity: the first read makes this renderer its own copy of the shared material.
        public Material material
        {
            get
            {
                if (!_materialInstanced)
                {
                    sharedMaterial = sharedMaterial != null ? new Material(sharedMaterial) : new Material();
                    sharedMaterial.name = (sharedMaterial.name ?? "") + " (Instance)";
                    _materialInstanced = true;
                }
                return sharedMaterial;
            }
            set
            {
                sharedMaterial = value;
                _materialInstanced = true;
            }
        }
    }

    public sealed class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public sealed class TextMesh : Component
    {
        public string text = "";
        public Color color = Color.white;
    }
}
