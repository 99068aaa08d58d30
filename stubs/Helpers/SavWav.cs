// Stand-in for the SavWav helper script the recorder and the export call (an outside helper, not
// part of this project): writes 16-bit PCM WAV files.
using System.IO;
using System.Text;
using UnityEngine;

public static class SavWav
{
    /// <summary>Saves the clip as 16-bit WAV; adds ".wav" when the name lacks it and makes the folder.</summary>
    public static bool Save(string filename, AudioClip clip)
    {
        if (!filename.ToLowerInvariant().EndsWith(".wav")) filename += ".wav";
        string folder = Path.GetDirectoryName(filename);
        if (!string.IsNullOrEmpty(folder)) Directory.CreateDirectory(folder);

        var samples = new float[clip.samples * clip.channels];
        clip.GetData(samples, 0);
        var pcm = new byte[samples.Length * 2];
        for (int i = 0; i < samples.Length; i++)
        {
            short s = (short)(Mathf.Clamp(samples[i], -1f, 1f) * short.MaxValue);
            pcm[i * 2] = (byte)(s & 0xff);
            pcm[i * 2 + 1] = (byte)((s >> 8) & 0xff);
        }
        using (var stream = new FileStream(filename, FileMode.Create))
            Save(stream, clip.frequency, clip.channels, pcm);
        return true;
    }

    /// <summary>Writes the RIFF header for 16-bit PCM, then the samples.</summary>
    public static void Save(Stream stream, int sampleRate, int channels, byte[] pcm16)
    {
        var w = new BinaryWriter(stream, Encoding.ASCII, true);
        w.Write(Encoding.ASCII.GetBytes("RIFF"));
        w.Write(36 + pcm16.Length);
        w.Write(Encoding.ASCII.GetBytes("WAVE"));
        w.Write(Encoding.ASCII.GetBytes("fmt "));
        w.Write(16);
        w.Write((short)1);
        w.Write((short)channels);
        w.Write(sampleRate);
        w.Write(sampleRate * channels * 2);
        w.Write((short)(channels * 2));
        w.Write((short)16);
        w.Write(Encoding.ASCII.GetBytes("data"));
        w.Write(pcm16.Length);
        w.Write(pcm16);
        w.Flush();
    }
}
