/*
 * Moves one dirt particle in a flat circle around its parent twister at the radius and height it
 * was given. Inner particles turn faster, and each particle advances by the elapsed time at its
 * own position.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using Fields;

namespace Fields
{
    class TwisterDirt
    {
        FieldsGame game;
        Twister parent;
        float radius, angle, height;

        public Color Color;
        public Vector3 Position;
        public bool Dead;

        public TwisterDirt(Twister parent, FieldsGame game)
        {
            this.parent = parent;
            this.game = game;

            // Starts dead until Initialize gives it a position.
            Dead = true;
        }
        public void Initialize(Vector3 position, Color color)
        {
            Position = position;
            height = Position.Y;

            Vector2 direction = new Vector2(position.X - parent.position.X, position.Z - parent.position.Z);
            radius = direction.Length();
            // Atan2(x, z) matches the Sin for X and Cos for Z used in Update, so the particle
            // starts where it was placed.
            angle = (float)Math.Atan2(Position.X - parent.position.X, Position.Z - parent.position.Z);

            Color = color;

            Dead = false;
        }
        public void Update()
        {
            float dt = game.Fields.GetElapsedTime(ref Position);
            // At radius 100 the divisor is 100 × (3 + 10) = 1300. Each time unit then adds
            // 6.282/1300 × 1.5, or about 0.0072 radians.
            angle += 6.282f / (radius * (radius * 0.03f + 10)) * dt * 1.5f;

            Position.X = (float)Math.Sin(angle) * radius + parent.position.X;
            Position.Y = height;
            Position.Z = (float)Math.Cos(angle) * radius + parent.position.Z;
        }

    }
}
