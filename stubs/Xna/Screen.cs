// Stand-in for XNA 3.1: the "screen" printed on standard output, what SpriteBatch drew and which sounds started.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Microsoft.Xna.Framework
{
    static class Screen
    {
        internal static int Frames;
        static List<string> drawing = new List<string>(), lastFrame = new List<string>(), printed = new List<string>();
        static List<string> sounds = new List<string>();

        internal static void Reset()
        {
            Frames = 0;
            drawing.Clear();
            lastFrame.Clear();
            printed.Clear();
            lock (sounds)
                sounds.Clear();
        }

        internal static void Draw(string item)
        {
            if (drawing.Count == 0 || drawing[drawing.Count - 1] != item)
                drawing.Add(item);
        }

        internal static void Present()
        {
            lastFrame = drawing;
            drawing = new List<string>();
        }

        internal static void Sound(string name)
        {
            lock (sounds)
                if (!sounds.Contains(name))
                    sounds.Add(name);
        }

        internal static void Print()
        {
            if (!lastFrame.SequenceEqual(printed))
            {
                Console.WriteLine("frame " + Frames);
                foreach (string item in lastFrame)
                    Console.WriteLine(item);
                printed = lastFrame;
            }
            lock (sounds)
            {
                if (sounds.Count > 0)
                    Console.WriteLine("sounds: " + string.Join(", ", sounds));
                sounds.Clear();
            }
        }
    }
}
