// Stand-in for the Unity engine: Texture, Texture2D (keeps PNG bytes, reads the size from the PNG
// header), RenderTexture and Sprite; nothing is drawn.
using System;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
    public class Texture : Object
    {
        [SerializeField] internal int m_Width;
        [SerializeField] internal int m_Height;

        public int width => m_Width;
        public int height => m_Height;
    }

    public sealed class Texture2D : Texture
    {
        byte[] png;

        public Texture2D(int width, int height) { m_Width = width; m_Height = height; }
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) : this(width, height) { }

        /// <summary>Takes PNG data: the texture gets the image's size; false (texture unchanged) for other data.</summary>
        public bool LoadImage(byte[] data)
        {
            byte[] signature = { 137, 80, 78, 71, 13, 10, 26, 10 };
            if (data == null || data.Length < 24 || !data.AsSpan(0, 8).SequenceEqual(signature)) return false;
            m_Width = BigEndian(data, 16);
            m_Height = BigEndian(data, 20);
            png = (byte[])data.Clone();
            return true;
        }

        /// <summary>The PNG the texture was loaded from, else a white PNG of its size.</summary>
        public byte[] EncodeToPNG() => png != null ? (byte[])png.Clone() : WhitePng(Math.Max(1, m_Width), Math.Max(1, m_Height));

        static int BigEndian(byte[] b, int at) => (b[at] << 24) | (b[at + 1] << 16) | (b[at + 2] << 8) | b[at + 3];

        static byte[] WhitePng(int w, int h)
        {
            var raw = new byte[(w * 4 + 1) * h];
            for (int y = 0; y < h; y++)
                Array.Fill(raw, (byte)255, y * (w * 4 + 1) + 1, w * 4);   // filter byte 0, then RGBA
            var idat = new MemoryStream();
            using (var z = new ZLibStream(idat, CompressionLevel.Optimal, true)) z.Write(raw, 0, raw.Length);
            var ms = new MemoryStream();
            ms.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
            var ihdr = new byte[13];
            PutBigEndian(ihdr, 0, w);
            PutBigEndian(ihdr, 4, h);
            ihdr[8] = 8; ihdr[9] = 6;   // 8 bits, RGBA
            Chunk(ms, "IHDR", ihdr);
            Chunk(ms, "IDAT", idat.ToArray());
            Chunk(ms, "IEND", new byte[0]);
            return ms.ToArray();
        }

        static void Chunk(Stream s, string type, byte[] data)
        {
            var head = new byte[8];
            PutBigEndian(head, 0, data.Length);
            for (int i = 0; i < 4; i++) head[4 + i] = (byte)type[i];
            s.Write(head, 0, 8);
            s.Write(data, 0, data.Length);
            uint crc = 0xFFFFFFFF;
            for (int i = 4; i < 8 + data.Length; i++)
            {
                crc ^= i < 8 ? head[i] : data[i - 8];
                for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
            }
            var c = new byte[4];
            PutBigEndian(c, 0, (int)~crc);
            s.Write(c, 0, 4);
        }

        static void PutBigEndian(byte[] b, int at, int v)
        {
            b[at] = (byte)(v >> 24); b[at + 1] = (byte)(v >> 16); b[at + 2] = (byte)(v >> 8); b[at + 3] = (byte)v;
        }
    }

    public class RenderTexture : Texture
    {
        public RenderTexture(int width, int height, int depth, RenderTextureFormat format)
        {
            m_Width = width;
            m_Height = height;
        }

        public static RenderTexture active { get; set; }

        /// <summary>Frees the pixels (nothing is held here); the texture stays usable.</summary>
        public void Release() { }
    }

    public sealed class Sprite : Object
    {
        [SerializeField] Texture2D m_Texture;
        [SerializeField] Rect m_Rect;
        [SerializeField] Vector2 m_Pivot;

        Sprite() { }

        /// <summary>A sprite on that part of the texture; pivot given from 0 to 1 of the rect.</summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) =>
            new Sprite { m_Texture = texture, m_Rect = rect, m_Pivot = Vector2.Scale(pivot, rect.size) };

        public Texture2D texture => m_Texture;
        public Rect rect => m_Rect;
        /// <summary>In pixels from the rect's lower left corner.</summary>
        public Vector2 pivot => m_Pivot;
    }
}
