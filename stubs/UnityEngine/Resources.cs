// Stand-in for the Unity engine: Resources, TextAsset and PlayerPrefs. A TextAsset is read from the
// Resources folder that the host sets (Resources/<path>.txt, .json or .bytes); a missing one is
// null. Like a project's several Resources folders, Folder may list more than one (joined by
// Path.PathSeparator); they are searched in order. Art is a blank placeholder named after its
// path. PlayerPrefs are kept in a file under Application.persistentDataPath, written by Save() and
// when the application quits.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        readonly byte[] data;

        public TextAsset() : this("") { }
        public TextAsset(string text) { data = Encoding.UTF8.GetBytes(text); }
        internal TextAsset(string name, byte[] data) { this.name = name; this.data = data; }

        public string text { get { return Encoding.UTF8.GetString(data).TrimStart('\uFEFF'); } }
        public override string ToString() { return text; }
    }

    public static class Resources
    {
        static readonly string[] textExtensions = { ".txt", ".json", ".bytes", ".csv", ".xml" };

        /// <summary>The folder(s) that hold the game's Resources, joined by Path.PathSeparator; the host sets it.</summary>
        public static string Folder { get; set; } = "Resources";

        static string TextFile(string path)
        {
            foreach (string folder in Folder.Split(Path.PathSeparator))
                foreach (string ext in textExtensions)
                {
                    string file = Path.Combine(folder, path + ext);
                    if (File.Exists(file)) return file;
                }
            return null;
        }

        static TextAsset LoadText(string path)
        {
            string file = TextFile(path);
            return file == null ? null : new TextAsset(Path.GetFileNameWithoutExtension(file), File.ReadAllBytes(file));
        }

        /// <summary>An untyped load: the text asset if there is one, else art of the kind its folder holds.</summary>
        public static Object Load(string path)
        {
            TextAsset text = LoadText(path);
            if (text != null) return text;
            string folder = path.Contains("/") ? path.Substring(0, path.IndexOf('/')).ToLowerInvariant() : "";
            Type type = folder == "materials" || folder == "skyboxes" ? typeof(Material)
                : folder == "textures" ? typeof(Texture2D)
                : folder == "audio" ? typeof(AudioClip)
                : typeof(GameObject);
            return Host.LoadAsset(path, type);
        }

        public static Object Load(string path, Type systemTypeInstance)
        {
            if (typeof(TextAsset).IsAssignableFrom(systemTypeInstance)) return LoadText(path);
            if (systemTypeInstance == typeof(Object)) return Load(path);
            return Host.LoadAsset(path, systemTypeInstance);
        }

        public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }

        /// <summary>Every text asset in the folder and below it; art folders give nothing.</summary>
        public static T[] LoadAll<T>(string path) where T : Object
        {
            List<T> found = new List<T>();
            if (!typeof(T).IsAssignableFrom(typeof(TextAsset))) return found.ToArray();
            List<string> files = new List<string>();
            foreach (string folder in Folder.Split(Path.PathSeparator))
                if (Directory.Exists(Path.Combine(folder, path)))
                    files.AddRange(Directory.GetFiles(Path.Combine(folder, path), "*", SearchOption.AllDirectories));
            files.Sort(StringComparer.Ordinal);
            foreach (string file in files)
                if (Array.IndexOf(textExtensions, Path.GetExtension(file)) >= 0)
                    found.Add((T)(Object)new TextAsset(Path.GetFileNameWithoutExtension(file), File.ReadAllBytes(file)));
            return found.ToArray();
        }

        public static ResourceRequest LoadAsync(string path) { return LoadAsync(path, typeof(Object)); }
        public static ResourceRequest LoadAsync(string path, Type type)
        {
            ResourceRequest request = new ResourceRequest();
            request.loaded = Load(path, type);
            Host.Track(request);
            return request;
        }

    }

    public static class PlayerPrefs
    {
        static Dictionary<string, object> values;

        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }

        /// <summary>Drops what is held in memory, so the next read comes from the saved file, as after a restart.</summary>
        internal static void Forget() { values = null; }

        static Dictionary<string, object> Values
        {
            get
            {
                if (values != null) return values;
                values = new Dictionary<string, object>();
                if (!File.Exists(FilePath)) return values;
                using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(FilePath)))
                {
                    foreach (JsonProperty p in doc.RootElement.EnumerateObject())
                    {
                        JsonElement v = p.Value.GetProperty("v");
                        switch (p.Value.GetProperty("t").GetString())
                        {
                            case "i": values[p.Name] = v.GetInt32(); break;
                            case "f": values[p.Name] = v.GetSingle(); break;
                            default: values[p.Name] = v.GetString(); break;
                        }
                    }
                }
                return values;
            }
        }

        public static void SetInt(string key, int value) { Values[key] = value; }
        public static void SetString(string key, string value) { Values[key] = value ?? ""; }

        public static int GetInt(string key) { return GetInt(key, 0); }
        public static int GetInt(string key, int defaultValue)
        {
            object v;
            return Values.TryGetValue(key, out v) && v is int ? (int)v : defaultValue;
        }
        public static string GetString(string key, string defaultValue)
        {
            object v;
            return Values.TryGetValue(key, out v) && v is string ? (string)v : defaultValue;
        }

        public static void DeleteKey(string key) { Values.Remove(key); }
        public static void DeleteAll() { Values.Clear(); }

        public static void Save()
        {
            Directory.CreateDirectory(Application.persistentDataPath);
            using (MemoryStream stream = new MemoryStream())
            {
                using (Utf8JsonWriter w = new Utf8JsonWriter(stream, new JsonWriterOptions { Indented = true }))
                {
                    w.WriteStartObject();
                    foreach (KeyValuePair<string, object> p in Values)
                    {
                        w.WriteStartObject(p.Key);
                        if (p.Value is int) { w.WriteString("t", "i"); w.WriteNumber("v", (int)p.Value); }
                        else if (p.Value is float) { w.WriteString("t", "f"); w.WriteNumber("v", (float)p.Value); }
                        else { w.WriteString("t", "s"); w.WriteString("v", (string)p.Value); }
                        w.WriteEndObject();
                    }
                    w.WriteEndObject();
                }
                File.WriteAllBytes(FilePath, stream.ToArray());
            }
        }
    }
}
