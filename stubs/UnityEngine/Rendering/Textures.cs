// Stand-in for UnityEngine's textures and Sprite (engine is absent): real pixel buffers, PNG load/encode; render textures hold their settings.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
    public enum TextureFormat { RGBA32 = 4, ARGB32 = 5, RGBAHalf = 17 }

    public enum RenderTextureFormat { ARGBHalf = 2, Default = 7, RHalf = 15 }

    public enum TextureWrapMode { Repeat = 0, Clamp = 1 }

    public enum FilterMode { Bilinear = 1, Trilinear = 2 }

    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
        public FilterMode filterMode = FilterMode.Bilinear;
        public TextureWrapMode wrapMode;
        public int anisoLevel = 1;
    }

    public sealed class Texture2D : Texture
    {
        private Color[] _pixels;

        public TextureFormat format { get; private set; }

        internal Texture2D() : this(1, 1) { }

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true, false) { }

        public Texture2D(int width, int height, TextureFormat format, bool mipmap, bool linear)
        {
            this.width = Math.Max(width, 1);
            this.height = Math.Max(height, 1);
            this.format = format;
            _pixels = new Color[this.width * this.height];
        }

        // Pixel (0, 0) is the bottom-left; outside coordinates wrap or clamp by wrapMode.
        public Color GetPixel(int x, int y)
        {
            if (wrapMode == TextureWrapMode.Clamp)
            {
                x = Mathf.Clamp(x, 0, width - 1);
                y = Mathf.Clamp(y, 0, height - 1);
            }
            else
            {
                x = ((x % width) + width) % width;
                y = ((y % height) + height) % height;
            }
            return _pixels[y * width + x];
        }

        public void SetPixel(int x, int y, Color color)
        {
            if (x >= 0 && y >= 0 && x < width && y < height) _pixels[y * width + x] = color;
        }

        // Row by row from the bottom.
        public Color[] GetPixels() { return (Color[])_pixels.Clone(); }

        /// <summary>
        /// Apply does nothing in this stub; Unity's Apply uploads changed pixels to the GPU, while
        /// here SetPixel already writes into the array that GetPixel and EncodeToPNG read.
        /// </summary>
        public void Apply() { }

        // Decodes a PNG and takes its size and pixels; false (texture unchanged) when the data is not a readable PNG.
        public bool LoadImage(byte[] data)
        {
            // Only PNG is read here; Unity's LoadImage also accepts JPG data, which this stub
            // turns down by returning false.
            int w, h;
            Color[] pixels;
            if (!Png.TryDecode(data, out w, out h, out pixels)) return false;
            width = w;
            height = h;
            _pixels = pixels;
            format = TextureFormat.RGBA32;
            return true;
        }

        public byte[] EncodeToPNG() { return Png.Encode(_pixels, width, height); }
    }

    public sealed class Texture3D : Texture
    {
        private Color[] _pixels;

        public int depth { get; private set; }

        public Texture3D(int width, int height, int depth, TextureFormat format, bool mipmap)
        {
            this.width = width;
            this.height = height;
            this.depth = depth;
            _pixels = new Color[width * height * depth];
        }

        public void SetPixels(Color[] colors)
        {
            if (colors == null || colors.Length != _pixels.Length) throw new ArgumentException("SetPixels needs width * height * depth colors");
            Array.Copy(colors, _pixels, colors.Length);
        }

        /// <summary>
        /// Empty like Texture2D.Apply; Unity uploads the voxels here, but this stub only keeps them
        /// in the array.
        /// </summary>
        public void Apply() { }
    }

    public class RenderTexture : Texture
    {
        private static readonly List<RenderTexture> _pool = new List<RenderTexture>();
        private bool _created;

        public static RenderTexture active { get; set; }

        public int depth;
        public RenderTextureFormat format;
        public bool useMipMap;

        public RenderTexture(int width, int height, int depth, RenderTextureFormat format = RenderTextureFormat.Default)
        {
            this.width = width;
            this.height = height;
            this.depth = depth;
            this.format = format;
        }

        /// <summary>
        /// Create only sets a flag in this stub; Unity's Create allocates the render texture on the
        /// GPU.
        /// </summary>
        public bool Create() { return _created = true; }
        public bool IsCreated() { return _created; }

        // Reuses a released texture of the same size and depth, as Unity's pool does.
        public static RenderTexture GetTemporary(int width, int height, int depthBuffer = 0)
        {
            // The match ignores format, so a released texture of another format can come back,
            // while Unity's pool also matches format. Released textures also stay in this static
            // list for the life of the process, whereas Unity destroys temporaries left unused for
            // a few frames.
            int index = _pool.FindIndex(t => t != null && t.width == width && t.height == height && t.depth == depthBuffer);
            if (index < 0) return new RenderTexture(width, height, depthBuffer);
            RenderTexture texture = _pool[index];
            _pool.RemoveAt(index);
            return texture;
        }

        public static void ReleaseTemporary(RenderTexture temp)
        {
            if (temp != null && !_pool.Contains(temp)) _pool.Add(temp);
        }
    }

    public sealed class Sprite : Object
    {
        internal Sprite() { }

        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Vector2 pivot { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            // The pivot is stored as given, relative to the rect, so pivot reads back that value;
            // Unity's Sprite.pivot reports it in pixels.
            return new Sprite { texture = texture, rect = rect, pivot = pivot };
        }
    }

    // PNG of 8-bit grey, grey+alpha, RGB or RGBA, not interlaced. Encodes RGBA with no row filters.
    internal static class Png
    {
        private static readonly byte[] Signature = { 137, 80, 78, 71, 13, 10, 26, 10 };
        private static uint[] _crcTable;

        public static byte[] Encode(Color[] pixels, int width, int height)
        {
            byte[] raw = new byte[height * (width * 4 + 1)];
            int at = 0;
            for (int row = height - 1; row >= 0; row--) // PNG rows run top-down
            {
                raw[at++] = 0;
                for (int x = 0; x < width; x++)
                {
                    Color c = pixels[row * width + x];
                    raw[at++] = ToByte(c.r);
                    raw[at++] = ToByte(c.g);
                    raw[at++] = ToByte(c.b);
                    raw[at++] = ToByte(c.a);
                }
            }
            MemoryStream compressed = new MemoryStream();
            using (ZLibStream z = new ZLibStream(compressed, CompressionLevel.Optimal, true)) z.Write(raw, 0, raw.Length);

            MemoryStream output = new MemoryStream();
            output.Write(Signature, 0, Signature.Length);
            byte[] header = new byte[13];
            PutInt(header, 0, width);
            PutInt(header, 4, height);
            header[8] = 8; // bit depth
            header[9] = 6; // RGBA
            WriteChunk(output, "IHDR", header);
            WriteChunk(output, "IDAT", compressed.ToArray());
            WriteChunk(output, "IEND", new byte[0]);
            return output.ToArray();
        }

        public static bool TryDecode(byte[] data, out int width, out int height, out Color[] pixels)
        {
            width = height = 0;
            pixels = null;
            if (data == null || data.Length < 8) return false;
            for (int i = 0; i < 8; i++) if (data[i] != Signature[i]) return false;

            int channels = 0;
            MemoryStream idat = new MemoryStream();
            for (int pos = 8; pos + 8 <= data.Length;)
            {
                int length = GetInt(data, pos);
                string type = System.Text.Encoding.ASCII.GetString(data, pos + 4, 4);
                int body = pos + 8;
                if (length < 0 || body + length > data.Length) return false;
                if (type == "IHDR")
                {
                    width = GetInt(data, body);
                    height = GetInt(data, body + 4);
                    byte bitDepth = data[body + 8], colorType = data[body + 9], interlace = data[body + 12];
                    channels = colorType == 0 ? 1 : colorType == 2 ? 3 : colorType == 4 ? 2 : colorType == 6 ? 4 : 0;
                    if (bitDepth != 8 || channels == 0 || interlace != 0 || width <= 0 || height <= 0) return false;
                }
                else if (type == "IDAT") idat.Write(data, body, length);
                else if (type == "IEND") break;
                pos = body + length + 4; // skip the CRC
            }
            if (channels == 0) return false;

            int stride = width * channels;
            byte[] raw = new byte[height * (stride + 1)];
            try
            {
                idat.Position = 0;
                using (ZLibStream z = new ZLibStream(idat, CompressionMode.Decompress))
                {
                    int read = 0, n;
                    while (read < raw.Length && (n = z.Read(raw, read, raw.Length - read)) > 0) read += n;
                    if (read < raw.Length) return false;
                }
            }
            catch (InvalidDataException)
            {
                return false;
            }

            byte[] previous = new byte[stride], current = new byte[stride];
            pixels = new Color[width * height];
            for (int row = 0; row < height; row++)
            {
                int start = row * (stride + 1);
                byte filter = raw[start];
                for (int i = 0; i < stride; i++)
                {
                    int a = i >= channels ? current[i - channels] : 0, b = previous[i], c = i >= channels ? previous[i - channels] : 0;
                    int value = raw[start + 1 + i];
                    switch (filter)
                    {
                        case 1: value += a; break;
                        case 2: value += b; break;
                        case 3: value += (a + b) / 2; break;
                        case 4: value += Paeth(a, b, c); break;
                    }
                    current[i] = (byte)value;
                }
                int y = height - 1 - row; // bottom-up like Unity
                for (int x = 0; x < width; x++)
                {
                    int p = x * channels;
                    float r, g, bl, al = 1f;
                    if (channels <= 2)
                    {
                        r = g = bl = current[p] / 255f;
                        if (channels == 2) al = current[p + 1] / 255f;
                    }
                    else
                    {
                        r = current[p] / 255f;
                        g = current[p + 1] / 255f;
                        bl = current[p + 2] / 255f;
                        if (channels == 4) al = current[p + 3] / 255f;
                    }
                    pixels[y * width + x] = new Color(r, g, bl, al);
                }
                byte[] swap = previous;
                previous = current;
                current = swap;
            }
            return true;
        }

        private static int Paeth(int a, int b, int c)
        {
            int p = a + b - c, pa = Math.Abs(p - a), pb = Math.Abs(p - b), pc = Math.Abs(p - c);
            return pa <= pb && pa <= pc ? a : pb <= pc ? b : c;
        }

        private static byte ToByte(float v)
        {
            return (byte)Math.Round(Math.Clamp(v, 0f, 1f) * 255f);
        }

        private static int GetInt(byte[] b, int at)
        {
            return (b[at] << 24) | (b[at + 1] << 16) | (b[at + 2] << 8) | b[at + 3];
        }

        private static void PutInt(byte[] b, int at, int value)
        {
            b[at] = (byte)(value >> 24);
            b[at + 1] = (byte)(value >> 16);
            b[at + 2] = (byte)(value >> 8);
            b[at + 3] = (byte)value;
        }

        private static void WriteChunk(Stream output, string type, byte[] body)
        {
            byte[] head = new byte[8];
            PutInt(head, 0, body.Length);
            for (int i = 0; i < 4; i++) head[4 + i] = (byte)type[i];
            output.Write(head, 0, 8);
            output.Write(body, 0, body.Length);
            uint crc = Crc(Crc(0xFFFFFFFFu, head, 4, 4), body, 0, body.Length) ^ 0xFFFFFFFFu;
            byte[] tail = new byte[4];
            PutInt(tail, 0, (int)crc);
            output.Write(tail, 0, 4);
        }

        private static uint Crc(uint crc, byte[] data, int offset, int count)
        {
            if (_crcTable == null)
            {
                uint[] table = new uint[256];
                for (uint n = 0; n < 256; n++)
                {
                    uint c = n;
                    for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
                    table[n] = c;
                }
                _crcTable = table;
            }
            for (int i = offset; i < offset + count; i++) crc = _crcTable[(crc ^ data[i]) & 0xFF] ^ (crc >> 8);
            return crc;
        }
    }
}
