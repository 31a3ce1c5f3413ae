// Stand-in for the Unity engine (Resources, TextAsset): prefab files <dir of Assembly-CSharp>/Resources/<path>.json become prefab assets (cached per path); text files become TextAssets.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        private readonly string _text;

        public TextAsset(string text)
        {
            _text = text;
        }

        public string text
        {
            get { return _text; }
        }

        public override string ToString()
        {
            return _text;
        }
    }

    public static class Resources
    {
        private static readonly Dictionary<string, GameObject> _prefabs = new Dictionary<string, GameObject>();

        private static string _folder;

        internal static string Folder
        {
            get
            {
                if (_folder == null)
                {
                    Assembly game = PrefabLoader.GameAssembly;
                    string dir = game != null && !string.IsNullOrEmpty(game.Location) ? Path.GetDirectoryName(game.Location) : AppContext.BaseDirectory;
                    _folder = Path.Combine(dir, "Resources");
                }
                return _folder;
            }
        }

        public static Object Load(string path)
        {
            return Load(path, typeof(Object));
        }

        public static T Load<T>(string path) where T : Object
        {
            return (T)Load(path, typeof(T));
        }

        // The prefab's root GameObject, or the root's component of the asked type; a missing file gives null.
        public static Object Load(string path, Type systemTypeInstance)
        {
            if (typeof(TextAsset).IsAssignableFrom(systemTypeInstance))
            {
                // Only .txt and .json files become TextAssets here; Unity also loads .bytes, .xml,
                // .html, .csv and other text extensions as TextAssets.
                foreach (string extension in new string[] { ".txt", ".json" })
                {
                    string file = Path.Combine(Folder, path + extension);
                    if (File.Exists(file))
                    {
                        TextAsset asset = new TextAsset(File.ReadAllText(file));
                        asset.name = Path.GetFileName(path);
                        return asset;
                    }
                }
                return null;
            }
            GameObject prefab = LoadPrefab(path);
            if (prefab is null)
            {
                return null;
            }
            if (systemTypeInstance.IsInstanceOfType(prefab))
            {
                return prefab;
            }
            if (typeof(Component).IsAssignableFrom(systemTypeInstance))
            {
                return prefab.GetComponent(systemTypeInstance);
            }
            // Any other asked type, such as Texture2D or Sprite, gives null here, while Unity
            // would load such assets from image files.
            return null;
        }

        internal static GameObject LoadPrefab(string path)
        {
            GameObject prefab;
            if (_prefabs.TryGetValue(path, out prefab))
            {
                return prefab;
            }
            string file = Path.Combine(Folder, path + ".json");
            if (!File.Exists(file))
            {
                return null;
            }
            prefab = PrefabLoader.LoadPrefab(file, Path.GetFileName(path));
            _prefabs[path] = prefab;
            return prefab;
        }

        internal static void ClearCache()
        {
            _prefabs.Clear();
        }
    }
}
