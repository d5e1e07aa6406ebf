// Stand-in for the engine: textures with real pixels (PNG in and out), render textures, and a plain
// renderer: shaders are engine art and are not run, Graphics.Blit copies, cameras draw nothing.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Texture : Object
    {
        internal Color32[] pixels = new Color32[0];
        internal int w, h;

        public int width => w;
        public int height => h;
        public FilterMode filterMode { get; set; }
        public TextureWrapMode wrapMode { get; set; }
        public int anisoLevel { get; set; }
        public float mipMapBias { get; set; }

        internal void Allocate(int width, int height, Color32 fill)
        {
            w = Math.Max(width, 0); h = Math.Max(height, 0);
            pixels = Enumerable.Repeat(fill, w * h).ToArray();
        }

        /// <summary>Nearest-pixel copy of another texture's pixels, scaled to this size.</summary>
        internal void CopyFrom(Texture src)
        {
            if (src == null || src.w == 0 || src.h == 0) return;
            for (int y = 0; y < h; y++)
                for (int x = 0; x < w; x++)
                    pixels[y * w + x] = src.pixels[(y * src.h / h) * src.w + x * src.w / w];
        }
    }

    public class Texture2D : Texture
    {
        static Texture2D white;

        public Texture2D(int width, int height) { Allocate(width, height, new Color32(255, 255, 255, 255)); }
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) : this(width, height) { }

        public static Texture2D whiteTexture => white ?? (white = new Texture2D(4, 4) { name = "white" });

        /// <summary>
        /// Coordinates outside the texture are always clamped to the edge in this stub, whatever
        /// wrapMode says. Unity clamps or repeats them according to the wrap mode.
        /// </summary>
        public Color GetPixel(int x, int y) =>
            pixels[Mathf.Clamp(y, 0, h - 1) * w + Mathf.Clamp(x, 0, w - 1)];
        public Color[] GetPixels() => pixels.Select(p => (Color)p).ToArray();
        public Color32[] GetPixels32() => (Color32[])pixels.Clone();
        public void SetPixel(int x, int y, Color color) { if (x >= 0 && y >= 0 && x < w && y < h) pixels[y * w + x] = color; }
        public void SetPixels(Color[] colors) => pixels = colors.Select(c => (Color32)c).ToArray();
        public void SetPixels32(Color32[] colors) => pixels = (Color32[])colors.Clone();
        public void Apply() { }
        public void Apply(bool updateMipmaps) { }
        public bool Resize(int width, int height) { Allocate(width, height, default); return true; }
        public bool Resize(int width, int height, TextureFormat format, bool hasMipMap) => Resize(width, height);

        /// <summary>Reads from the active render texture into this texture at the given place.</summary>
        public void ReadPixels(Rect source, int destX, int destY)
        {
            var rt = RenderTexture.active;
            if (rt == null) return;
            for (int y = 0; y < (int)source.height; y++)
                for (int x = 0; x < (int)source.width; x++)
                {
                    int sx = (int)source.x + x, sy = (int)source.y + y, dx = destX + x, dy = destY + y;
                    if (sx < rt.w && sy < rt.h && dx < w && dy < h) pixels[dy * w + dx] = rt.pixels[sy * rt.w + sx];
                }
        }

        /// <summary>PNG rows run top-down, texture rows bottom-up.</summary>
        public byte[] EncodeToPNG()
        {
            var rgba = new byte[w * h * 4];
            for (int y = 0; y < h; y++)
                for (int x = 0; x < w; x++)
                {
                    var p = pixels[(h - 1 - y) * w + x];
                    int i = (y * w + x) * 4;
                    rgba[i] = p.r; rgba[i + 1] = p.g; rgba[i + 2] = p.b; rgba[i + 3] = p.a;
                }
            return BigGustave.PngBuilder.FromBgra32Pixels(rgba, w, h, true).Save();
        }

        /// <summary>Replaces size and pixels with the PNG's; false for data that is not a PNG.</summary>
        public bool LoadImage(byte[] data)
        {
            BigGustave.Png png;
            try { png = BigGustave.Png.Open(data, (BigGustave.IChunkVisitor)null); }
            catch (Exception) { return false; }
            Allocate(png.Width, png.Height, default);
            for (int y = 0; y < h; y++)
                for (int x = 0; x < w; x++)
                {
                    var p = png.GetPixel(x, h - 1 - y);
                    pixels[y * w + x] = new Color32(p.R, p.G, p.B, p.A);
                }
            return true;
        }
    }

    public class RenderTexture : Texture
    {
        bool created;
        static readonly List<RenderTexture> temporaries = new List<RenderTexture>();

        public RenderTexture(int width, int height, int depth) { Allocate(width, height, default); }
        public RenderTexture(int width, int height, int depth, RenderTextureFormat format) : this(width, height, depth) { }

        public static RenderTexture active { get; set; }
        public int antiAliasing { get; set; } = 1;
        public bool autoGenerateMips { get; set; }
        public bool useMipMap { get; set; }

        public bool Create() { created = true; return true; }
        public bool IsCreated() => created;
        public void Release() { created = false; }

        /// <summary>
        /// This stub always makes a new texture. Unity hands back a previously released temporary
        /// of matching size when one is in its pool.
        /// </summary>
        public static RenderTexture GetTemporary(int width, int height, int depthBuffer)
        {
            var rt = new RenderTexture(width, height, depthBuffer);
            rt.Create();
            temporaries.Add(rt);
            return rt;
        }
        public static void ReleaseTemporary(RenderTexture temp) => temporaries.Remove(temp);

        internal void MarkWritten() => created = true;
    }

    public static class Graphics
    {
        /// <summary>Copies the source into the destination; a material's shader is art and is not run.</summary>
        public static void Blit(Texture source, RenderTexture dest) => Blit(source, dest, null, -1);
        public static void Blit(Texture source, RenderTexture dest, Material mat) => Blit(source, dest, mat, -1);
        public static void Blit(Texture source, RenderTexture dest, Material mat, int pass)
        {
            if (dest == null) return;
            dest.CopyFrom(source);
            dest.MarkWritten();
            RenderTexture.active = dest;
        }
    }

    public class Shader : Object
    {
        /// <summary>
        /// Always returns a new shader with the given name. Unity returns null when no shader of
        /// that name is found.
        /// </summary>
        public static Shader Find(string name) => new Shader { name = name };
    }

    public class Material : Object
    {
        readonly Dictionary<string, object> properties = new Dictionary<string, object>();

        public Material(Shader shader) { this.shader = shader; }
        public Material(Material source)
        {
            shader = source.shader;
            foreach (var kv in source.properties) properties[kv.Key] = kv.Value;
        }
        Material() { }

        public Shader shader { get; set; }
        public Texture mainTexture { get => GetTexture("_MainTex"); set => SetTexture("_MainTex", value); }

        public void SetFloat(string name, float value) => properties[name] = value;
        public void SetInt(string name, int value) => properties[name] = value;
        public void SetColor(string name, Color value) => properties[name] = value;
        public void SetVector(string name, Vector4 value) => properties[name] = value;
        public void SetTexture(string name, Texture value) => properties[name] = value;
        /// <summary>
        /// A value stored by SetInt is kept as a boxed int here, so GetFloat gives 0 for it. In
        /// Unity, SetInt sets a float property that GetFloat reads back.
        /// </summary>
        public float GetFloat(string name) => properties.TryGetValue(name, out var v) && v is float f ? f : 0f;
        public Texture GetTexture(string name) => properties.TryGetValue(name, out var v) ? v as Texture : null;
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }

        /// <summary>
        /// The pivot is ignored in this stub, and so is pixelsPerUnit in the overload below. Unity
        /// keeps both on the sprite.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new Sprite { texture = texture, rect = rect };
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit) => Create(texture, rect, pivot);
    }

    public class Mesh : Object { }
    public class Font : Object { }

    public class MeshFilter : Component
    {
        public Mesh mesh { get; set; }
        public Mesh sharedMesh { get => mesh; set => mesh = value; }
    }

    public abstract class Renderer : Component
    {
        [SerializeField] bool m_Enabled = true;
        [SerializeField] Material m_Material;
        bool instanced;

        public bool enabled { get => m_Enabled; set => m_Enabled = value; }
        public Material sharedMaterial { get => m_Material; set { m_Material = value; instanced = false; } }

        /// <summary>The renderer's own copy of its material, made on first use, as the engine does.</summary>
        public Material material
        {
            get
            {
                if (!instanced) { m_Material = m_Material != null ? new Material(m_Material) : new Material(Shader.Find("Standard")); instanced = true; }
                return m_Material;
            }
            set { m_Material = value; instanced = true; }
        }
    }

    public class MeshRenderer : Renderer { }

    public class Light : Behaviour
    {
        public float intensity { get; set; } = 1f;
        public float range { get; set; } = 10f;
    }
}
