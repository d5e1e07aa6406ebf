// Stand-in for the engine: Instantiate's tree clone, assets loaded from the Resources folder beside the
// game (text files, PNG art, prefabs written as small JSON files), JsonUtility and PlayerPrefs.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace UnityEngine
{
    static class Cloner
    {
        static int depth;
        internal static bool Cloning => depth > 0;

        internal static Object Instantiate(Object original, Transform parent)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            if (source == null)
            {
                var copy = (Object)Serializer.New(original.GetType());
                Serializer.CopyFields(original, copy, new Dictionary<Object, Object>());
                copy.name = original.name + "(Clone)";
                return copy;
            }

            var map = new Dictionary<Object, Object>();
            GameObject root;
            depth++;
            try
            {
                root = CloneTree(source, map);
                foreach (var pair in map.ToList())
                    if (pair.Key is Component from) Serializer.CopyFields(from, pair.Value, map);
                root.name = source.name + "(Clone)";
                if (parent != null) root.transform.SetParent(parent, false);
                else if (source.transform.parent != null)
                {
                    root.transform.localPosition = source.transform.position;
                    root.transform.localRotation = source.transform.rotation;
                }
            }
            finally { depth--; }
            Engine.Awaken(root);
            return map[original];
        }

        static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map)
        {
            var clone = new GameObject(source.name, source.transform is RectTransform ? new[] { typeof(RectTransform) } : new Type[0]);
            clone.tag = source.tag;
            clone.layer = source.layer;
            if (!source.activeSelf) clone.SetActive(false);
            map[source] = clone;
            map[source.transform] = clone.transform;
            foreach (var c in source.components.Skip(1))
            {
                var copy = (Component)Serializer.New(c.GetType());
                copy.Attach(clone);
                clone.components.Add(copy);
                map[c] = copy;
            }
            foreach (Transform child in source.transform.Children())
                CloneTree(child.gameObject, map).transform.SetParent(clone.transform, false);
            return clone;
        }

        /// <summary>Builds an object tree from its JSON description; live trees come to life once complete.</summary>
        internal static GameObject Build(JsonObject json, bool asset, string rootName = null)
        {
            var entries = new List<(Component, JsonObject, GameObject)>();
            bool wasAsset = Engine.BuildingAsset;
            Engine.BuildingAsset = asset;
            depth++;
            GameObject root;
            try
            {
                root = BuildObject(json, null, entries);
                if (rootName != null) root.name = rootName;
                foreach (var (c, data, go) in entries)
                    foreach (var kv in data)
                        if (kv.Key != "type") Serializer.SetMember(c, kv.Key, kv.Value, (n, t) => ResolveReference(root, go, n, t));
                foreach (var t in Engine.Tree(root.transform).ToList())
                    foreach (var c in t.gameObject.components.ToList())
                        Serializer.FillDefaults(c, true, t.gameObject);
            }
            finally
            {
                depth--;
                Engine.BuildingAsset = wasAsset;
            }
            if (!asset) Engine.Awaken(root);
            return root;
        }

        static GameObject BuildObject(JsonObject json, Transform parent, List<(Component, JsonObject, GameObject)> entries)
        {
            var go = new GameObject((string)json["name"] ?? "GameObject");
            if (parent != null) go.transform.SetParent(parent, false);
            if (json["tag"] != null) go.tag = (string)json["tag"];
            if (json["layer"] != null) go.layer = LayerMask.NameToLayer((string)json["layer"]);
            if (json["active"] != null && !(bool)json["active"]) go.SetActive(false);
            if (json["position"] != null) go.transform.localPosition = (Vector3)Serializer.FromJson(json["position"], typeof(Vector3), null);
            if (json["rotation"] != null) go.transform.localRotation = (Quaternion)Serializer.FromJson(json["rotation"], typeof(Quaternion), null);
            var claimed = new HashSet<Component>();
            foreach (JsonObject data in (JsonArray)json["components"] ?? new JsonArray())
            {
                Type type = FindType((string)data["type"]);
                Component c = type == typeof(RectTransform) ? go.transform.MakeRect()
                    : go.components.FirstOrDefault(x => x.GetType() == type && !claimed.Contains(x)) ?? go.AddComponent(type);
                claimed.Add(c);
                entries.Add((c, data, go));
            }
            foreach (JsonObject child in (JsonArray)json["children"] ?? new JsonArray()) BuildObject(child, go.transform, entries);
            return go;
        }

        static readonly Dictionary<string, Type> types = new Dictionary<string, Type>();
        internal static Type FindType(string name)
        {
            lock (types)
            {
                if (types.TryGetValue(name, out var t)) return t;
                var all = AppDomain.CurrentDomain.GetAssemblies()
                    .Where(a => System.Runtime.Loader.AssemblyLoadContext.GetLoadContext(a) == System.Runtime.Loader.AssemblyLoadContext.GetLoadContext(typeof(Cloner).Assembly))
                    .SelectMany(a => { try { return a.GetTypes(); } catch { return new Type[0]; } })
                    .Where(x => typeof(Component).IsAssignableFrom(x) && (x.FullName == name || x.Name == name)).ToList();
                t = all.FirstOrDefault(x => x.FullName == name) ?? all.FirstOrDefault()
                    ?? throw new ArgumentException("Unknown component type " + name);
                return types[name] = t;
            }
        }

        /// <summary>"@path/in/tree" names an object below the component's own object, or else below the root
        /// ("@path:Type" one of its components, "@" the object itself); a JSON object gives a blank asset with
        /// those values; "res:path" loads an asset from Resources.</summary>
        static object ResolveReference(GameObject root, GameObject self, JsonNode node, Type type)
        {
            if (node is JsonObject data)
            {
                var asset = Serializer.BlankAsset(type);
                foreach (var kv in data) Serializer.SetMember(asset, kv.Key, kv.Value, (n, t) => ResolveReference(root, self, n, t));
                return asset;
            }
            string text = (string)node;
            if (text.StartsWith("res:")) return Resources.Load(text.Substring(4), type);
            if (!text.StartsWith("@")) throw new ArgumentException("Not a reference: " + text);
            string path = text.Substring(1);
            int colon = path.IndexOf(':');
            if (colon >= 0) { type = FindType(path.Substring(colon + 1)); path = path.Substring(0, colon); }
            Transform target = path == "" ? self.transform : self.transform.Find(path) ?? root.transform.Find(path)
                ?? throw new ArgumentException("No object at " + text + " in " + root.name);
            if (type == typeof(GameObject) || type == typeof(Object)) return target.gameObject;
            return target.gameObject.components.FirstOrDefault(c => c.GetType() == type) ?? target.gameObject.GetComponent(type)
                ?? throw new ArgumentException(text + " has no " + type.Name);
        }
    }

    /// <summary>Builds the objects a scene would hold, from the same JSON form as a prefab.</summary>
    public static class SceneBuilder
    {
        public static GameObject Build(string json) => Cloner.Build((JsonObject)JsonNode.Parse(json), false);
    }

    public class TextAsset : Object
    {
        readonly byte[] data;
        public TextAsset(string text) { data = System.Text.Encoding.UTF8.GetBytes(text); }
        internal TextAsset(byte[] bytes) { data = bytes; }
        public string text => System.Text.Encoding.UTF8.GetString(data);
        public byte[] bytes => data;
    }

    public static class Resources
    {
        static readonly Dictionary<(string, Type), Object> cache = new Dictionary<(string, Type), Object>();
        static readonly string root = Path.Combine(AppContext.BaseDirectory, "Resources");

        public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));

        public static Object Load(string path, Type type)
        {
            lock (cache)
            {
                if (cache.TryGetValue((path, type), out var hit) && hit) return hit;
                var loaded = LoadFile(path, type);
                if (loaded != null) cache[(path, type)] = loaded;
                return loaded;
            }
        }

        static Object LoadFile(string path, Type type)
        {
            string dir = Path.Combine(root, Path.GetDirectoryName(path) ?? "");
            string file = Path.GetFileName(path);
            if (!Directory.Exists(dir)) return null;
            var candidates = Directory.GetFiles(dir).Where(f => Path.GetFileNameWithoutExtension(f) == file).ToList();
            string Pick(Func<string, bool> which) => candidates.FirstOrDefault(which);
            string name = file;

            if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type) || type == typeof(Object))
            {
                string prefab = Pick(f => f.EndsWith(".prefab"));
                if (prefab != null)
                {
                    var go = (GameObject)Load(path, typeof(PrefabAsset));
                    return type == typeof(GameObject) || type == typeof(Object) ? go : go.GetComponent(type);
                }
                if (type != typeof(Object)) return null;
            }
            if (type == typeof(PrefabAsset))
            {
                // A prefab variant, {"variant": "path"}, is built from the prefab it is based on.
                var json = (JsonObject)JsonNode.Parse(File.ReadAllText(Pick(f => f.EndsWith(".prefab"))));
                if (json["variant"] != null) json = (JsonObject)JsonNode.Parse(File.ReadAllText(Path.Combine(root, (string)json["variant"] + ".prefab")));
                return Cloner.Build(json, true, name);
            }
            if (type == typeof(Texture2D) || type == typeof(Texture) || type == typeof(Sprite))
            {
                string png = Pick(f => f.EndsWith(".png"));
                if (png == null) return null;
                var tex = new Texture2D(1, 1) { name = name };
                tex.LoadImage(File.ReadAllBytes(png));
                return type == typeof(Sprite) ? Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f)) : (Object)tex;
            }
            if (type == typeof(TextAsset) || type == typeof(Object))
            {
                string text = Pick(f => !f.EndsWith(".prefab") && !f.EndsWith(".png"));
                return text == null ? null : new TextAsset(File.ReadAllBytes(text)) { name = name };
            }
            return null;
        }

        public static T[] LoadAll<T>(string path) where T : Object
        {
            string dir = Path.Combine(root, path);
            if (!Directory.Exists(dir)) return new T[0];
            return Directory.GetFiles(dir, "*", SearchOption.AllDirectories)
                .Select(f => Path.GetRelativePath(root, Path.Combine(Path.GetDirectoryName(f), Path.GetFileNameWithoutExtension(f))).Replace('\\', '/'))
                .Distinct().OrderBy(p => p)
                .Select(p => Load<T>(p)).Where(a => a != null).ToArray();
        }

        public static ResourceRequest LoadAsync<T>(string path) where T : Object =>
            new ResourceRequest { load = () => Load<T>(path) };

        /// <summary>Marks the cache key of a prefab's asset tree.</summary>
        sealed class PrefabAsset : Object { }
    }

    public static class JsonUtility
    {
        public static string ToJson(object obj) => obj == null ? "" : Write(obj).ToJsonString();

        static JsonNode Write(object value)
        {
            switch (value)
            {
                case null: return null;
                case string s: return JsonValue.Create(s);
                case bool b: return JsonValue.Create(b);
                case Enum e: return JsonValue.Create(Convert.ToInt64(e));
                case Object o: return new JsonObject { ["instanceID"] = o.GetInstanceID() };
                case System.Collections.IList list:
                    var arr = new JsonArray();
                    foreach (var item in list) arr.Add(Write(item));
                    return arr;
            }
            if (value.GetType().IsPrimitive) return JsonValue.Create(Convert.ToDouble(value));
            var obj = new JsonObject();
            foreach (var f in Serializer.Fields(value.GetType())) obj[f.Name] = Write(f.GetValue(value));
            return obj;
        }

        /// <summary>Throws on malformed JSON; empty text gives null.</summary>
        public static T FromJson<T>(string json)
        {
            if (string.IsNullOrWhiteSpace(json)) return default;
            JsonNode node;
            try { node = JsonNode.Parse(json); }
            catch (JsonException e) { throw new ArgumentException("JSON parse error: " + e.Message); }
            if (!(node is JsonObject data)) throw new ArgumentException("JSON must represent an object type.");
            var result = Serializer.New(typeof(T));
            var fields = Serializer.Fields(typeof(T)).ToDictionary(f => f.Name);
            foreach (var kv in data)
                if (fields.TryGetValue(kv.Key, out var f) && !typeof(Object).IsAssignableFrom(f.FieldType))
                    f.SetValue(result, Serializer.FromJson(kv.Value, f.FieldType, (n, t) => null));
            return (T)result;
        }
    }

    /// <summary>Preferences kept in memory and written to a file in persistentDataPath on Save.</summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, JsonNode> prefs;
        static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");

        static Dictionary<string, JsonNode> Prefs
        {
            get
            {
                if (prefs != null) return prefs;
                prefs = new Dictionary<string, JsonNode>();
                try
                {
                    if (File.Exists(FilePath))
                        foreach (var kv in (JsonObject)JsonNode.Parse(File.ReadAllText(FilePath)))
                            prefs[kv.Key] = kv.Value?.DeepClone();
                }
                catch (JsonException e) { Debug.LogWarning("Preferences unreadable, starting empty: " + e.Message); }
                return prefs;
            }
        }

        static T Get<T>(string key, string kind, T fallback) =>
            Prefs.TryGetValue(key, out var n) && (string)n["t"] == kind ? n["v"].GetValue<T>() : fallback;
        static void Set(string key, string kind, JsonNode value) => Prefs[key] = new JsonObject { ["t"] = kind, ["v"] = value };

        public static int GetInt(string key, int defaultValue = 0) => Get(key, "int", defaultValue);
        public static float GetFloat(string key, float defaultValue = 0f) => Get(key, "float", defaultValue);
        public static string GetString(string key, string defaultValue = "") => Get(key, "string", defaultValue);
        public static void SetInt(string key, int value) => Set(key, "int", value);
        public static void SetFloat(string key, float value) => Set(key, "float", value);
        public static void SetString(string key, string value) => Set(key, "string", value);
        public static bool HasKey(string key) => Prefs.ContainsKey(key);
        public static void DeleteKey(string key) => Prefs.Remove(key);

        /// <summary>
        /// Preferences reach the file only through this method in this stub; Unity also writes them
        /// when the application quits.
        /// </summary>
        public static void Save()
        {
            Directory.CreateDirectory(Application.persistentDataPath);
            var obj = new JsonObject();
            foreach (var kv in Prefs) obj[kv.Key] = kv.Value?.DeepClone();
            File.WriteAllText(FilePath, obj.ToJsonString());
        }
    }
}
