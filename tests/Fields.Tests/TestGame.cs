using System;
using System.IO;
using Microsoft.Xna.Framework;
using Fields;

namespace Fields.Tests
{
    /// <summary>
    /// The game as Program runs it, driven by a pad script, with a hook that runs after each
    /// frame's Update.
    /// </summary>
    public class TestGame : FieldsGame
    {
        /// <summary>
        /// Presses A on "Start Game", then A to show the whole of the Tutorial's opening story and A
        /// to close it, so play is on.
        /// </summary>
        public const string StartTutorial = "wait 2\npress A\nwait 100\npress A\nwait 5\npress A\nwait 5\n";

        public int Frames;
        public Action<TestGame> AfterUpdate;

        protected override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
            Frames++;
            if (AfterUpdate != null)
                AfterUpdate(this);
        }

        /// <summary>
        /// Runs the script to its end and returns what the game printed.
        /// </summary>
        public string Play(string script)
        {
            TextReader oldIn = Console.In;
            TextWriter oldOut = Console.Out;
            StringWriter screen = new StringWriter();
            Console.SetIn(new StringReader(script));
            Console.SetOut(screen);
            try
            {
                Run();
            }
            finally
            {
                Console.SetIn(oldIn);
                Console.SetOut(oldOut);
            }
            return screen.ToString();
        }

        /// <summary>
        /// Loads the level at the first frame of play, as the level before it would.
        /// </summary>
        public void StartIn(string level)
        {
            Action<TestGame> then = AfterUpdate;
            AfterUpdate = g =>
            {
                if (g.Level == "Tutorial" && !g.MainMenu.InMenu)
                {
                    g.AfterUpdate = then;
                    g.LoadLevel(level);
                }
            };
        }
    }
}
