// Stand-in for the Unity engine: Resources and TextAsset. Assets are read from the folder named by
// the setting UNITY_RESOURCES, else the `Resources/` folder next to the program. A path names a file
// without its extension. What a file becomes depends on what is asked for:
//   Texture2D / Texture: an image file (.png, .jpg): a blank texture of its size;
//   TextAsset: any other file; Material: any file (a `.mat` placeholder), named after the file; a
//   first line "r g b [a]" (or "r,g,b[,a]") gives its colour;
//   GameObject or a component: a `.prefab` text file, one object a line: `<path> [<Component> ...]`,
//   the path "." the root and "a/b" a child b of a child a; the asked component is added to the root
//   if no line names it. The prefab object stays out of the scene until it is instantiated.
// A loaded asset is kept, so each Load of a path gives the same object, as in the engine.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        readonly byte[] data;
        public TextAsset(string text) { data = Encoding.UTF8.GetBytes(text ?? ""); }
        internal TextAsset(byte[] bytes) { data = bytes; }
        public string text => Encoding.UTF8.GetString(data);
        public byte[] bytes => (byte[])data.Clone();
        public override string ToString() => text;
    }

    public static class Resources
    {
        static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();
        static readonly string[] imageExtensions = { ".png", ".jpg", ".jpeg", ".tga", ".bmp", ".psd", ".tif", ".tiff", ".exr" };

        internal static string Root
        {
            get
            {
                string dir = Environment.GetEnvironmentVariable("UNITY_RESOURCES");
                return string.IsNullOrEmpty(dir) ? Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Resources") : dir;
            }
        }

        public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));
        static Object Load(string path, Type systemTypeInstance)
        {
            string rel = (path ?? "").Replace('\\', '/').Trim('/');
            string dir = Path.Combine(Root, Path.GetDirectoryName(rel) ?? "");
            if (!Directory.Exists(dir)) return null;
            string stem = Path.GetFileName(rel);
            foreach (string file in Directory.GetFiles(dir).Where(f => Path.GetFileNameWithoutExtension(f) == stem).OrderBy(f => f, StringComparer.Ordinal))
            {
                Object o = FromFile(file, systemTypeInstance);
                if (o != null) return o;
            }
            return null;
        }

        public static T[] LoadAll<T>(string path) where T : Object => LoadAll(path, typeof(T)).Cast<T>().ToArray();
        // Every asset of the type in the folder and its sub-folders (or the file the path names).
        public static Object[] LoadAll(string path, Type systemTypeInstance)
        {
            string rel = (path ?? "").Replace('\\', '/').Trim('/');
            string dir = Path.Combine(Root, rel);
            var found = new List<Object>();
            if (Directory.Exists(dir))
                foreach (string file in Directory.GetFiles(dir, "*", SearchOption.AllDirectories).OrderBy(f => f, StringComparer.Ordinal))
                {
                    Object o = FromFile(file, systemTypeInstance);
                    if (o != null) found.Add(o);
                }
            else if (Load(rel, systemTypeInstance) is Object single) found.Add(single);
            Array result = Array.CreateInstance(systemTypeInstance, found.Count);
            for (int i = 0; i < found.Count; i++) result.SetValue(found[i], i);
            return (Object[])result;
        }

        public static AsyncOperation UnloadUnusedAssets() => new AsyncOperation();

        static Object FromFile(string file, Type type)
        {
            if (Path.GetExtension(file) == ".meta") return null;
            string key = Path.GetFullPath(file) + "|" + type.FullName;
            if (loaded.TryGetValue(key, out Object cached) && Object.Alive(cached)) return cached;
            Object o = Make(file, type);
            if (o != null) loaded[key] = o;
            return o;
        }

        static Object Make(string file, Type type)
        {
            string ext = Path.GetExtension(file).ToLowerInvariant();
            string name = Path.GetFileNameWithoutExtension(file);
            bool image = imageExtensions.Contains(ext), prefab = ext == ".prefab";
            if (type.IsAssignableFrom(typeof(Texture2D)) && image)
            {
                var tex = new Texture2D(1, 1);
                tex.LoadImage(File.ReadAllBytes(file));
                tex.name = name;
                return tex;
            }
            if (type == typeof(Material) && !image && !prefab)
                return new Material(Shader.Find("Standard")) { name = name, color = ColourIn(file) };
            if (type.IsAssignableFrom(typeof(TextAsset)) && !image && !prefab && ext != ".mat")
                return new TextAsset(File.ReadAllBytes(file)) { name = name };
            if (prefab && (type.IsAssignableFrom(typeof(GameObject)) || typeof(Component).IsAssignableFrom(type)))
            {
                GameObject root = Prefab(file, name, type);
                if (type.IsAssignableFrom(typeof(GameObject))) return root;
                return root.GetComponent(type);
            }
            return null;
        }

        static Color ColourIn(string file)
        {
            string first = File.ReadLines(file).FirstOrDefault() ?? "";
            string[] parts = first.Split(new[] { ' ', ',', '\t', ';' }, StringSplitOptions.RemoveEmptyEntries);
            var v = new List<float>();
            foreach (string p in parts)
            {
                if (!float.TryParse(p, NumberStyles.Float, CultureInfo.InvariantCulture, out float f)) return Color.white;
                v.Add(f);
            }
            return v.Count == 3 ? new Color(v[0], v[1], v[2]) : v.Count == 4 ? new Color(v[0], v[1], v[2], v[3]) : Color.white;
        }

        // Builds the prefab's objects out of the scene list, as assets are not in the scene. They are
        // built inactive and their behaviours marked awake, so they get no Awake (only the OnEnable
        // of the final activation); their copies made by Instantiate wake as new objects do.
        static GameObject Prefab(string file, string name, Type asked)
        {
            var made = new List<GameObject>();
            GameObject root = new GameObject(name);
            root.SetActive(false);
            made.Add(root);
            if (typeof(Component).IsAssignableFrom(asked)) root.AddComponent(asked);
            foreach (string raw in File.ReadAllLines(file))
            {
                string line = raw.Trim();
                if (line.Length == 0 || line.StartsWith("#")) continue;
                string[] parts = line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
                GameObject go = root;
                if (parts[0] != ".")
                    foreach (string step in parts[0].Split('/'))
                    {
                        Transform child = go.transform.Find(step);
                        if (child == null)
                        {
                            var c = new GameObject(step);
                            made.Add(c);
                            if (go.transform is RectTransform) c.AddComponent<RectTransform>();
                            c.transform.SetParent(go.transform, false);
                            child = c.transform;
                        }
                        go = child.gameObject;
                    }
                foreach (string typeName in parts.Skip(1))
                {
                    Type t = ComponentType(typeName);
                    if (t == null) { Debug.LogWarning("Resources: unknown component " + typeName + " in " + file); continue; }
                    if (go.GetComponent(t) == null) go.AddComponent(t);
                }
            }
            foreach (GameObject go in made)
            {
                GameObject.All.Remove(go);
                foreach (Component c in go.components) if (c is MonoBehaviour mb) mb.awoken = true;
            }
            root.SetActive(true);
            return root;
        }

        static Type ComponentType(string name)
        {
            foreach (var asm in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type[] types;
                try { types = asm.GetTypes(); } catch (System.Reflection.ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray(); }
                Type t = types.FirstOrDefault(x => (x.FullName == name || x.Name == name) && typeof(Component).IsAssignableFrom(x));
                if (t != null) return t;
            }
            return null;
        }
    }
}
