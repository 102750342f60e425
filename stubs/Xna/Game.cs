// Stand-in for XNA 3.1: the game loop, driven frame by frame by the pad script on standard input.
using System;
using System.Collections.ObjectModel;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace Microsoft.Xna.Framework
{
    public enum PlayerIndex { One, Two, Three, Four }

    public class GameTime
    {
        public TimeSpan ElapsedGameTime { get; internal set; }
        public TimeSpan TotalGameTime { get; internal set; }
    }

    public interface IGameComponent
    {
        void Initialize();
    }

    public sealed class GameComponentCollection : Collection<IGameComponent>
    {
    }

    public class GameServiceContainer : IServiceProvider
    {
        /// <summary>
        /// Always gives null in this stub, since nothing can be registered; XNA's container returns
        /// the service that was added for that type.
        /// </summary>
        public object GetService(Type serviceType) { return null; }
    }

    public class GraphicsDeviceManager
    {
        public int PreferredBackBufferWidth = 1280, PreferredBackBufferHeight = 720;
        public GraphicsDevice GraphicsDevice { get; internal set; }
        public GraphicsDeviceManager(Game game) { game.graphics = this; }
    }

    public class Game : IDisposable
    {
        internal GraphicsDeviceManager graphics;
        bool exiting;
        GameTime time = new GameTime();

        public GameComponentCollection Components { get; private set; }
        public GameServiceContainer Services { get; private set; }
        public ContentManager Content { get; private set; }
        public GraphicsDevice GraphicsDevice { get { return graphics.GraphicsDevice; } }

        public Game()
        {
            Components = new GameComponentCollection();
            Services = new GameServiceContainer();
            Content = new ContentManager(Services);
        }

        public void Run()
        {
            Screen.Reset();
            GamePad.Reset();
            MediaPlayer.Reset();
            graphics.GraphicsDevice = new GraphicsDevice(graphics.PreferredBackBufferWidth, graphics.PreferredBackBufferHeight);
            Initialize();
            string line;
            // Frames advance only when a script line asks for them through RunFrames, not on XNA's
            // clock; each frame adds a fixed 166667 ticks of game time. The screen is printed
            // after every line, whether understood or not.
            while (!exiting && (line = Console.In.ReadLine()) != null)
            {
                string[] words = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
                if (words.Length == 0 || words[0].StartsWith("#"))
                    continue;
                if (!GamePad.Command(words, RunFrames))
                    Console.Error.WriteLine("not understood: " + line);
                Screen.Print();
            }
            UnloadContent();
        }

        void RunFrames(int count)
        {
            for (int i = 0; i < count && !exiting; i++)
            {
                time.ElapsedGameTime = TimeSpan.FromTicks(166667);
                time.TotalGameTime += time.ElapsedGameTime;
                Update(time);
                Draw(time);
                GraphicsDevice.Present();
                Screen.Frames++;
            }
        }

        public void Exit() { exiting = true; }
        /// <summary>
        /// Only unloads content, whereas XNA's Dispose also releases the graphics device and the
        /// game's components.
        /// </summary>
        public void Dispose() { Content.Unload(); }

        protected virtual void Initialize()
        {
            foreach (IGameComponent c in Components)
                c.Initialize();
            LoadContent();
        }

        protected virtual void LoadContent() { }
        protected virtual void UnloadContent() { }
        protected virtual void Update(GameTime gameTime) { }
        protected virtual void Draw(GameTime gameTime) { }
    }
}
