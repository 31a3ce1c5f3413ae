// Stand-in for the Unity engine (UnityEngine.Renderer, SpriteRenderer, TextMesh): hold their sorting, material, sprite, colour and text; nothing is drawn.
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public class Renderer : Component
    {
        // Each renderer's own material copy, kept outside its fields so that a clone of the renderer does not share it.
        private static readonly ConditionalWeakTable<Renderer, Material> _ownMaterials = new ConditionalWeakTable<Renderer, Material>();

        public bool enabled = true;
        public string sortingLayerName = "Default";
        public int sortingOrder;
        public Material sharedMaterial;

        // As in Unity: the first read makes this renderer its own copy of the shared material.
        public Material material
        {
            get
            {
                Material own;
                if (!_ownMaterials.TryGetValue(this, out own) || !ReferenceEquals(own, sharedMaterial))
                {
                    own = sharedMaterial != null ? new Material(sharedMaterial) : new Material();
                    own.name = (sharedMaterial != null ? sharedMaterial.name : "Default-Material") + " (Instance)";
                    sharedMaterial = own;
                    _ownMaterials.AddOrUpdate(this, own);
                }
                return sharedMaterial;
            }
            set
            {
                sharedMaterial = value;
                _ownMaterials.AddOrUpdate(this, value);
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
