/*
 * Two plain value records: one holds a position, phase, colour and flip value; the other holds a
 * position and a close flag.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Fields
{
    internal struct Tuft
    {
        public Vector3 position;
        public float phase;
        public Color color;
        public float flip;
    }

    internal struct RainDrop
    {
        public Vector3 position;
        public bool close;
    }
}
