// Stand-in for the Unity engine (UnityEngine.Material): a holder of named shader properties; nothing is rendered.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Material : Object
    {
        private Dictionary<string, Color> _colors;
        private Dictionary<string, float> _floats;
        private Dictionary<string, Texture> _textures;

        public Material()
        {
        }

        // A copy of the source's properties, as Unity's new Material(material).
        public Material(Material source)
        {
            name = source.name;
            _colors = source._colors;
            _floats = source._floats;
            _textures = source._textures;
        }

        public void SetColor(string propertyName, Color value)
        {
            _colors = With(_colors, propertyName, value);
        }

        // Property tables are never changed in place, so a copy of this material (new or cloned) shares them safely.
        private static Dictionary<string, T> With<T>(Dictionary<string, T> table, string propertyName, T value)
        {
            Dictionary<string, T> copy = table == null ? new Dictionary<string, T>() : new Dictionary<string, T>(table);
            copy[propertyName] = value;
            return copy;
        }

        public void SetFloat(string propertyName, float value)
        {
            _floats = With(_floats, propertyName, value);
        }

        public void SetTexture(string propertyName, Texture value)
        {
            _textures = With(_textures, propertyName, value);
        }
    }
}
