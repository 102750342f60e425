// Stand-in for XNA 3.1: silent audio and media; starting a sound only records its name for the screen.
using System;
using System.IO;

namespace Microsoft.Xna.Framework.Audio
{
    public class SoundEffect
    {
        public string Name { get; internal set; }
        /// <summary>
        /// This always returns true and plays nothing; XNA's SoundEffect.Play returns false when
        /// the sound cannot be played.
        /// </summary>
        public bool Play(float volume, float pitch, float pan) { Screen.Sound(Name); return true; }
    }

    public class AudioListener
    {
        public Vector3 Position { get; set; }
    }

    public class AudioEmitter
    {
        public Vector3 Position { get; set; }
    }

    // XACT files are named relative to the program folder and need only exist.
    public class AudioEngine
    {
        public AudioEngine(string settingsFile) { Check(settingsFile); }
        public void Update() { }

        internal static void Check(string file)
        {
            if (!File.Exists(Path.Combine(AppContext.BaseDirectory, file)))
                throw new FileNotFoundException("Could not find file.", file);
        }
    }

    public class WaveBank
    {
        public WaveBank(AudioEngine audioEngine, string nonStreamingWaveBankFilename) { AudioEngine.Check(nonStreamingWaveBankFilename); }
    }

    public class SoundBank
    {
        public SoundBank(AudioEngine audioEngine, string filename) { AudioEngine.Check(filename); }
        public Cue GetCue(string name) { return new Cue(name); }
        public void PlayCue(string name) { Screen.Sound(name); }
    }

    public class Cue : IDisposable
    {
        public string Name { get; private set; }
        internal Cue(string name) { Name = name; }
        public void Play() { Screen.Sound(Name); }
        /// <summary>
        /// This ignores the listener and emitter; in XNA, Apply3D positions the cue in 3D space
        /// relative to the listener.
        /// </summary>
        public void Apply3D(AudioListener listener, AudioEmitter emitter) { }
        public void Dispose() { }
    }
}

namespace Microsoft.Xna.Framework.Media
{
    public enum MediaState { Stopped, Playing, Paused }

    public class Song
    {
        public string Name { get; internal set; }
    }

    public static class MediaPlayer
    {
        public static bool IsRepeating { get; set; }
        public static MediaState State { get; private set; }
        public static void Play(Song song) { State = MediaState.Playing; Screen.Sound(song.Name); }
        public static void Pause() { if (State == MediaState.Playing) State = MediaState.Paused; }
        public static void Resume() { if (State == MediaState.Paused) State = MediaState.Playing; }
        public static void Stop() { State = MediaState.Stopped; }
        internal static void Reset() { State = MediaState.Stopped; IsRepeating = false; }
    }
}
