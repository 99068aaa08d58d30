// Stand-in for Unity's asset types that Resources hands out: TextAsset, AudioClip (samples from a
// WAV file or Create), Texture2D and Sprite (size only; no pixels are drawn). Part of the Unity
// stand-in (see README, "Stand-ins").
using System;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        readonly byte[] m_bytes;

        public TextAsset() : this("") { }

        public TextAsset(string text) { m_bytes = Encoding.UTF8.GetBytes(text); }

        internal TextAsset(byte[] bytes) { m_bytes = bytes; }

        public byte[] bytes => m_bytes;

        /// <summary>The text, without a UTF-8 byte order mark, as Unity gives it.</summary>
        public string text
        {
            get
            {
                int skip = m_bytes.Length >= 3 && m_bytes[0] == 0xEF && m_bytes[1] == 0xBB && m_bytes[2] == 0xBF ? 3 : 0;
                return Encoding.UTF8.GetString(m_bytes, skip, m_bytes.Length - skip);
            }
        }

        public override string ToString() => text;
    }

    public sealed partial class AudioClip : Object
    {
        internal float[] data = Array.Empty<float>();
        int m_channels = 1, m_frequency = 44100;

        public delegate void PCMReaderCallback(float[] data);
        public delegate void PCMSetPositionCallback(int position);

        public int channels => m_channels;
        public int frequency => m_frequency;
        public int samples => m_channels == 0 ? 0 : data.Length / m_channels;
        public float length => m_frequency == 0 ? 0 : samples / (float)m_frequency;

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
            Create(name, lengthSamples, channels, frequency, stream, null, null);

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream, PCMReaderCallback pcmreadercallback) =>
            Create(name, lengthSamples, channels, frequency, stream, pcmreadercallback, null);

        /// <summary>
        /// The stream flag and the position callback are ignored in this stub, and the reader
        /// callback fills the whole clip once at creation. For a streamed clip, Unity calls the
        /// reader again for each block it plays and calls the position callback when the play
        /// position moves.
        /// </summary>
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream,
            PCMReaderCallback pcmreadercallback, PCMSetPositionCallback pcmsetpositioncallback)
        {
            if (channels <= 0 || frequency <= 0 || lengthSamples < 0) throw new ArgumentException("Invalid clip format");
            var clip = new AudioClip { name = name, m_channels = channels, m_frequency = frequency, data = new float[lengthSamples * channels] };
            pcmreadercallback?.Invoke(clip.data);
            return clip;
        }

        /// <summary>Copies samples (interleaved) from offsetSamples on; wraps round the clip's end, as Unity does.</summary>
        public bool GetData(float[] buffer, int offsetSamples)
        {
            if (data.Length == 0) return false;
            int start = offsetSamples * m_channels;
            for (int i = 0; i < buffer.Length; i++) buffer[i] = data[(start + i) % data.Length];
            return true;
        }

        public bool SetData(float[] buffer, int offsetSamples)
        {
            if (data.Length == 0) return false;
            int start = offsetSamples * m_channels;
            for (int i = 0; i < buffer.Length; i++) data[(start + i) % data.Length] = buffer[i];
            return true;
        }

        /// <summary>Reads a RIFF/WAVE file: 8, 16, 24 or 32-bit PCM, or 32-bit float.</summary>
        internal static AudioClip FromWav(byte[] wav, string name)
        {
            using var r = new BinaryReader(new MemoryStream(wav));
            if (Encoding.ASCII.GetString(r.ReadBytes(4)) != "RIFF") return null;
            r.ReadInt32();
            if (Encoding.ASCII.GetString(r.ReadBytes(4)) != "WAVE") return null;
            int format = 1, channels = 1, rate = 44100, bits = 16;
            while (r.BaseStream.Position + 8 <= r.BaseStream.Length)
            {
                string id = Encoding.ASCII.GetString(r.ReadBytes(4));
                int size = r.ReadInt32();
                long next = r.BaseStream.Position + size + (size & 1);
                if (id == "fmt ")
                {
                    format = r.ReadInt16(); channels = r.ReadInt16(); rate = r.ReadInt32();
                    r.ReadInt32(); r.ReadInt16(); bits = r.ReadInt16();
                    if (format == -2 && size >= 26) { r.ReadInt16(); r.ReadInt16(); r.ReadInt32(); format = r.ReadInt16(); }
                }
                else if (id == "data")
                {
                    size = (int)Math.Min(size, r.BaseStream.Length - r.BaseStream.Position);
                    int bytesPer = bits / 8, count = size / bytesPer;
                    var samples = new float[count - count % channels];
                    for (int i = 0; i < samples.Length; i++)
                    {
                        if (format == 3 && bits == 32) samples[i] = r.ReadSingle();
                        else if (bits == 8) samples[i] = (r.ReadByte() - 128) / 128f;
                        else if (bits == 16) samples[i] = r.ReadInt16() / 32768f;
                        else if (bits == 24) { var b = r.ReadBytes(3); samples[i] = ((b[2] << 24 | b[1] << 16 | b[0] << 8) >> 8) / 8388608f; }
                        else samples[i] = r.ReadInt32() / 2147483648f;
                    }
                    return new AudioClip { name = name, m_channels = channels, m_frequency = rate, data = samples };
                }
                r.BaseStream.Position = next;
            }
            return null;
        }
    }

    public enum TextureFormat { Alpha8 = 1, RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }

    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
    }

    public sealed partial class Texture2D : Texture
    {
        public Texture2D() : this(2, 2) { }

        public Texture2D(int width, int height) { this.width = width; this.height = height; }

        /// <summary>
        /// The format and mipChain arguments are ignored in this stub and only the size is kept;
        /// Unity uses them to allocate the texture's pixel storage.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) : this(width, height) { }

        /// <summary>Takes the size from a PNG or JPEG header; no pixels are decoded.</summary>
        internal static bool ReadSize(byte[] data, out int w, out int h)
        {
            w = h = 0;
            if (data.Length >= 24 && data[0] == 0x89 && data[1] == (byte)'P' && data[2] == (byte)'N' && data[3] == (byte)'G')
            {
                w = data[16] << 24 | data[17] << 16 | data[18] << 8 | data[19];
                h = data[20] << 24 | data[21] << 16 | data[22] << 8 | data[23];
                return true;
            }
            if (data.Length >= 4 && data[0] == 0xFF && data[1] == 0xD8)
            {
                int i = 2;
                while (i + 9 < data.Length)
                {
                    if (data[i] != 0xFF) { i++; continue; }
                    byte marker = data[i + 1];
                    int len = data[i + 2] << 8 | data[i + 3];
                    if (marker >= 0xC0 && marker <= 0xC3)
                    {
                        h = data[i + 5] << 8 | data[i + 6];
                        w = data[i + 7] << 8 | data[i + 8];
                        return true;
                    }
                    i += 2 + len;
                }
            }
            return false;
        }
    }

    public sealed partial class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Vector2 pivot { get; private set; }
        public float pixelsPerUnit { get; private set; } = 100f;
        public Bounds bounds => new Bounds(
            new Vector3((rect.width / 2f - pivot.x) / pixelsPerUnit, (rect.height / 2f - pivot.y) / pixelsPerUnit, 0),
            new Vector3(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit, 0));

        public Sprite() : this(new Texture2D(2, 2)) { }

        Sprite(Texture2D tex) { texture = tex; rect = new Rect(0, 0, tex.width, tex.height); pivot = rect.size / 2f; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => Create(texture, rect, pivot, 100f);

        /// <summary>Pivot is given 0..1 across the rect, as in Unity; the sprite keeps it in pixels.</summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit) =>
            new Sprite(texture) { rect = rect, pivot = Vector2.Scale(pivot, rect.size), pixelsPerUnit = pixelsPerUnit, name = texture.name };
    }
}

namespace UnityEngine
{
    public static class ImageConversion
    {
        /// <summary>Takes the image's size from its PNG or JPEG header; false for data that is neither.</summary>
        public static bool LoadImage(this Texture2D tex, byte[] data)
        {
            if (!Texture2D.ReadSize(data, out int w, out int h)) return false;
            tex.width = w;
            tex.height = h;
            return true;
        }
    }
}
