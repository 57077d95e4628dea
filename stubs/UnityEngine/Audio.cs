// Stand-in for the Unity engine's audio: clips hold samples, a source plays a clip for its length in
// game time, and the microphone is a stand-in device that records a plain tone as game time passes.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum AudioType { UNKNOWN, WAV }

    public class AudioClip : Object
    {
        float[] data;

        public int samples { get; private set; }
        public int channels { get; private set; }
        public int frequency { get; private set; }
        public float length => (float)samples / frequency;

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
            new AudioClip { name = name, samples = lengthSamples, channels = channels, frequency = frequency, data = new float[lengthSamples * channels] };

        public bool GetData(float[] target, int offsetSamples)
        {
            Array.Copy(data, offsetSamples * channels, target, 0, Math.Min(target.Length, data.Length - offsetSamples * channels));
            return true;
        }

        public bool SetData(float[] source, int offsetSamples)
        {
            Array.Copy(source, 0, data, offsetSamples * channels, Math.Min(source.Length, data.Length - offsetSamples * channels));
            return true;
        }
    }

    public class AudioSource : Behaviour
    {
        bool playing, paused;
        float playedVolume = 1f;

        public AudioClip clip { get; set; }
        public bool loop { get; set; }
        /// <summary>
        /// Time can only be read here, whereas Unity's AudioSource.time can also be set by scripts
        /// to seek within the clip.
        /// </summary>
        public float time { get; private set; }
        public float volume { get => playedVolume; set => playedVolume = Mathf.Clamp01(value); }
        public bool isPlaying => playing && !paused;

        public void Play()
        {
            playing = clip != null;
            paused = false;
            time = 0f;
        }

        public void Pause() => paused = playing;
        public void UnPause() => paused = false;

        internal static void Advance(float deltaTime)
        {
            // Sources on inactive objects and disabled sources keep advancing here, whereas in
            // Unity disabling the source or its object stops playback.
            foreach (AudioSource source in Object.FindObjectsOfType<AudioSource>(true).Where(s => s.isPlaying))
            {
                source.time += deltaTime;
                if (source.time < source.clip.length) continue;
                if (source.loop) source.time %= source.clip.length;
                else source.playing = false;
            }
        }
    }

    public static class Microphone
    {
        static readonly Dictionary<string, (AudioClip clip, bool loop, double position)> recordings = new Dictionary<string, (AudioClip, bool, double)>();

        /// <summary>One stand-in device unless MICROPHONE_DEVICES lists others; set empty, none.</summary>
        public static string[] devices { get; set; } = Environment.GetEnvironmentVariable("MICROPHONE_DEVICES") is string list
            ? list.Split(',', StringSplitOptions.RemoveEmptyEntries) : new[] { "Stand-in Microphone" };

        public static AudioClip Start(string deviceName, bool loop, int lengthSec, int frequency)
        {
            string device = Device(deviceName);
            if (!devices.Contains(device))
            {
                Debug.LogError("Microphone: no such device.");
                return null;
            }
            AudioClip clip = AudioClip.Create("Microphone", lengthSec * frequency, 1, frequency, false);
            recordings[device] = (clip, loop, 0);
            return clip;
        }

        public static int GetPosition(string deviceName) => recordings.TryGetValue(Device(deviceName), out var recording) ? (int)recording.position : 0;

        public static void End(string deviceName) => recordings.Remove(Device(deviceName));

        // A null name means the first device.
        static string Device(string deviceName) => deviceName ?? devices.FirstOrDefault() ?? "";

        // Fills each recording with a 440 Hz tone for the game time that passed; one that does not
        // loop stops at the end of its clip.
        internal static void Advance(float deltaTime)
        {
            foreach (string device in recordings.Keys.ToList())
            {
                var (clip, loop, position) = recordings[device];
                double end = position + deltaTime * clip.frequency;
                if (!loop) end = Math.Min(end, clip.samples);
                float[] tone = new float[1];
                for (int sample = (int)position; sample < (int)end; sample++)
                {
                    tone[0] = 0.5f * (float)Math.Sin(2 * Math.PI * 440 * sample / clip.frequency);
                    clip.SetData(tone, sample % clip.samples);
                }
                if (!loop && end >= clip.samples) recordings.Remove(device);
                else recordings[device] = (clip, loop, end % clip.samples);
            }
        }
    }
}
