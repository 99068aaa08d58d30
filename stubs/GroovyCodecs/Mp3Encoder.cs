// Stand-in for GroovyCodecs.Mp3.Mp3Encoder (a LAME port): a small MP3 encoder of its own. It
// writes a valid MPEG Layer III stream (MPEG-1 at 32/44.1/48 kHz, MPEG-2 at 16/22.05/24 kHz;
// stereo or mono as the input; constant bit rate, no bit reservoir) that standard decoders read
// with the right sample rate, channel count and duration. The sound is crude: a polyphase
// filterbank and MDCT (long blocks), then each granule keeps only its strongest spectral lines,
// all at one level, coded with the count1 (quadruple) Huffman tables. Quality, channelMode and
// VBR are accepted and ignored. 16-bit PCM input only.
using System;
using System.Collections.Generic;
using GroovyCodecs.Types;

namespace GroovyCodecs.Mp3
{
    public class Mp3Encoder
    {
        static readonly int[] Mpeg1Bitrates = { 0, 32, 40, 48, 56, 64, 80, 96, 112, 128, 160, 192, 224, 256, 320 };
        static readonly int[] Mpeg2Bitrates = { 0, 8, 16, 24, 32, 40, 48, 56, 64, 80, 96, 112, 128, 144, 160 };
        static readonly int[] Mpeg1Rates = { 44100, 48000, 32000 };
        static readonly int[] Mpeg2Rates = { 22050, 24000, 16000 };

        // count1 table A (Huffman) and table B (4 bits, inverted), indexed by v*8+w*4+x*2+y.
        static readonly int[] QuadCodeA = { 1, 5, 4, 5, 6, 5, 4, 4, 7, 3, 6, 0, 7, 2, 3, 1 };
        static readonly int[] QuadLenA = { 1, 4, 4, 5, 4, 6, 5, 6, 4, 5, 5, 6, 5, 6, 6, 6 };

        static readonly double[] AliasCoefficients = { -0.6, -0.535, -0.33, -0.185, -0.095, -0.041, -0.0142, -0.0037 };
        static readonly double[] Cs = new double[8], Ca = new double[8];
        static readonly double[] AnalysisWindow = new double[512];
        static readonly double[,] Matrix = new double[32, 64];
        static readonly double[,] MdctTable = new double[18, 36];

        // Scale that brings the decoder's output back to the input's level (found by measurement).
        const double OutputScale = 2.07;

        readonly int sampleRate, channels, granules, bitrateIndex, rateIndex, bitrate;
        readonly bool mpeg1;
        readonly List<float>[] pending;
        readonly double[][] fifo;
        readonly double[][,] previous;
        long frameRemainder;
        int nextChannel;
        bool closed;

        static Mp3Encoder()
        {
            for (int i = 0; i < 8; i++)
            {
                double c = AliasCoefficients[i], root = Math.Sqrt(1 + c * c);
                Cs[i] = 1 / root;
                Ca[i] = c / root;
            }
            // Prototype low-pass of the 32-band filterbank: a windowed sinc cut at half a band
            // (pi/64), with the sign of every other 64-sample block flipped as the analysis
            // window carries it.
            double sum = 0;
            var prototype = new double[512];
            for (int n = 0; n < 512; n++)
            {
                double t = n - 255.5;
                double sinc = Math.Sin(Math.PI * t / 64) / (Math.PI * t / 64);
                double hann = 0.5 - 0.5 * Math.Cos(2 * Math.PI * (n + 0.5) / 512);
                prototype[n] = sinc * hann;
                sum += prototype[n];
            }
            for (int n = 0; n < 512; n++)
                AnalysisWindow[n] = prototype[n] / sum * ((n / 64) % 2 == 0 ? 1 : -1);
            for (int k = 0; k < 32; k++)
                for (int i = 0; i < 64; i++)
                    Matrix[k, i] = Math.Cos((2 * k + 1) * (i - 16) * Math.PI / 64);
            for (int k = 0; k < 18; k++)
                for (int n = 0; n < 36; n++)
                    MdctTable[k, n] = Math.Sin(Math.PI / 36 * (n + 0.5)) * Math.Cos(Math.PI / 72 * (2 * n + 1 + 18) * (2 * k + 1)) * 2.0 / 18;
        }

        public Mp3Encoder(AudioFormat format, int bitRate, int channelMode, int quality, bool VBR)
        {
            if (format == null) throw new ArgumentNullException(nameof(format));
            if (format.IsFloatingPoint || format.BitsPerSample != 16) throw new NotSupportedException("Mp3Encoder takes 16-bit PCM only.");
            if (format.Channels < 1 || format.Channels > 2) throw new NotSupportedException("Mp3Encoder takes 1 or 2 channels.");
            sampleRate = format.SampleRate;
            channels = format.Channels;
            rateIndex = Array.IndexOf(Mpeg1Rates, sampleRate);
            mpeg1 = rateIndex >= 0;
            if (!mpeg1) rateIndex = Array.IndexOf(Mpeg2Rates, sampleRate);
            if (rateIndex < 0) throw new NotSupportedException($"Mp3Encoder: sample rate {sampleRate} Hz is not an MPEG-1 or MPEG-2 rate.");
            granules = mpeg1 ? 2 : 1;
            var table = mpeg1 ? Mpeg1Bitrates : Mpeg2Bitrates;
            bitrateIndex = 1;
            for (int i = 1; i < table.Length; i++)
                if (Math.Abs(table[i] - bitRate) < Math.Abs(table[bitrateIndex] - bitRate)) bitrateIndex = i;
            bitrate = table[bitrateIndex];

            pending = new List<float>[channels];
            fifo = new double[channels][];
            previous = new double[channels][,];
            for (int ch = 0; ch < channels; ch++)
            {
                pending[ch] = new List<float>();
                fifo[ch] = new double[512];
                previous[ch] = new double[32, 18];
            }
        }

        int SamplesPerFrame => 576 * granules;

        /// <summary>
        /// Takes 16-bit little-endian interleaved PCM and writes the MP3 frames it completes to
        /// output (from index 0); returns the bytes written. Samples short of a frame wait for the
        /// next call.
        /// </summary>
        public int EncodeBuffer(byte[] input, int startIndex, int length, byte[] output)
        {
            if (closed) throw new ObjectDisposedException(nameof(Mp3Encoder));
            int count = length / 2;
            for (int i = 0; i < count; i++)
            {
                int at = startIndex + i * 2;
                short sample = (short)(input[at] | (input[at + 1] << 8));
                pending[nextChannel].Add(sample / 32768f);
                nextChannel = (nextChannel + 1) % channels;
            }

            int written = 0;
            while (pending[channels - 1].Count >= SamplesPerFrame)
            {
                byte[] frame = EncodeFrame();
                if (written + frame.Length > output.Length) throw new ArgumentException("The output buffer is too small for the encoded frames.", nameof(output));
                Buffer.BlockCopy(frame, 0, output, written, frame.Length);
                written += frame.Length;
            }
            return written;
        }

        /// <summary>
        /// Encodes the samples still waiting (padded with silence to a whole frame) into output
        /// (from index 0); returns the bytes written.
        /// </summary>
        public int EncodeFlush(byte[] output)
        {
            if (closed) throw new ObjectDisposedException(nameof(Mp3Encoder));
            if (pending[0].Count == 0) return 0;
            foreach (var p in pending) p.AddRange(new float[SamplesPerFrame - p.Count]);
            nextChannel = 0;
            byte[] frame = EncodeFrame();
            if (frame.Length > output.Length) throw new ArgumentException("The output buffer is too small for the encoded frames.", nameof(output));
            Buffer.BlockCopy(frame, 0, output, 0, frame.Length);
            return frame.Length;
        }

        public void Close()
        {
            closed = true;
            foreach (var p in pending) p.Clear();
        }

        byte[] EncodeFrame()
        {
            // Frame size in bytes, with the padding slot when the fractions add up to one.
            long numerator = (mpeg1 ? 144000L : 72000L) * bitrate;
            int frameBytes = (int)(numerator / sampleRate);
            frameRemainder += numerator % sampleRate;
            bool padding = false;
            if (frameRemainder >= sampleRate)
            {
                frameRemainder -= sampleRate;
                padding = true;
                frameBytes++;
            }
            int sideInfoBytes = mpeg1 ? (channels == 1 ? 17 : 32) : (channels == 1 ? 9 : 17);
            int mainBits = (frameBytes - 4 - sideInfoBytes) * 8;
            int budget = mainBits / (granules * channels);

            var coded = new Granule[granules, channels];
            for (int gr = 0; gr < granules; gr++)
                for (int ch = 0; ch < channels; ch++)
                {
                    var samples = pending[ch].GetRange(gr * 576, 576);
                    coded[gr, ch] = Quantize(Spectrum(ch, samples), budget);
                }
            foreach (var p in pending) p.RemoveRange(0, SamplesPerFrame);

            var bits = new BitWriter(frameBytes);
            // Header.
            bits.Write(0x7FF, 11);
            bits.Write(mpeg1 ? 3 : 2, 2);
            bits.Write(1, 2);                      // Layer III
            bits.Write(1, 1);                      // no CRC
            bits.Write(bitrateIndex, 4);
            bits.Write(rateIndex, 2);
            bits.Write(padding ? 1 : 0, 1);
            bits.Write(0, 1);                      // private
            bits.Write(channels == 1 ? 3 : 0, 2);  // mono or stereo
            bits.Write(0, 2);                      // mode extension
            bits.Write(0, 1);                      // copyright
            bits.Write(1, 1);                      // original
            bits.Write(0, 2);                      // emphasis

            // Side info: main data starts in this frame (no bit reservoir), no scale factors.
            if (mpeg1)
            {
                bits.Write(0, 9);
                bits.Write(0, channels == 1 ? 5 : 3);
                for (int ch = 0; ch < channels; ch++) bits.Write(0, 4);
            }
            else
            {
                bits.Write(0, 8);
                bits.Write(0, channels == 1 ? 1 : 2);
            }
            for (int gr = 0; gr < granules; gr++)
                for (int ch = 0; ch < channels; ch++)
                {
                    var g = coded[gr, ch];
                    bits.Write(g.Bits.Length, 12);     // part2_3_length
                    bits.Write(0, 9);                  // big_values
                    bits.Write(g.GlobalGain, 8);
                    bits.Write(0, mpeg1 ? 4 : 9);      // scalefac_compress
                    bits.Write(0, 1);                  // window_switching_flag
                    bits.Write(0, 15);                 // table_select x3
                    bits.Write(0, 4);                  // region0_count
                    bits.Write(0, 3);                  // region1_count
                    if (mpeg1) bits.Write(0, 1);       // preflag
                    bits.Write(0, 1);                  // scalefac_scale
                    bits.Write(g.TableB ? 1 : 0, 1);   // count1table_select
                }

            for (int gr = 0; gr < granules; gr++)
                for (int ch = 0; ch < channels; ch++)
                    bits.Append(coded[gr, ch].Bits);
            return bits.ToFrame();
        }

        /// <summary>576 spectral lines of one granule of one channel: filterbank, MDCT, alias reduction.</summary>
        double[] Spectrum(int ch, List<float> samples)
        {
            var x = fifo[ch];
            var subbands = new double[32, 18];
            var y = new double[64];
            for (int t = 0; t < 18; t++)
            {
                Array.Copy(x, 0, x, 32, 480);
                for (int i = 0; i < 32; i++) x[31 - i] = samples[t * 32 + i];
                for (int i = 0; i < 64; i++)
                {
                    double s = 0;
                    for (int j = 0; j < 8; j++) s += AnalysisWindow[i + 64 * j] * x[i + 64 * j];
                    y[i] = s;
                }
                for (int k = 0; k < 32; k++)
                {
                    double s = 0;
                    for (int i = 0; i < 64; i++) s += Matrix[k, i] * y[i];
                    // The decoder inverts every other sample of the odd bands; undo it here.
                    subbands[k, t] = (k & 1) == 1 && (t & 1) == 1 ? -s : s;
                }
            }

            var prev = previous[ch];
            var xr = new double[576];
            var block = new double[36];
            for (int sb = 0; sb < 32; sb++)
            {
                for (int n = 0; n < 18; n++)
                {
                    block[n] = prev[sb, n];
                    block[n + 18] = subbands[sb, n];
                    prev[sb, n] = subbands[sb, n];
                }
                for (int k = 0; k < 18; k++)
                {
                    double s = 0;
                    for (int n = 0; n < 36; n++) s += MdctTable[k, n] * block[n];
                    xr[sb * 18 + k] = s * OutputScale;
                }
            }
            // Alias reduction, the inverse of the decoder's butterflies.
            for (int sb = 1; sb < 32; sb++)
                for (int i = 0; i < 8; i++)
                {
                    int lo = sb * 18 - 1 - i, hi = sb * 18 + i;
                    double a = xr[lo], b = xr[hi];
                    xr[lo] = a * Cs[i] + b * Ca[i];
                    xr[hi] = b * Cs[i] - a * Ca[i];
                }
            return xr;
        }

        sealed class Granule
        {
            public int GlobalGain;
            public bool TableB;
            public BitWriter Bits;
        }

        /// <summary>
        /// Keeps the lines at or above a threshold as +-1 at one level (the mean of those kept) and
        /// codes them as quadruples, raising the threshold until the granule fits its share of bits.
        /// </summary>
        static Granule Quantize(double[] xr, int budget)
        {
            double max = 0;
            foreach (double v in xr) max = Math.Max(max, Math.Abs(v));
            var q = new int[576];
            if (max < 1e-7) return Code(q, 0);

            for (double threshold = max * 0.25; ; threshold *= 1.25)
            {
                double sum = 0;
                int kept = 0;
                for (int i = 0; i < 576; i++)
                {
                    double a = Math.Abs(xr[i]);
                    if (a >= threshold) { q[i] = xr[i] < 0 ? -1 : 1; sum += a; kept++; }
                    else q[i] = 0;
                }
                if (kept == 0) return Code(q, 0);
                double level = sum / kept;
                int gain = (int)Math.Round(210 + 4 * Math.Log(level, 2));
                if (gain < 0 || gain > 255)
                {
                    // Too quiet (or too loud) for the gain's range: silence, or clipped level.
                    if (gain < 0) { Array.Clear(q, 0, 576); return Code(q, 0); }
                    gain = 255;
                }
                var granule = Code(q, gain);
                if (granule.Bits.Length <= budget) return granule;
            }
        }

        static Granule Code(int[] q, int gain)
        {
            int last = -1;
            for (int i = 575; i >= 0; i--) if (q[i] != 0) { last = i; break; }
            int quads = last < 0 ? 0 : last / 4 + 1;

            int bitsA = 0, bitsB = 0;
            for (int n = 0; n < quads; n++)
            {
                int index = QuadIndex(q, n * 4, out int signs);
                bitsA += QuadLenA[index] + signs;
                bitsB += 4 + signs;
            }
            bool tableB = bitsB < bitsA;
            var bits = new BitWriter(0);
            for (int n = 0; n < quads; n++)
            {
                int index = QuadIndex(q, n * 4, out _);
                if (tableB) bits.Write(15 - index, 4);
                else bits.Write(QuadCodeA[index], QuadLenA[index]);
                for (int i = 0; i < 4; i++)
                    if (q[n * 4 + i] != 0) bits.Write(q[n * 4 + i] < 0 ? 1 : 0, 1);
            }
            return new Granule { GlobalGain = gain, TableB = tableB, Bits = bits };
        }

        static int QuadIndex(int[] q, int at, out int nonZero)
        {
            int index = 0;
            nonZero = 0;
            for (int i = 0; i < 4; i++)
            {
                index = index * 2 + (q[at + i] != 0 ? 1 : 0);
                if (q[at + i] != 0) nonZero++;
            }
            return index;
        }

        /// <summary>Bits, most significant first.</summary>
        sealed class BitWriter
        {
            readonly List<byte> bytes;
            int bitCount;

            readonly int frameSize;

            public BitWriter(int frameSize)
            {
                this.frameSize = frameSize;
                bytes = new List<byte>(frameSize);
            }

            public int Length => bitCount;

            public void Write(int value, int count)
            {
                for (int i = count - 1; i >= 0; i--) WriteBit((value >> i) & 1);
            }

            public void Append(BitWriter other)
            {
                for (int i = 0; i < other.bitCount; i++) WriteBit((other.bytes[i >> 3] >> (7 - (i & 7))) & 1);
            }

            void WriteBit(int bit)
            {
                if ((bitCount & 7) == 0) bytes.Add(0);
                if (bit != 0) bytes[bytes.Count - 1] |= (byte)(0x80 >> (bitCount & 7));
                bitCount++;
            }

            /// <summary>The bytes, zero-filled to the frame's size.</summary>
            public byte[] ToFrame()
            {
                var frame = new byte[Math.Max(frameSize, bytes.Count)];
                bytes.CopyTo(frame);
                return frame;
            }
        }
    }
}
