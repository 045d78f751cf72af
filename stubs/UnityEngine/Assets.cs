// Stand-in for the Unity engine's assets and services: time, logging, textures, sprites,
// materials, resources and asset bundles.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Time
    {
        // One fixed step, as the engine's default.
        public static float fixedDeltaTime = 0.02f;
        public static float fixedTime;
        /// <summary>
        /// This always gives the fixed step; Unity gives the frame's time outside FixedUpdate and
        /// the fixed step only inside it.
        /// </summary>
        public static float deltaTime { get { return fixedDeltaTime; } }
    }

    public static class Debug
    {
        public static void LogWarning(object message) { Console.WriteLine(message); }
        public static void LogError(object message) { Console.Error.WriteLine(message); }
        public static void LogException(Exception e) { Console.Error.WriteLine(e); }
    }

    public class Texture : Object
    {
        public int width;
        public int height;
    }

    public class Texture2D : Texture
    {
        private Color[] pixels;

        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
            this.pixels = new Color[width * height];
        }

        /// <summary>
        /// The format and mipChain arguments are ignored.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat format, bool mipChain) : this(width, height)
        {
        }

        public void SetPixel(int x, int y, Color c) { this.pixels[y * this.width + x] = c; }
        /// <summary>
        /// Nothing happens here; Unity uploads the set pixels to the graphics card.
        /// </summary>
        public void Apply() { }
    }

    public enum TextureFormat { RGBA32 = 4 }

    public struct Rect
    {
        public float x, y, width, height;
        public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            // The rect and pivot are ignored and not kept.
            return new Sprite { texture = texture, name = texture.name };
        }
    }

    // Keeps the colours, floats, textures and keywords set on it.
    public class Material : Object
    {
        private Dictionary<string, Color> colors = new Dictionary<string, Color>();
        private Dictionary<string, float> floats = new Dictionary<string, float>();
        private Dictionary<string, Texture> textures = new Dictionary<string, Texture>();
        private HashSet<string> keywords = new HashSet<string>();

        public Material()
        {
        }

        public Material(Material source)
        {
            this.CopyFrom(source);
        }

        private void CopyFrom(Material source)
        {
            this.name = source.name;
            this.colors = new Dictionary<string, Color>(source.colors);
            this.floats = new Dictionary<string, float>(source.floats);
            this.textures = new Dictionary<string, Texture>(source.textures);
            this.keywords = new HashSet<string>(source.keywords);
        }

        internal override Object CloneObject()
        {
            Material copy = new Material(this);
            copy.name = this.name + "(Clone)";
            return copy;
        }

        public void SetColor(string property, Color value) { this.colors[property] = value; }
        public Color GetColor(string property) { return this.colors.TryGetValue(property, out Color c) ? c : default(Color); }
        public void SetFloat(string property, float value) { this.floats[property] = value; }
        public float GetFloat(string property) { return this.floats.TryGetValue(property, out float f) ? f : 0f; }
        public void SetTexture(string property, Texture value) { this.textures[property] = value; }
        public Texture GetTexture(string property) { return this.textures.TryGetValue(property, out Texture t) ? t : null; }
        public void DisableKeyword(string keyword) { this.keywords.Remove(keyword); }
    }

    public static class Resources
    {
        // Everything loaded so far, through Resources, bundles or addressables.
        internal static readonly List<Object> loaded = new List<Object>();

        internal static T Track<T>(T asset) where T : Object
        {
            if (asset && !loaded.Contains(asset))
            {
                loaded.Add(asset);
            }
            return asset;
        }

        public static T Load<T>(string path) where T : Object
        {
            // The path is looked up through RoR2.StockAssets, not a Resources folder, and the
            // result is added to the loaded list.
            return Track(RoR2.StockAssets.Load(path) as T);
        }

        public static T[] FindObjectsOfTypeAll<T>() where T : Object
        {
            // Only assets passed through Track are found, so GameObjects and components made in
            // code never appear; Unity's version returns every loaded object of the type, scene
            // objects included.
            return loaded.Where(o => o).OfType<T>().ToArray();
        }
    }

    // Reads the mod's placeholder bundle: a plain text list, one asset a line. Each line is a type
    // and a name; a GameObject's further words are its components (Type or Type=material), and its
    // children follow indented beneath it; a Material's further words are its texture properties.
    public class AssetBundle : Object
    {
        private readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();

        public static AssetBundle LoadFromStream(Stream stream)
        {
            AssetBundle bundle = new AssetBundle();
            List<string> lines = new StreamReader(stream).ReadToEnd().Split('\n').Select(l => l.TrimEnd('\r')).Where(l => l.Trim().Length > 0 && !l.TrimStart().StartsWith("#")).ToList();
            Stack<(int indent, GameObject go)> parents = new Stack<(int, GameObject)>();
            foreach (string line in lines)
            {
                int indent = line.Length - line.TrimStart().Length;
                string[] words = line.Trim().Split(' ');
                string n = words[1];
                switch (words[0])
                {
                    case "Sprite":
                        bundle.assets[n] = Sprite.Create(new Texture2D(1, 1) { name = n }, new Rect(0, 0, 1, 1), Vector2.zero);
                        break;
                    case "Texture2D":
                        bundle.assets[n] = new Texture2D(1, 1) { name = n };
                        break;
                    case "Material":
                        Material m = new Material { name = n };
                        foreach (string property in words.Skip(2))
                        {
                            m.SetTexture(property, new Texture2D(1, 1) { name = n + property });
                        }
                        bundle.assets[n] = m;
                        break;
                    case "GameObject":
                        while (parents.Count > 0 && parents.Peek().indent >= indent)
                        {
                            parents.Pop();
                        }
                        GameObject go = new GameObject(n);
                        if (parents.Count > 0)
                        {
                            go.transform.parent = parents.Peek().go.transform;
                        }
                        else
                        {
                            go.isPrefab = true;
                            bundle.assets[n] = go;
                        }
                        foreach (string word in words.Skip(2))
                        {
                            string[] parts = word.Split('=');
                            Component c = go.AddComponent(FindType(parts[0]));
                            if (parts.Length > 1 && c is Renderer r)
                            {
                                r.material = (Material)bundle.assets[parts[1]];
                            }
                        }
                        parents.Push((indent, go));
                        break;
                }
            }
            // A ChildLocator from the bundle names every part beneath it.
            foreach (GameObject root in bundle.assets.Values.OfType<GameObject>())
            {
                foreach (RoR2.ChildLocator locator in root.GetComponentsInChildren<RoR2.ChildLocator>(true))
                {
                    locator.transformPairs = Engine.Hierarchy(locator.gameObject).Skip(1).Select(g => new RoR2.ChildLocator.NameTransformPair { name = g.name, transform = g.transform }).ToArray();
                }
            }
            return bundle;
        }

        private static Type FindType(string typeName)
        {
            return typeof(AssetBundle).Assembly.GetTypes().First(t => t.Name == typeName && typeof(Component).IsAssignableFrom(t));
        }

        public T LoadAsset<T>(string assetName) where T : Object
        {
            return Resources.Track(this.assets.TryGetValue(assetName, out Object asset) ? asset as T : null);
        }
    }
}
