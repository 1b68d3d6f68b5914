// Stand-in for the Unity engine: Resources and the asset types. Text assets are read from the game's
// Resources folder; a prefab is a text file naming, one a line, the scripts its root carries; art is blank.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    public static class Resources
    {
        private static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();

        /// <summary>The folder that holds the game's Resources (002_Assets/Resources); DDAY_RESOURCES overrides it.</summary>
        public static string Root
        {
            get
            {
                string root = Environment.GetEnvironmentVariable("DDAY_RESOURCES");
                if (!string.IsNullOrEmpty(root)) return root;
                for (string dir = AppContext.BaseDirectory; dir != null; dir = Path.GetDirectoryName(dir))
                {
                    string candidate = Path.Combine(dir, "002_Assets", "Resources");
                    if (Directory.Exists(candidate)) return candidate;
                }
                return Path.Combine(AppContext.BaseDirectory, "Resources");
            }
        }

        public static Object Load(string path) { return Load(path, typeof(Object)); }

        public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }

        public static Object Load(string path, Type systemTypeInstance)
        {
            string key = systemTypeInstance.Name + ":" + path;
            if (cache.TryGetValue(key, out Object cached) && cached != null) return cached;
            Object asset = Read(path, systemTypeInstance);
            if (asset != null) cache[key] = asset;
            return asset;
        }

        private static Object Read(string path, Type type)
        {
            string full = Path.Combine(Root, path.Replace('/', Path.DirectorySeparatorChar));
            string name = Path.GetFileName(path);
            if (type == typeof(TextAsset))
            {
                string file = Find(full);
                return file == null ? null : new TextAsset(File.ReadAllBytes(file)) { name = name };
            }
            if (type == typeof(GameObject) || type == typeof(Object))
            {
                if (File.Exists(full + ".prefab")) return LoadPrefab(name, File.ReadAllLines(full + ".prefab"));
                if (type == typeof(Object) && Find(full) != null) return new TextAsset(File.ReadAllBytes(Find(full))) { name = name };
                return LoadPrefab(name, new string[0]);
            }
            if (typeof(Component).IsAssignableFrom(type))
            {
                var prefab = (GameObject)Read(path, typeof(GameObject));
                return prefab.GetComponent(type);
            }
            if (type.IsAbstract || type.GetConstructor(Type.EmptyTypes) == null) return null;
            var blank = (Object)Activator.CreateInstance(type);
            blank.name = name;
            return blank;
        }

        private static string Find(string full)
        {
            string dir = Path.GetDirectoryName(full);
            if (!Directory.Exists(dir)) return null;
            string file = Path.GetFileName(full);
            return Directory.GetFiles(dir).Where(f => !f.EndsWith(".prefab"))
                .FirstOrDefault(f => Path.GetFileNameWithoutExtension(f) == file || Path.GetFileName(f) == file);
        }

        /// <summary>
        /// A prefab file names, one a line, what the prefab holds: `Script` (a script on its root),
        /// `Child/Path: Script` (a child object, with a script or none) and `Script.field = Prefabs/Path`
        /// (a reference to another prefab, or to a child of this one at that path, or an asset of the field's type, or
        /// the text of a string field; on a list or array field each such line adds one item). Lines starting with #
        /// are comments.
        /// </summary>
        private static GameObject LoadPrefab(string name, string[] lines)
        {
            bool outer = Engine.BuildingAsset;
            Engine.BuildingAsset = true;
            try
            {
                var go = new GameObject(name);
                var links = new List<string>();
                foreach (string line in lines.Select(l => l.Trim()).Where(l => l.Length > 0 && !l.StartsWith("#")))
                {
                    if (line.Contains("=")) links.Add(line);
                    else if (line.Contains(":"))
                    {
                        string[] parts = line.Split(new[] { ':' }, 2);
                        GameObject child = Child(go, parts[0].Trim());
                        if (parts[1].Trim().Length > 0) child.AddComponent(Script(name, parts[1].Trim()));
                    }
                    else go.AddComponent(Script(name, line));
                }
                foreach (string link in links)
                {
                    string[] parts = link.Split(new[] { '=' }, 2);
                    string target = parts[0].Trim();
                    int dot = target.LastIndexOf('.');
                    Component owner = go.GetComponentsInChildren(typeof(Component), true).FirstOrDefault(c => c.GetType().Name == target.Substring(0, dot) || c.GetType().FullName == target.Substring(0, dot));
                    var field = owner?.GetType().GetField(target.Substring(dot + 1), System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic);
                    if (field == null) throw new InvalidOperationException("prefab " + name + " links an unknown field " + target);
                    string text = parts[1].Trim();
                    Type element = field.FieldType.IsArray ? field.FieldType.GetElementType()
                        : field.FieldType.IsGenericType && field.FieldType.GetGenericTypeDefinition() == typeof(List<>) ? field.FieldType.GetGenericArguments()[0] : null;
                    Type type = element ?? field.FieldType;
                    object value;
                    if (type == typeof(string)) value = text;
                    else if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
                    {
                        Transform inner = go.transform.Find(text);
                        var linked = inner != null ? inner.gameObject : (GameObject)Load(text, typeof(GameObject));
                        value = type == typeof(GameObject) ? (object)linked : linked.GetComponent(type);
                    }
                    else value = Load(text, type);
                    if (element == null) field.SetValue(owner, value);
                    else
                    {
                        var items = new System.Collections.ArrayList((System.Collections.ICollection)field.GetValue(owner) ?? new object[0]) { value };
                        field.SetValue(owner, field.FieldType.IsArray ? items.ToArray(element) : Activator.CreateInstance(field.FieldType, items.ToArray(element)));
                    }
                }
                foreach (Component c in go.GetComponentsInChildren(typeof(Component), true)) Engine.FillSerializedFields(c);
                return go;
            }
            finally
            {
                Engine.BuildingAsset = outer;
            }
        }

        private static Type Script(string prefab, string name)
        {
            Type t = Engine.FindType(name);
            if (t == null) throw new InvalidOperationException("prefab " + prefab + " names an unknown script " + name);
            return t;
        }

        private static GameObject Child(GameObject root, string path)
        {
            Transform t = root.transform;
            foreach (string part in path.Split('/'))
            {
                Transform next = t.Find(part);
                if (next == null)
                {
                    next = new GameObject(part).transform;
                    next.SetParent(t, false);
                }
                t = next;
            }
            return t.gameObject;
        }

        public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation { isDone = true, progress = 1f }; }

        public static void UnloadAsset(Object assetToUnload) { }
    }

    public class TextAsset : Object
    {
        private readonly byte[] _bytes;

        public TextAsset() : this(new byte[0]) { }

        internal TextAsset(byte[] bytes) { _bytes = bytes; }

        public byte[] bytes { get { return _bytes; } }

        public string text
        {
            get
            {
                int skip = _bytes.Length >= 3 && _bytes[0] == 0xEF && _bytes[1] == 0xBB && _bytes[2] == 0xBF ? 3 : 0;
                return Encoding.UTF8.GetString(_bytes, skip, _bytes.Length - skip);
            }
        }
    }

    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
    }

    public class Texture2D : Texture
    {
        public Texture2D() { }

    }

    public class Sprite : Object
    {
        public Texture2D texture { get; set; } = new Texture2D();
        public Rect rect { get; set; }
        public Bounds bounds { get; set; }
    }

    public class Font : Object { }

    public class AudioClip : Object
    {
        public float length { get; set; }
    }

    public class Shader : Object
    {
        public static Shader Find(string name) { return new Shader { name = name }; }
    }

    public class Material : Object
    {
        public Material() { }

        public Material(Shader shader) { this.shader = shader; }

        public Material(Material source)
        {
            shader = source.shader;
            color = source.color;
            mainTexture = source.mainTexture;
        }

        public Shader shader { get; set; }
        public Color color { get; set; } = Color.white;
        public Texture mainTexture { get; set; }
        public Vector2 mainTextureScale { get; set; } = Vector2.one;

        public Vector2 mainTextureOffset { get; set; }

        public void SetTextureOffset(string propertyName, Vector2 offset) { mainTextureOffset = offset; }
    }

    public class Mesh : Object
    {
        public Vector3[] vertices { get; set; } = new Vector3[0];
        public Bounds bounds { get; set; }
    }
}
