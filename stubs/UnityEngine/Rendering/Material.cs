// Stand-in for the Unity engine (not Unity's code): Shader, Material (named properties kept in
// dictionaries), Texture, Texture2D (pixels in memory; ReadPixels reads a blank screen),
// ImageConversion.EncodeToPNG (a real PNG), Sprite and UnityEngine.U2D.SpriteAtlas.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
    public sealed class Shader : Object
    {
        static readonly Dictionary<string, Shader> s_Shaders = new();
        // Any name gives a shader of that name (one object per name).
        public static Shader Find(string name)
        {
            if (name == null) return null;
            if (!s_Shaders.TryGetValue(name, out var s) || s == null) s_Shaders[name] = s = new Shader { name = name };
            return s;
        }
    }

    public class Material : Object
    {
        Dictionary<string, object> _values = new();

        public Material(Shader shader) { name = shader != null ? shader.name : ""; }
        // A copy with the same property values.
        public Material(Material source) { name = source.name; _values = new Dictionary<string, object>(source._values); }

        public void SetFloat(string name, float value) => _values[name] = value;
        public void SetVector(string name, Vector4 value) => _values[name] = value;
        public void SetColor(string name, Color value) => _values[name] = value;
        public void SetTexture(string name, Texture value) => _values[name] = value;
    }

    public class Texture : Object { }

    // Pixels held in memory, row 0 at the bottom as in Unity; a new texture is transparent black.
    public sealed class Texture2D : Texture
    {
        internal readonly Color[] pixels;
        internal readonly int width, height;

        public Texture2D(int width, int height)
        {
            if (width <= 0 || height <= 0) throw new ArgumentException("Texture2D size must be positive: " + width + "x" + height);
            this.width = width; this.height = height;
            pixels = new Color[width * height];
        }

        // Copies that area of the screen (nothing is drawn here: opaque black) to (destX, destY).
        public void ReadPixels(Rect source, int destX, int destY)
        {
            for (int j = 0; j < (int)source.height; j++)
                for (int i = 0; i < (int)source.width; i++)
                {
                    int x = destX + i, y = destY + j;
                    if (x >= 0 && y >= 0 && x < width && y < height) pixels[y * width + x] = new Color(0f, 0f, 0f, 1f);
                }
        }

        public void Apply() { }
    }

    public static class ImageConversion
    {
        // A PNG (8-bit RGBA, not interlaced) of the texture's pixels, top row first.
        public static byte[] EncodeToPNG(this Texture2D tex)
        {
            int w = tex.width, h = tex.height;
            var raw = new byte[(w * 4 + 1) * h];
            var px = tex.pixels;
            int k = 0;
            for (int row = 0; row < h; row++)
            {
                raw[k++] = 0; // filter: none
                int y = h - 1 - row;
                for (int x = 0; x < w; x++)
                {
                    var c = px[y * w + x];
                    raw[k++] = B(c.r); raw[k++] = B(c.g); raw[k++] = B(c.b); raw[k++] = B(c.a);
                }
            }
            byte[] idat;
            using (var ms = new MemoryStream())
            {
                using (var z = new ZLibStream(ms, CompressionLevel.Optimal, true)) z.Write(raw, 0, raw.Length);
                idat = ms.ToArray();
            }
            using var png = new MemoryStream();
            png.Write(new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A }, 0, 8);
            var ihdr = new byte[13];
            BE(ihdr, 0, (uint)w); BE(ihdr, 4, (uint)h);
            ihdr[8] = 8; ihdr[9] = 6; // 8-bit, RGBA
            Chunk(png, "IHDR", ihdr);
            Chunk(png, "IDAT", idat);
            Chunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        private static byte B(float v) => (byte)Math.Round(Math.Clamp(v, 0f, 1f) * 255f);

        private static void BE(byte[] b, int o, uint v) { b[o] = (byte)(v >> 24); b[o + 1] = (byte)(v >> 16); b[o + 2] = (byte)(v >> 8); b[o + 3] = (byte)v; }

        private static void Chunk(Stream s, string type, byte[] data)
        {
            var head = new byte[8];
            BE(head, 0, (uint)data.Length);
            for (int i = 0; i < 4; i++) head[4 + i] = (byte)type[i];
            s.Write(head, 0, 8);
            s.Write(data, 0, data.Length);
            uint crc = Crc(Crc(0xFFFFFFFFu, head, 4, 4), data, 0, data.Length) ^ 0xFFFFFFFFu;
            var c = new byte[4];
            BE(c, 0, crc);
            s.Write(c, 0, 4);
        }

        private static uint[] s_Table;
        private static uint Crc(uint crc, byte[] b, int off, int len)
        {
            if (s_Table == null)
            {
                var t = new uint[256];
                for (uint n = 0; n < 256; n++)
                {
                    uint c = n;
                    for (int i = 0; i < 8; i++) c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
                    t[n] = c;
                }
                s_Table = t;
            }
            for (int i = off; i < off + len; i++) crc = s_Table[(crc ^ b[i]) & 0xFF] ^ (crc >> 8);
            return crc;
        }
    }

    public sealed class Sprite : Object
    {
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new Sprite { name = texture != null ? texture.name : "" };
    }
}

namespace UnityEngine.U2D
{
    // Sprites looked up by name, filled by the host with Add; an unknown name gives null.
    public class SpriteAtlas : Object
    {
        readonly List<Sprite> _sprites = new();
        public void Add(params Sprite[] sprites) => _sprites.AddRange(sprites);
        public Sprite GetSprite(string name) => _sprites.Find(s => s != null && s.name == name);
    }
}
