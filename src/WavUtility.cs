using System.IO;
using System.Text;
using UnityEngine;

/// <summary>
/// Encodes a clip as a 16-bit PCM WAV file: a 44-byte RIFF/WAVE header, then the samples.
/// </summary>
public static class WavUtility
{
    public static byte[] FromAudioClip(AudioClip clip)
    {
        float[] samples = new float[clip.samples * clip.channels];
        clip.GetData(samples, 0);

        using (MemoryStream stream = new MemoryStream())
        using (BinaryWriter writer = new BinaryWriter(stream))
        {
            int dataSize = samples.Length * 2;
            writer.Write(Encoding.ASCII.GetBytes("RIFF"));
            writer.Write(36 + dataSize);
            writer.Write(Encoding.ASCII.GetBytes("WAVEfmt "));
            writer.Write(16);                                  // fmt chunk size
            writer.Write((short)1);                            // PCM
            writer.Write((short)clip.channels);
            writer.Write(clip.frequency);
            writer.Write(clip.frequency * clip.channels * 2);  // byte rate
            writer.Write((short)(clip.channels * 2));          // block align
            writer.Write((short)16);                           // bits per sample
            writer.Write(Encoding.ASCII.GetBytes("data"));
            writer.Write(dataSize);

            // Little-endian 16-bit, clamped to the range of a short.
            foreach (float sample in samples)
            {
                writer.Write((short)(Mathf.Clamp(sample, -1f, 1f) * short.MaxValue));
            }
            return stream.ToArray();
        }
    }
}
