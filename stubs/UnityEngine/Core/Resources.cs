// Stand-in for Resources: prefabs the host registered by path first, then the files of the resources
// folder (a "Resources" folder beside the program, as Unity's Assets/Resources): images give
// Texture2D or Sprite, WAV gives an AudioClip with its samples, .bytes/.txt give a TextAsset, .json
// fills a ScriptableObject (its object references are resource paths), .mat gives a Material.
// Anything else, or a missing file, gives null.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    public static class Resources
    {
        static readonly Dictionary<string, Object> s_Cache = new Dictionary<string, Object>();

        public static string Root = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Resources");

        internal static void ClearCache() { s_Cache.Clear(); }

        public static Object Load(string path) { return Load(path, typeof(Object)); }
        public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }

        public static Object Load(string path, Type type)
        {
            GameObject prefab = Engine.FindPrefab(path);
            if (prefab != null) return type.IsAssignableFrom(typeof(GameObject)) ? prefab : null;
            string file = FindFile(path);
            return file == null ? null : LoadFile(file, type);
        }

        public static T[] LoadAll<T>(string path) where T : Object
        {
            string file = FindFile(path);
            // LoadAll never looks at the prefabs the host registered, unlike Load in this stub;
            // Unity returns the prefabs under the path as well.
            if (file != null) { var one = LoadFile(file, typeof(T)) as T; return one == null ? new T[0] : new[] { one }; }
            string dir = Path.Combine(Root, path);
            if (!Directory.Exists(dir)) return new T[0];
            return Directory.GetFiles(dir).OrderBy(f => f, StringComparer.Ordinal)
                .Select(f => LoadFile(f, typeof(T)) as T).Where(o => o != null).ToArray();
        }

        /// <summary>
        /// Nothing is unloaded, nothing is returned, and the load cache keeps every asset, where
        /// Unity's UnloadUnusedAssets returns an AsyncOperation and frees assets no longer
        /// referenced.
        /// </summary>
        public static void UnloadUnusedAssets() { }

        static string FindFile(string path)
        {
            string full = Path.Combine(Root, path);
            string dir = Path.GetDirectoryName(full);
            if (!Directory.Exists(dir)) return null;
            string name = Path.GetFileName(full);
            // When files of one name have different extensions, the first in ordinal order is
            // taken whatever the asked type; with icon.json and icon.png, Load<Texture2D>("icon")
            // picks icon.json and gives null, where Unity picks the asset that matches the type.
            return Directory.GetFiles(dir, name + ".*")
                .Where(f => Path.GetFileNameWithoutExtension(f) == name && !f.EndsWith(".meta"))
                .OrderBy(f => f, StringComparer.Ordinal).FirstOrDefault();
        }

        static Object LoadFile(string file, Type type)
        {
            string key = file + "|" + type.FullName;
            Object cached;
            if (s_Cache.TryGetValue(key, out cached)) return cached;
            Object asset = Read(file, type);
            if (asset != null)
            {
                asset.name = Path.GetFileNameWithoutExtension(file);
                if (!type.IsInstanceOfType(asset)) asset = null;
            }
            s_Cache[key] = asset;
            return asset;
        }

        static Object Read(string file, Type type)
        {
            string ext = Path.GetExtension(file).ToLowerInvariant();
            switch (ext)
            {
                case ".png":
                case ".jpg":
                case ".jpeg":
                    var tex = new Texture2D(2, 2);
                    tex.LoadImage(File.ReadAllBytes(file));
                    tex.name = Path.GetFileNameWithoutExtension(file);
                    if (typeof(Sprite).IsAssignableFrom(type)) return Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f));
                    return tex;
                case ".wav":
                    return Wav.Read(file);
                case ".bytes":
                case ".txt":
                    return new TextAsset(File.ReadAllBytes(file));
                case ".mat":
                    // A .mat file is read here as JSON, while Unity's material assets are YAML.
                    var mat = new Material((Shader)null);
                    string text = File.ReadAllText(file).Trim();
                    if (text.Length > 0) JsonConvert.PopulateObject(text, mat, UnityJson.Settings);
                    return mat;
                case ".json":
                    if (typeof(TextAsset).IsAssignableFrom(type)) return new TextAsset(File.ReadAllBytes(file));
                    // In Unity a .json file is only ever a TextAsset; filling a ScriptableObject
                    // from one is this stub's own asset format.
                    if (!typeof(ScriptableObject).IsAssignableFrom(type) || type.IsAbstract) return null;
                    var so = ScriptableObject.CreateInstance(type);
                    JsonConvert.PopulateObject(File.ReadAllText(file), so, UnityJson.Settings);
                    return so;
            }
            return null;
        }
    }

    /// <summary>Reads a PCM WAV file (8 or 16 bit) into an AudioClip.</summary>
    internal static class Wav
    {
        public static AudioClip Read(string file)
        {
            byte[] d = File.ReadAllBytes(file);
            int channels = 1, rate = 44100, bits = 16, pos = 12;
            while (pos + 8 <= d.Length)
            {
                string id = System.Text.Encoding.ASCII.GetString(d, pos, 4);
                int size = BitConverter.ToInt32(d, pos + 4);
                if (id == "fmt ")
                {
                    channels = BitConverter.ToInt16(d, pos + 10);
                    rate = BitConverter.ToInt32(d, pos + 12);
                    bits = BitConverter.ToInt16(d, pos + 22);
                }
                else if (id == "data")
                {
                    int bytesPer = bits / 8;
                    int count = Math.Min(size, d.Length - pos - 8) / bytesPer;
                    var samples = new float[count];
                    for (int i = 0; i < count; i++)
                    {
                        int o = pos + 8 + i * bytesPer;
                        samples[i] = bits == 16 ? BitConverter.ToInt16(d, o) / 32768f : (d[o] - 128) / 128f;
                    }
                    var clip = AudioClip.Create(System.IO.Path.GetFileNameWithoutExtension(file), count / channels, channels, rate, false);
                    clip.SetData(samples, 0);
                    return clip;
                }
                pos += 8 + size + (size & 1);
            }
            return null;
        }
    }

    /// <summary>Unity's serialization rules for JSON: public fields and [SerializeField] fields, no
    /// properties; a field holding a Unity object is written as the object's resource path.</summary>
    internal static class UnityJson
    {
        sealed class Resolver : DefaultContractResolver
        {
            protected override List<MemberInfo> GetSerializableMembers(Type objectType)
            {
                var list = new List<MemberInfo>();
                for (Type t = objectType; t != null && t != typeof(object) && t != typeof(Object); t = t.BaseType)
                {
                    list.AddRange(t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .Where(f => !f.IsNotSerialized && (f.IsPublic || f.IsDefined(typeof(SerializeField), false))
                            && !typeof(Delegate).IsAssignableFrom(f.FieldType)));
                }
                return list;
            }

            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                var p = base.CreateProperty(member, memberSerialization);
                p.Readable = true;
                p.Writable = true;
                return p;
            }

            /// <summary>Unity objects are objects even when they are IEnumerable (like a sound set).</summary>
            protected override JsonContract CreateContract(Type objectType)
            {
                return typeof(Object).IsAssignableFrom(objectType) ? CreateObjectContract(objectType) : base.CreateContract(objectType);
            }

            protected override JsonObjectContract CreateObjectContract(Type objectType)
            {
                var c = base.CreateObjectContract(objectType);
                if (c.DefaultCreator == null && !objectType.IsAbstract && objectType.GetConstructor(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public, null, Type.EmptyTypes, null) != null)
                {
                    c.DefaultCreator = () => Activator.CreateInstance(objectType, true);
                }
                return c;
            }
        }

        sealed class AssetReference : JsonConverter
        {
            public override bool CanConvert(Type t) { return typeof(Object).IsAssignableFrom(t); }
            public override object ReadJson(JsonReader r, Type t, object existing, JsonSerializer s)
            {
                if (r.TokenType == JsonToken.Null) return null;
                // A reference field is read back as a resource path through Resources.Load, where
                // Unity's JsonUtility stores such a field as an instance ID.
                return Resources.Load((string)r.Value, t);
            }
            public override void WriteJson(JsonWriter w, object value, JsonSerializer s)
            {
                w.WriteValue(value == null ? null : ((Object)value).name);
            }
        }

        public static readonly JsonSerializerSettings Settings = new JsonSerializerSettings
        {
            ContractResolver = new Resolver(),
            Converters = { new AssetReference() },
            ObjectCreationHandling = ObjectCreationHandling.Replace
        };
    }
}
