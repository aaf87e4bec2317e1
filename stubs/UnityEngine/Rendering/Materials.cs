// Stand-in for the Unity engine: Shader, Material, Texture, Texture2D, RenderTexture, Sprite,
// WebCamTexture and the texture enums. Materials hold names, colours and values; textures are
// blank placeholders of the right size that keep the pixels code sets.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;

namespace UnityEngine
{
    public enum TextureFormat { RGBA32 = 4, ARGB32 = 5 }
    public enum RenderTextureFormat { ARGB32 = 0 }
    public enum FilterMode { Point, Bilinear, Trilinear }

    public sealed class Shader : Object
    {
        static readonly Dictionary<string, Shader> shaders = new Dictionary<string, Shader>();
        static readonly Dictionary<string, int> ids = new Dictionary<string, int>();
        Shader(string name) { this.name = name; }
        // Every shader name is found: the stand-in has no shader files to miss.
        public static Shader Find(string name)
        {
            if (name == null) return null;
            // Unity returns null for a shader it cannot find. Here an unknown name makes a new
            // shader, and the same name always gives back the same object.
            if (!shaders.TryGetValue(name, out Shader s)) shaders[name] = s = new Shader(name);
            return s;
        }
        public static int PropertyToID(string name)
        {
            if (!ids.TryGetValue(name, out int id)) ids[name] = id = ids.Count;
            return id;
        }
    }

    public class Material : Object
    {
        Dictionary<string, Color> colors = new Dictionary<string, Color>();
        Dictionary<string, float> floats = new Dictionary<string, float>();
        Dictionary<string, Texture> textures = new Dictionary<string, Texture>();

        public Material(Shader shader) { this.shader = shader; name = shader != null ? shader.name : ""; }
        public Material(Material source)
        {
            if (source == null) throw new ArgumentNullException(nameof(source));
            name = source.name;
            CopyFrom(source);
        }
        public Shader shader { get; set; }
        public int renderQueue { get; set; } = 2000;
        public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
        public Texture mainTexture { get => textures.TryGetValue("_MainTex", out Texture t) ? t : null; set => SetTexture("_MainTex", value); }
        public Vector2 mainTextureScale { get; set; } = Vector2.one;

        public void SetColor(string name, Color value) => colors[name] = value;
        // An unset colour reads white, the default of the engine's colour properties.
        public Color GetColor(string name) => colors.TryGetValue(name, out Color c) ? c : Color.white;
        public void SetFloat(string name, float value) => floats[name] = value;
        public void SetInt(string name, int value) => floats[name] = value;
        public void SetTexture(string name, Texture value) => textures[name] = value;
        // Nothing is drawn: the pass is always ready.
        public bool SetPass(int pass) => true;

        void CopyFrom(Material source)
        {
            shader = source.shader;
            renderQueue = source.renderQueue;
            mainTextureScale = source.mainTextureScale;
            colors = new Dictionary<string, Color>(source.colors);
            floats = new Dictionary<string, float>(source.floats);
            textures = new Dictionary<string, Texture>(source.textures);
        }
        internal override Object CloneAsset()
        {
            Material m = (Material)base.CloneAsset();
            m.CopyFrom(this);
            return m;
        }
    }

    public class Texture : Object
    {
        public int width { get; internal set; }
        public int height { get; internal set; }
        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
    }

    public sealed class Texture2D : Texture
    {
        Color[] pixels;

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            if (width <= 0 || height <= 0) throw new ArgumentException("Texture dimensions must be positive: " + width + "x" + height);
            Reinitialize(width, height);
        }
        void Reinitialize(int w, int h) { width = w; height = h; pixels = new Color[w * h]; }

        static Texture2D white;
        public static Texture2D whiteTexture
        {
            get
            {
                if (white == null) { white = new Texture2D(4, 4) { name = "UnityWhite" }; white.SetPixels(Enumerable.Repeat(Color.white, 16).ToArray()); }
                return white;
            }
        }

        // Row 0 is the bottom row; coordinates outside wrap round (the engine's default Repeat mode).
        public Color GetPixel(int x, int y) => pixels[Wrap(y, height) * width + Wrap(x, width)];
        static int Wrap(int c, int size) { c %= size; return c < 0 ? c + size : c; }
        public void SetPixel(int x, int y, Color color)
        {
            // Coordinates outside the texture are dropped here. Unity wraps or clamps them by the
            // wrap mode, as GetPixel does.
            if (x < 0 || y < 0 || x >= width || y >= height) return;
            pixels[y * width + x] = color;
        }
        public void SetPixels(Color[] colors)
        {
            if (colors == null) throw new ArgumentNullException(nameof(colors));
            if (colors.Length < pixels.Length) throw new ArgumentException("Array size must be at least width*height");
            Array.Copy(colors, pixels, pixels.Length);
        }
        public void Apply() { }

        // Reads the size from a PNG or JPEG header; the pixels stay blank (white), as the stand-in
        // decodes no images. Data that is no image gives the engine's 8x8 error-texture size.
        public bool LoadImage(byte[] data)
        {
            if (data == null || data.Length == 0) throw new ArgumentNullException(nameof(data));
            if (!ImageFiles.Size(data, out int w, out int h)) { Reinitialize(8, 8); return false; }
            Reinitialize(w, h);
            for (int i = 0; i < pixels.Length; i++) pixels[i] = Color.white;
            return true;
        }
        public byte[] EncodeToPNG() => ImageFiles.Png(width, height, pixels);

        // Copies from the active render texture, or from the screen, which the stand-in never draws.
        public void ReadPixels(Rect source, int destX, int destY)
        {
            RenderTexture rt = RenderTexture.active;
            for (int j = 0; j < (int)source.height; j++)
                for (int i = 0; i < (int)source.width; i++)
                {
                    int sx = (int)source.x + i, sy = (int)source.y + j;
                    SetPixel(destX + i, destY + j, rt != null ? rt.Read(sx, sy) : Color.black);
                }
        }
    }

    public class RenderTexture : Texture
    {
        internal Color fill = Color.clear;
        public RenderTexture(int width, int height, int depth, RenderTextureFormat format) { this.width = width; this.height = height; }
        public static RenderTexture active { get; set; }
        public bool enableRandomWrite { get; set; }
        public bool Create() => true;
        public void Release() { }
        // Nothing renders into it: it holds the colour it was last cleared to (GL.Clear).
        internal Color Read(int x, int y) => x >= 0 && y >= 0 && x < width && y < height ? fill : Color.clear;
    }

    // The UI's images name it; nothing here makes one.
    public sealed class Sprite : Object { }

    public struct WebCamDevice
    {
        public string name { get; internal set; }
    }

    // The player has one plain camera device: it delivers the requested size and sees nothing
    // (black frames once it plays).
    public sealed class WebCamTexture : Texture
    {
        /// <summary>
        /// width and height are the requested size from the start. Unity reports 16x16 until the
        /// first frame arrives, and the device may not honour the request.
        /// </summary>
        public WebCamTexture(string deviceName, int requestedWidth, int requestedHeight) { width = requestedWidth; height = requestedHeight; }
        public static WebCamDevice[] devices => new[] { new WebCamDevice { name = "Stand-in camera" } };
        public bool isPlaying { get; private set; }
        public bool videoVerticallyMirrored => false;
        public int videoRotationAngle => 0;
        public void Play() { isPlaying = true; }
        public Color[] GetPixels() => Enumerable.Repeat(isPlaying ? Color.black : Color.clear, width * height).ToArray();
    }

    // Image files for the stand-in: the size in a PNG or JPEG header, and a plain PNG writer.
    internal static class ImageFiles
    {
        public static bool Size(byte[] d, out int w, out int h)
        {
            w = h = 0;
            if (d.Length >= 24 && d[0] == 0x89 && d[1] == (byte)'P' && d[2] == (byte)'N' && d[3] == (byte)'G')
            {
                w = BigEndian(d, 16); h = BigEndian(d, 20);
                return w > 0 && h > 0;
            }
            if (d.Length >= 4 && d[0] == 0xFF && d[1] == 0xD8)
                for (int i = 2; i + 9 < d.Length;)
                {
                    if (d[i] != 0xFF) { i++; continue; }
                    byte marker = d[i + 1];
                    if (marker == 0xFF) { i++; continue; }
                    if (marker == 0xD8 || marker == 0x01 || (marker >= 0xD0 && marker <= 0xD7)) { i += 2; continue; }
                    int len = (d[i + 2] << 8) | d[i + 3];
                    if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC)
                    {
                        h = (d[i + 5] << 8) | d[i + 6]; w = (d[i + 7] << 8) | d[i + 8];
                        return w > 0 && h > 0;
                    }
                    i += 2 + len;
                }
            return false;
        }
        static int BigEndian(byte[] d, int at) => (d[at] << 24) | (d[at + 1] << 16) | (d[at + 2] << 8) | d[at + 3];

        // RGBA, 8 bits a channel, rows written top first (the engine's pixel row 0 is the bottom).
        public static byte[] Png(int w, int h, Color[] pixels)
        {
            var raw = new byte[h * (w * 4 + 1)];
            for (int y = 0; y < h; y++)
            {
                int row = (h - 1 - y) * (w * 4 + 1);
                for (int x = 0; x < w; x++)
                {
                    Color c = pixels != null && y * w + x < pixels.Length ? pixels[y * w + x] : Color.clear;
                    int at = row + 1 + x * 4;
                    raw[at] = Byte(c.r); raw[at + 1] = Byte(c.g); raw[at + 2] = Byte(c.b); raw[at + 3] = Byte(c.a);
                }
            }
            var zlib = new MemoryStream();
            zlib.WriteByte(0x78); zlib.WriteByte(0x01);
            using (var deflate = new DeflateStream(zlib, CompressionMode.Compress, true)) deflate.Write(raw, 0, raw.Length);
            uint a = 1, b = 0;
            foreach (byte x in raw) { a = (a + x) % 65521; b = (b + a) % 65521; }
            WriteBig(zlib, (b << 16) | a);
            var png = new MemoryStream();
            png.Write(new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A }, 0, 8);
            var ihdr = new MemoryStream();
            WriteBig(ihdr, (uint)w); WriteBig(ihdr, (uint)h);
            ihdr.Write(new byte[] { 8, 6, 0, 0, 0 }, 0, 5);
            Chunk(png, "IHDR", ihdr.ToArray());
            Chunk(png, "IDAT", zlib.ToArray());
            Chunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }
        static byte Byte(float f) => (byte)Math.Round(Math.Max(0f, Math.Min(1f, f)) * 255f);
        static void WriteBig(Stream s, uint v) { s.WriteByte((byte)(v >> 24)); s.WriteByte((byte)(v >> 16)); s.WriteByte((byte)(v >> 8)); s.WriteByte((byte)v); }
        static uint[] crcTable;
        static void Chunk(Stream s, string type, byte[] data)
        {
            if (crcTable == null)
            {
                crcTable = new uint[256];
                for (uint n = 0; n < 256; n++) { uint c = n; for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1; crcTable[n] = c; }
            }
            WriteBig(s, (uint)data.Length);
            byte[] t = System.Text.Encoding.ASCII.GetBytes(type);
            s.Write(t, 0, 4); s.Write(data, 0, data.Length);
            uint crc = 0xFFFFFFFFu;
            foreach (byte x in t.Concat(data)) crc = crcTable[(crc ^ x) & 0xFF] ^ (crc >> 8);
            WriteBig(s, crc ^ 0xFFFFFFFFu);
        }
    }
}
