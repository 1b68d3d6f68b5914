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

        /// <summary>A child line whose path ends with this (`Child/Path (inactive): Script`) makes a child that starts inactive.</summary>
        private const string Inactive = "(inactive)";

        /// <summary>
        /// A prefab file names, one a line, what the prefab holds: `Script` (a script on its root),
        /// `Child/Path: Script` (a child object, with a script or none) and `Script.field = Prefabs/Path`
        /// (a reference to another prefab, to a child of this one or to an asset; a list field takes several,
        /// separated by commas; a plain field takes a value). `Child/Path/Script.field = ...` sets the field of the
        /// script on that child; `Script.field = N blank` gives an array field N blank assets, as the frames of a
        /// sprite animation. Lines starting with # are comments.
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
                        string path = parts[0].Trim();
                        bool inactive = path.EndsWith(Inactive);
                        GameObject child = Child(go, inactive ? path.Substring(0, path.Length - Inactive.Length).Trim() : path);
                        if (parts[1].Trim().Length > 0) child.AddComponent(Script(name, parts[1].Trim()));
                        if (inactive) child.SetActive(false);
                    }
                    else go.AddComponent(Script(name, line));
                }
                foreach (string link in links)
                {
                    string[] parts = link.Split(new[] { '=' }, 2);
                    string target = parts[0].Trim();
                    int dot = target.LastIndexOf('.');
                    int slash = target.LastIndexOf('/', dot);
                    string script = target.Substring(slash + 1, dot - slash - 1);
                    Transform scope = slash < 0 ? go.transform : go.transform.Find(target.Substring(0, slash));
                    Component owner = scope?.GetComponentsInChildren(typeof(Component), true).FirstOrDefault(c => c.GetType().Name == script || c.GetType().FullName == script);
                    var field = owner?.GetType().GetField(target.Substring(dot + 1), System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic);
                    if (field == null) throw new InvalidOperationException("prefab " + name + " links an unknown field " + target);
                    field.SetValue(owner, LinkValue(go, field.FieldType, parts[1].Trim()));
                }
                foreach (Component c in go.GetComponentsInChildren(typeof(Component), true)) Engine.FillSerializedFields(c);
                return go;
            }
            finally
            {
                Engine.BuildingAsset = outer;
            }
        }

        /// <summary>
        /// What a link gives a field: a string, number, bool or enum field takes the value written; a list or array
        /// field takes several targets (or texts) separated by commas. A target is a child of the prefab at that path, else
        /// another prefab (the GameObject or its component of the field's type), else an asset (a Sprite, Material...
        /// named after the path's last part).
        /// </summary>
        private static object LinkValue(GameObject prefab, Type type, string targets)
        {
            if (type == typeof(string)) return targets;
            if (type.IsEnum) return Enum.Parse(type, targets);
            if (type.IsPrimitive) return Convert.ChangeType(targets, type, System.Globalization.CultureInfo.InvariantCulture);
            Type element = type.IsArray ? type.GetElementType()
                : type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>) ? type.GetGenericArguments()[0] : null;
            if (element == null) return Linked(prefab, type, targets);
            string[] blank = targets.Split(' ');
            object[] items = blank.Length == 2 && blank[1] == "blank" && int.TryParse(blank[0], out int count)
                ? Enumerable.Range(0, count).Select(i => Activator.CreateInstance(element)).ToArray()
                : targets.Split(',').Select(t => element == typeof(string) ? t.Trim() : Linked(prefab, element, t.Trim())).ToArray();
            if (type.IsArray)
            {
                Array array = Array.CreateInstance(element, items.Length);
                for (int i = 0; i < items.Length; i++) array.SetValue(items[i], i);
                return array;
            }
            var list = (System.Collections.IList)Activator.CreateInstance(type);
            foreach (object item in items) list.Add(item);
            return list;
        }

        private static object Linked(GameObject prefab, Type type, string path)
        {
            GameObject target = prefab.transform.Find(path)?.gameObject;
            if (target == null && (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))) target = (GameObject)Load(path, typeof(GameObject));
            if (target == null) return Load(path, type);
            return type == typeof(GameObject) ? (object)target : target.GetComponent(type);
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
