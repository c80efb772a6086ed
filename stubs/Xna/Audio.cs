// Stand-in for XNA Game Studio 3.1's Microsoft.Xna.Framework.Audio (XACT), which can't be had here: there is
// no sound device and nothing is read from the files. The engine, banks, cues and categories keep their state.
using System;
using System.Collections.Generic;

namespace Microsoft.Xna.Framework.Audio
{
    [Flags]
    public enum AudioStopOptions { AsAuthored, Immediate }

    public class AudioEngine
    {
        private Dictionary<string, AudioCategory> m_categories = new Dictionary<string, AudioCategory>(StringComparer.OrdinalIgnoreCase);

        public AudioEngine(string settingsFile) { }

        public AudioCategory GetCategory(string name)
        {
            AudioCategory c;
            if (!m_categories.TryGetValue(name, out c))
                m_categories[name] = c = new AudioCategory();
            return c;
        }

        public void Update() { }
    }

    public class AudioCategory
    {
        internal AudioCategory() { Volume = 1.0f; }
        /// <summary>The volume last set (XNA has no getter; the stand-in keeps it).</summary>
        public float Volume { get; private set; }
        public void SetVolume(float volume) { Volume = volume; }
    }

    public class WaveBank
    {
        public WaveBank(AudioEngine engine, string file) { }
        public WaveBank(AudioEngine engine, string file, int offset, short packetSize) { }
    }

    public class SoundBank
    {
        public SoundBank(AudioEngine engine, string file) { PlayedCues = new List<string>(); }

        /// <summary>The names of the cues played, in order.</summary>
        public List<string> PlayedCues { get; private set; }

        public Cue GetCue(string name) { return new Cue(this, name); }

        public void PlayCue(string name)
        {
            lock (PlayedCues)
            {
                PlayedCues.Add(name);
            }
        }
    }

    public class Cue
    {
        private SoundBank m_bank;

        internal Cue(SoundBank bank, string name) { m_bank = bank; Name = name; }

        public string Name { get; private set; }
        public bool IsPlaying { get; private set; }
        public bool IsStopped { get; private set; }

        public void Play()
        {
            if (IsPlaying || IsStopped)
                throw new InvalidOperationException("A cue can be played only once.");
            m_bank.PlayCue(Name);
            IsPlaying = true;
        }

        public void Stop(AudioStopOptions options) { IsPlaying = false; IsStopped = true; }
    }
}
