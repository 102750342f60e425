using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Media;

namespace Fields
{
    /// <summary>
    /// Plays XACT sound cues, flat or placed around a listener at the camera, and level music
    /// through the MediaPlayer.
    /// </summary>
    public class AudioEngine
    {
        FieldsGame game;
        Microsoft.Xna.Framework.Audio.AudioEngine engine;
        // Held so the wave bank stays loaded while its sounds play.
        WaveBank waveBank;
        SoundBank soundBank;
        AudioListener listener = new AudioListener();
        AudioEmitter emitter = new AudioEmitter();
        // Particle worker threads play and move cues while the main thread updates the engine.
        object sync = new object();

        public AudioEngine(FieldsGame game)
        {
            this.game = game;
        }

        public void LoadContent()
        {
            engine = new Microsoft.Xna.Framework.Audio.AudioEngine("Content/Audio/Fields.xgs");
            waveBank = new WaveBank(engine, "Content/Audio/Wave Bank.xwb");
            soundBank = new SoundBank(engine, "Content/Audio/Sound Bank.xsb");
        }

        public void Play(string name)
        {
            lock (sync)
                soundBank.PlayCue(name);
        }

        /// <summary>
        /// A new cue each call, since callers dispose the one they held before.
        /// </summary>
        public Cue Play3D(string name, Vector3 position)
        {
            lock (sync)
            {
                Cue cue = soundBank.GetCue(name);
                emitter.Position = position;
                cue.Apply3D(listener, emitter);
                cue.Play();
                return cue;
            }
        }

        public void MoveSound(Cue cue, Vector3 position)
        {
            lock (sync)
            {
                emitter.Position = position;
                cue.Apply3D(listener, emitter);
            }
        }

        public void PlayMusic(string name)
        {
            MediaPlayer.IsRepeating = true;
            MediaPlayer.Play(game.Content.Load<Song>("music/" + name));
        }

        public void StopMusic()
        {
            MediaPlayer.Stop();
        }

        public void Update()
        {
            lock (sync)
            {
                listener.Position = game.graphicsEngine.cameraPosition;
                engine.Update();
            }
        }
    }
}
