// Stand-in for the Unity engine (UnityEngine.UI.Image, RawImage): hold the sprite or texture set on them.
namespace UnityEngine.UI
{
    public class Image : MaskableGraphic
    {
        public Sprite sprite;
    }

    public class RawImage : MaskableGraphic
    {
        public Texture texture;
    }
}
