// Stand-in for the Unity engine (UnityEngine.Texture, Texture2D, RenderTexture, Sprite): image holders with their size and pixels; nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Texture : Object
    {
        private int _width;
        private int _height;

        public virtual int width { get { return _width; } set { _width = value; } }
        public virtual int height { get { return _height; } set { _height = value; } }
    }

    public class Texture2D : Texture
    {
        /// <summary>
        /// Pixels are only stored: there is no GetPixel or GetPixels to read them back, unlike
        /// Unity's Texture2D.
        /// </summary>
        private Color[] _pixels;

        public Texture2D()
        {
        }

        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
            _pixels = new Color[width * height];
        }

        public void SetPixel(int x, int y, Color color)
        {
            if (_pixels != null && x >= 0 && y >= 0 && x < width && y < height)
            {
                _pixels[y * width + x] = color;
            }
        }

        // Nothing is drawn: there is no GPU copy to upload.
        public void Apply()
        {
        }
    }

    public class RenderTexture : Texture
    {
        private static readonly List<RenderTexture> _freeTemporary = new List<RenderTexture>();

        public int depth;

        public RenderTexture()
        {
        }

        public RenderTexture(int width, int height, int depth)
        {
            this.width = width;
            this.height = height;
            this.depth = depth;
        }

        // As in Unity: a pooled texture of that size, reused once released.
        public static RenderTexture GetTemporary(int width, int height)
        {
            for (int i = 0; i < _freeTemporary.Count; i++)
            {
                RenderTexture texture = _freeTemporary[i];
                if (texture.width == width && texture.height == height)
                {
                    _freeTemporary.RemoveAt(i);
                    return texture;
                }
            }
            return new RenderTexture(width, height, 0);
        }

        public static void ReleaseTemporary(RenderTexture temp)
        {
            if (temp != null && !_freeTemporary.Contains(temp))
            {
                _freeTemporary.Add(temp);
            }
        }
    }

    public class Sprite : Object
    {
    }
}
