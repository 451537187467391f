// Stand-in for Unity's rendering types. Nothing is drawn: textures know their size, materials keep the
// values set on them, the camera does real projection math, animators and particle systems keep
// their parameters.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TextureFormat { RGB24 }
    public enum LightType { Spot, Directional, Point }

    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
        public int GetNativeTextureID() { return GetInstanceID(); }
    }

    public sealed class Texture2D : Texture
    {
        /// <summary>The encoded image last loaded, kept as it came.</summary>
        public byte[] EncodedBytes { get; private set; }

        public Texture2D(int width, int height) { this.width = width; this.height = height; }
        /// <summary>
        /// The format and mip-chain flag are dropped here; Unity creates the texture in that
        /// format, with mipmaps when the flag is true.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat format, bool mipChain) : this(width, height) { }

        /// <summary>Takes the size from a PNG or JPEG header; false (texture unchanged) for other data.</summary>
        public bool LoadImage(byte[] data)
        {
            int w, h;
            if (!ImageHeader.TryGetSize(data, out w, out h)) return false;
            width = w;
            height = h;
            EncodedBytes = data;
            return true;
        }

        /// <summary>
        /// Nothing is uploaded or read here; in Unity, Apply sends the pixels to the GPU and
        /// ReadPixels copies them from the active render target.
        /// </summary>
        public void Apply() { }
        public void Apply(bool updateMipmaps) { }
        public void ReadPixels(Rect source, int destX, int destY) { }
    }

    internal static class ImageHeader
    {
        public static bool TryGetSize(byte[] d, out int w, out int h)
        {
            w = h = 0;
            if (d == null || d.Length < 24) return false;
            if (d[0] == 0x89 && d[1] == 'P' && d[2] == 'N' && d[3] == 'G')
            {
                w = (d[16] << 24) | (d[17] << 16) | (d[18] << 8) | d[19];
                h = (d[20] << 24) | (d[21] << 16) | (d[22] << 8) | d[23];
                return true;
            }
            if (d[0] != 0xFF || d[1] != 0xD8) return false;
            int i = 2;
            while (i + 9 < d.Length)
            {
                if (d[i] != 0xFF) { i++; continue; }
                byte marker = d[i + 1];
                if (marker == 0xFF) { i++; continue; }
                int len = (d[i + 2] << 8) | d[i + 3];
                bool sof = marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC;
                if (sof)
                {
                    h = (d[i + 5] << 8) | d[i + 6];
                    w = (d[i + 7] << 8) | d[i + 8];
                    return w > 0 && h > 0;
                }
                if (marker == 0xD9 || marker == 0xDA) return false;
                i += 2 + len;
            }
            return false;
        }
    }

    public sealed class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }

        /// <summary>
        /// The pivot is dropped here, where Unity keeps it on the sprite.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            return new Sprite { texture = texture, rect = rect, name = texture == null ? "" : texture.name };
        }
    }

    public sealed class Shader : Object
    {
        /// <summary>
        /// Every name gives a new shader here; Unity returns null for a shader it cannot find.
        /// </summary>
        public static Shader Find(string name) { return new Shader { name = name }; }
    }

    public class Material : Object
    {
        readonly Dictionary<string, object> m_Values = new Dictionary<string, object>();

        public Material(Shader shader) { this.shader = shader; }
        public Material(Material source)
        {
            shader = source.shader;
            foreach (var kv in source.m_Values) m_Values[kv.Key] = kv.Value;
            name = source.name;
        }
        Material() { }

        public Shader shader { get; set; }
        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
        public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }

        T Get<T>(string key) { object v; return m_Values.TryGetValue(key, out v) ? (T)v : default(T); }
        public void SetFloat(string name, float value) { m_Values[name] = value; }
        public float GetFloat(string name) { return Get<float>(name); }
        public void SetColor(string name, Color value) { m_Values[name] = value; }
        public Color GetColor(string name) { return Get<Color>(name); }
        public void SetTexture(string name, Texture value) { m_Values[name] = value; }
        public Texture GetTexture(string name) { return Get<Texture>(name); }
        public void SetTextureOffset(string name, Vector2 value) { m_Values[name + "_ST_Offset"] = value; }
    }

    public class TextAsset : Object
    {
        readonly byte[] m_Bytes;
        public TextAsset() : this(new byte[0]) { }
        public TextAsset(string text) : this(System.Text.Encoding.UTF8.GetBytes(text)) { }
        internal TextAsset(byte[] bytes) { m_Bytes = bytes; }
        public byte[] bytes { get { return m_Bytes; } }
        public string text { get { return System.Text.Encoding.UTF8.GetString(m_Bytes); } }
    }

    public struct Bounds
    {
        public Vector3 center, size;
        public Bounds(Vector3 center, Vector3 size) { this.center = center; this.size = size; }
    }

    public sealed class Mesh : Object
    {
        public Vector3[] vertices = new Vector3[0];
        public Vector3[] normals = new Vector3[0];
        public Vector2[] uv = new Vector2[0];
        public int[] triangles = new int[0];
        public Bounds bounds;

        public void RecalculateNormals()
        {
            var n = new Vector3[vertices.Length];
            for (int i = 0; i + 2 < triangles.Length; i += 3)
            {
                Vector3 a = vertices[triangles[i]], b = vertices[triangles[i + 1]], c = vertices[triangles[i + 2]];
                Vector3 f = Vector3.Cross(b - a, c - a);
                for (int k = 0; k < 3; k++) n[triangles[i + k]] = n[triangles[i + k]] + f;
            }
            for (int i = 0; i < n.Length; i++) n[i] = n[i].normalized;
            normals = n;
        }

        public void RecalculateBounds()
        {
            if (vertices.Length == 0) { bounds = new Bounds(); return; }
            Vector3 min = vertices[0], max = vertices[0];
            foreach (var v in vertices)
            {
                min = new Vector3(Math.Min(min.x, v.x), Math.Min(min.y, v.y), Math.Min(min.z, v.z));
                max = new Vector3(Math.Max(max.x, v.x), Math.Max(max.y, v.y), Math.Max(max.z, v.z));
            }
            bounds = new Bounds((min + max) / 2f, max - min);
        }
    }

    public sealed class MeshFilter : Component
    {
        public Mesh sharedMesh;
        /// <summary>
        /// Returns the shared mesh itself here; Unity's mesh getter gives this filter its own copy
        /// of the shared mesh on first use.
        /// </summary>
        public Mesh mesh { get { return sharedMesh; } set { sharedMesh = value; } }
    }

    public class Renderer : Component
    {
        public Material sharedMaterial;
        public bool enabled = true;
        public string sortingLayerName = "Default";
        public int sortingOrder;

        /// <summary>
        /// Returns the shared material itself here, so a change reaches every renderer that shares
        /// it; Unity's material getter makes this renderer its own copy on first use.
        /// </summary>
        public Material material { get { return sharedMaterial; } set { sharedMaterial = value; } }
        public Material[] materials { get { return sharedMaterial == null ? new Material[0] : new[] { sharedMaterial }; } }
    }

    public sealed class MeshRenderer : Renderer { }
    public sealed class SpriteRenderer : Renderer { public Sprite sprite; public Color color = Color.white; }

    public sealed class Camera : Behaviour
    {
        public float fieldOfView = 60f;
        public float nearClipPlane = 0.3f;
        public float farClipPlane = 1000f;
        public int cullingMask = -1;
        public float depth;

        public static Camera main
        {
            get
            {
                foreach (Camera c in FindObjectsOfType<Camera>()) if (c.enabled && c.CompareTag("MainCamera")) return c;
                return null;
            }
        }

        public float aspect { get { return (float)Screen.width / Screen.height; } }

        /// <summary>Projection into clip space: Unity's camera looks down its +z axis.</summary>
        Matrix4x4 ViewProjection
        {
            get
            {
                Matrix4x4 view = Matrix4x4.TRS(Vector3.zero, Quaternion.identity, new Vector3(1, 1, -1)) * transform.worldToLocalMatrix;
                return Matrix4x4.Perspective(fieldOfView, aspect, nearClipPlane, farClipPlane) * view;
            }
        }

        public Vector3 WorldToViewportPoint(Vector3 p)
        {
            Vector4 c = ViewProjection.Multiply(new Vector4(p.x, p.y, p.z, 1));
            Vector3 local = transform.InverseTransformPoint(p);
            return new Vector3((c.x / c.w + 1f) / 2f, (c.y / c.w + 1f) / 2f, local.z);
        }

        public Vector3 ViewportToWorldPoint(Vector3 v)
        {
            // A point at distance v.z in front of the camera on the ray through the viewport point.
            float tan = (float)Math.Tan(fieldOfView * Math.PI / 360.0);
            Vector3 local = new Vector3((v.x * 2f - 1f) * tan * aspect * v.z, (v.y * 2f - 1f) * tan * v.z, v.z);
            return transform.TransformPoint(Vector3.Scale(local, InverseScale()));
        }

        Vector3 InverseScale()
        {
            Vector3 s = transform.lossyScale;
            return new Vector3(1f / s.x, 1f / s.y, 1f / s.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            return ViewportToWorldPoint(new Vector3(p.x / Screen.width, p.y / Screen.height, p.z));
        }
    }

    public sealed class Light : Behaviour
    {
        public LightType type = LightType.Point;
        public Color color = Color.white;
    }

    public sealed class Animator : Behaviour
    {
        readonly Dictionary<string, object> m_Parameters = new Dictionary<string, object>();
        public void SetBool(string name, bool value) { m_Parameters[name] = value; }
        public bool GetBool(string name) { object v; return m_Parameters.TryGetValue(name, out v) && (bool)v; }
        public void SetFloat(string name, float value) { m_Parameters[name] = value; }
        public float GetFloat(string name) { object v; return m_Parameters.TryGetValue(name, out v) ? (float)v : 0f; }
        /// <summary>
        /// Only recorded in the parameter table under "state" here; Unity moves the state machine
        /// into that state.
        /// </summary>
        public void Play(string stateName) { m_Parameters["state"] = stateName; }
    }

    public sealed class ParticleSystem : Component
    {
        bool m_Playing = true;
        float m_ExternalForces = 1f;

        public bool isPlaying { get { return m_Playing; } }
        public void Play() { m_Playing = true; }
        public void Stop() { m_Playing = false; }

        public ExternalForcesModule externalForces { get { return new ExternalForcesModule(this); } }

        /// <summary>Like Unity's modules: a handle whose setters write through to the system.</summary>
        public struct ExternalForcesModule
        {
            readonly ParticleSystem m_System;
            internal ExternalForcesModule(ParticleSystem ps) { m_System = ps; }
            public float multiplier { get { return m_System.m_ExternalForces; } set { m_System.m_ExternalForces = value; } }
        }
    }

    public class Collider2D : Behaviour { }

    public static class Physics2D
    {
        /// <summary>
        /// Always null here; Unity returns a collider that overlaps the point.
        /// </summary>
        public static Collider2D OverlapPoint(Vector2 point) { return null; }
    }

    public sealed class GUIStyleState { public Color textColor; }

    public sealed class GUIStyle
    {
        public int fontSize;
        public GUIStyleState normal = new GUIStyleState();
    }

    /// <summary>Immediate-mode GUI: nothing is shown, controls keep their values.</summary>
    public static class GUI
    {
        public static float HorizontalSlider(Rect position, float value, float leftValue, float rightValue) { return value; }
        public static void Label(Rect position, string text) { }
        public static void Label(Rect position, string text, GUIStyle style) { }
        /// <summary>
        /// Never reports a click here, and the slider hands back the value it is given; Unity's
        /// button returns true when it is clicked.
        /// </summary>
        public static bool Button(Rect position, string text) { return false; }
    }
}
