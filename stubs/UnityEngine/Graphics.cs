// Stand-in for the Unity engine (UnityEngine.Graphics, GUI): drawing calls; nothing is drawn, GUI keeps its colour.
namespace UnityEngine
{
    public static class Graphics
    {
        public static void Blit(Texture source, RenderTexture dest)
        {
        }

        public static void Blit(Texture source, RenderTexture dest, Material mat)
        {
        }
    }

    public static class GUI
    {
        private static Color _color = Color.white;

        public static Color color { get { return _color; } set { _color = value; } }

        public static void DrawTexture(Rect position, Texture image)
        {
        }
    }
}
