// Stand-in for Unity's AudioSource and AudioClip (no sound here): play state is kept and each PlayOneShot is recorded.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public bool loop;
        public float maxDistance = 500f;
        bool playing;
        bool paused;

        // The stand-in's own: every PlayOneShot on this source, in order (clip, volumeScale).
        public List<(AudioClip clip, float volumeScale)> playedOneShots { get; } = new List<(AudioClip clip, float volumeScale)>();

        // A clip never ends by itself here: playing lasts until Stop or Pause.
        public bool isPlaying { get { return playing && !paused && clip != null; } }

        public void Play() { playing = true; paused = false; }
        public void Pause() { paused = true; }
        public void Stop() { playing = false; paused = false; }

        public void PlayOneShot(AudioClip clip, float volumeScale = 1f)
        {
            if (clip == null)
            {
                Debug.LogError("PlayOneShot was called with a null AudioClip.");
                return;
            }
            playedOneShots.Add((clip, volumeScale));
        }
    }

    public class AudioClip : Object
    {
        // Seconds; read from a WAV file's header, 0 when unknown.
        public float length { get; internal set; }

        internal static AudioClip FromFile(string path)
        {
            AudioClip clip = new AudioClip();
            clip.name = Path.GetFileNameWithoutExtension(path);
            if (path.EndsWith(".wav", StringComparison.OrdinalIgnoreCase)) clip.length = WavLength(File.ReadAllBytes(path));
            return clip;
        }

        // RIFF/WAVE: the "fmt " chunk gives bytes per second, the "data" chunk the sample bytes.
        static float WavLength(byte[] bytes)
        {
            if (bytes.Length < 12 || Encoding.ASCII.GetString(bytes, 0, 4) != "RIFF" || Encoding.ASCII.GetString(bytes, 8, 4) != "WAVE") return 0f;
            int bytesPerSecond = 0;
            long dataSize = -1;
            long next = 12;
            while (next + 8 <= bytes.Length)
            {
                int at = (int)next;
                string id = Encoding.ASCII.GetString(bytes, at, 4);
                long size = BitConverter.ToUInt32(bytes, at + 4);
                if (id == "fmt " && at + 20 <= bytes.Length) bytesPerSecond = BitConverter.ToInt32(bytes, at + 16);
                if (id == "data") dataSize = Math.Min(size, bytes.Length - (at + 8));
                next += 8 + size + size % 2;
            }
            return bytesPerSecond > 0 && dataSize >= 0 ? (float)dataSize / bytesPerSecond : 0f;
        }
    }
}
