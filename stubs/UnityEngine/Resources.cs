// Stand-in for Unity's asset loading (Resources, AssetBundle, TextAsset). Assets are files under
// Application.dataPath/Resources. A prefab is plain text: one line per object below the root,
// "child/grandchild: Component, Component", with "." naming the root; '#' starts a comment.
// Art (materials, clips, sprites) is a blank placeholder file.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        public byte[] bytes { get; internal set; }

        public string text
        {
            get { return Encoding.UTF8.GetString(bytes); }
        }
    }

    public static class Resources
    {
        static Dictionary<string, Object> cache = new Dictionary<string, Object>();

        static readonly string[][] kinds =
        {
            new string[] { ".prefab" },
            new string[] { ".txt", ".json", ".bytes", ".xml", ".csv", ".lua" },
            new string[] { ".mat" },
            new string[] { ".wav", ".mp3", ".ogg" },
            new string[] { ".png", ".jpg" },
        };

        static readonly Type[] kindTypes = { typeof(GameObject), typeof(TextAsset), typeof(Material), typeof(AudioClip), typeof(Sprite) };

        internal static void ClearCache()
        {
            cache.Clear();
        }

        public static Object Load(string path)
        {
            return Load(path, typeof(Object));
        }

        public static T Load<T>(string path) where T : Object
        {
            return Load(path, typeof(T)) as T;
        }

        public static Object Load(string path, Type type)
        {
            string basePath = Path.Combine(Application.dataPath, "Resources", path);
            for (int k = 0; k < kinds.Length; k++)
            {
                if (!type.IsAssignableFrom(kindTypes[k]))
                {
                    continue;
                }
                foreach (string ext in kinds[k])
                {
                    if (File.Exists(basePath + ext))
                    {
                        return LoadFile(basePath + ext, kindTypes[k]);
                    }
                }
            }
            return null;
        }

        public static T[] LoadAll<T>(string path) where T : Object
        {
            List<T> list = new List<T>();
            string dir = Path.Combine(Application.dataPath, "Resources", path);
            if (Directory.Exists(dir))
            {
                foreach (string file in Directory.GetFiles(dir))
                {
                    T asset = LoadFile(file, typeof(T)) as T;
                    if (asset != null)
                    {
                        list.Add(asset);
                    }
                }
            }
            T single = Load<T>(path);
            if (single != null)
            {
                list.Add(single);
            }
            return list.ToArray();
        }

        internal static Object LoadFile(string file, Type type)
        {
            string key = file + "|" + type.FullName;
            Object asset;
            if (cache.TryGetValue(key, out asset) && asset != null)
            {
                return asset;
            }
            string ext = Path.GetExtension(file).ToLowerInvariant();
            string name = Path.GetFileNameWithoutExtension(file);
            if (ext == ".prefab")
            {
                asset = ParsePrefab(File.ReadAllText(file), name);
            }
            else if (Array.IndexOf(kinds[1], ext) >= 0)
            {
                asset = new TextAsset { bytes = File.ReadAllBytes(file) };
            }
            else if (Array.IndexOf(kinds[2], ext) >= 0)
            {
                asset = new Material();
            }
            else if (Array.IndexOf(kinds[3], ext) >= 0)
            {
                asset = new AudioClip();
            }
            else if (Array.IndexOf(kinds[4], ext) >= 0)
            {
                asset = new Sprite();
            }
            if (asset == null || !type.IsInstanceOfType(asset))
            {
                return null;
            }
            asset.name = name;
            cache[key] = asset;
            return asset;
        }

        /// <summary>
        /// Builds a prefab asset: a GameObject tree that is not in the scene until instantiated.
        /// </summary>
        internal static GameObject ParsePrefab(string text, string rootName)
        {
            Engine.loadingAsset = true;
            try
            {
                GameObject root = new GameObject(rootName);
                foreach (string raw in text.Split('\n'))
                {
                    string line = raw.Trim();
                    int hash = line.IndexOf('#');
                    if (hash >= 0)
                    {
                        line = line.Substring(0, hash).Trim();
                    }
                    if (line == string.Empty)
                    {
                        continue;
                    }
                    int colon = line.IndexOf(':');
                    string path = (colon < 0 ? line : line.Substring(0, colon)).Trim();
                    GameObject go = path == "." ? root : Child(root, path);
                    if (colon < 0)
                    {
                        continue;
                    }
                    foreach (string typeName in line.Substring(colon + 1).Split(','))
                    {
                        if (typeName.Trim() != string.Empty)
                        {
                            go.AddComponent(ComponentType(typeName.Trim()));
                        }
                    }
                }
                return root;
            }
            finally
            {
                Engine.loadingAsset = false;
            }
        }

        static GameObject Child(GameObject root, string path)
        {
            Transform t = root.transform;
            foreach (string part in path.Split('/'))
            {
                Transform next = t.Find(part);
                if (next == null)
                {
                    next = new GameObject(part).transform;
                    next.SetParentLocal(t);
                }
                t = next;
            }
            return t.gameObject;
        }

        static Type ComponentType(string typeName)
        {
            foreach (Type t in typeof(Component).Assembly.GetTypes())
            {
                if ((t.Name == typeName || t.FullName == typeName) && typeof(Component).IsAssignableFrom(t))
                {
                    return t;
                }
            }
            throw new ArgumentException("Unknown component in prefab: " + typeName);
        }
    }

    /// <summary>
    /// A bundle file holds one asset named like the file, in the prefab text form.
    /// </summary>
    public class AssetBundle : Object
    {
        string file;

        public static AssetBundle LoadFromFile(string path)
        {
            if (!File.Exists(path))
            {
                return null;
            }
            AssetBundle bundle = new AssetBundle();
            bundle.file = path;
            bundle.name = Path.GetFileName(path);
            return bundle;
        }

        public Object LoadAsset(string name)
        {
            return LoadAsset(name, typeof(Object));
        }

        public T LoadAsset<T>(string name) where T : Object
        {
            return LoadAsset(name, typeof(T)) as T;
        }

        /// <summary>
        /// Each call parses the file again and returns a new tree, while Unity hands back the same
        /// loaded asset on every call.
        /// </summary>
        public Object LoadAsset(string name, Type type)
        {
            string own = Path.GetFileNameWithoutExtension(file);
            if (!string.Equals(name, own, StringComparison.OrdinalIgnoreCase))
            {
                return null;
            }
            GameObject asset = Resources.ParsePrefab(File.ReadAllText(file), own);
            return type.IsInstanceOfType(asset) ? asset : null;
        }

        /// <summary>
        /// The argument is ignored and only the bundle is marked destroyed, while Unity with true
        /// also destroys the assets loaded from it. LoadAsset here still reads the file after this.
        /// </summary>
        public void Unload(bool unloadAllLoadedObjects)
        {
            destroyed = true;
        }
    }
}
