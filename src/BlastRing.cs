/*
 * A pooled ring of 200 flames that starts dead and is armed by Initialize at a point, sending one
 * flame along each of 200 evenly spaced horizontal directions. Update steps the live flames and
 * copies their positions and colours into the sprite array that Draw passes to Flame.DrawSprites.
 * The ring marks itself dead once every flame is dead.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Fields
{
    /// <summary>
    /// The shock ring of a big bomb: flames thrown out flat along the ground from the blast.
    /// </summary>
    class BlastRing : ParticleParent
    {
        const int count = 200;

        FieldsGame game;
        BlastFlame[] flames = new BlastFlame[count];
        VertexPositionColor[] sprites = new VertexPositionColor[count];

        public BlastRing(FieldsGame game)
        {
            this.game = game;
            Dead = true;
        }

        public void Initialize(Vector3 position)
        {
            for (int i = 0; i < count; i++)
            {
                // Angles step by 2π/200, about 1.8 degrees. Y is zero so the ring stays flat on
                // the ground, and each direction is scaled to length 0.6.
                float angle = i * MathHelper.TwoPi / count;
                flames[i].Init(position, new Vector3((float)Math.Sin(angle), 0, (float)Math.Cos(angle)) * 0.6f, 500, game);
                sprites[i].Position = position;
                sprites[i].Color = new Color(0, 0, 0, 0);
            }
            Dead = false;
        }

        public override void Update()
        {
            int dead = 0;
            for (int i = 0; i < count; i++)
            {
                if (flames[i].dead)
                {
                    dead++;
                    continue;
                }
                flames[i].Update();
                sprites[i].Position = flames[i].position;
                sprites[i].Color = flames[i].color;
            }
            if (dead == count)
            {
                Dead = true;
            }
        }

        public override void Draw()
        {
            game.graphicsEngine.FlameEffect.Parameters["SpriteTexture"].SetValue(game.graphicsEngine.FlameParticle);
            Flame.DrawSprites(game, game.graphicsEngine.FlameEffect, sprites, count, true);
        }
    }
}
