/*
 * A reusable burst of 60 Dirt particles. The constructor loads the Speck effect and builds every
 * particle once, leaving the cloud dead until Initialize throws them all from one point. Each
 * Update steps the live particles and mirrors their positions and colours into the sprite array
 * that Draw renders. When all 60 are dead the cloud is dead again and can be initialised anew.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Fields
{
    /// <summary>
    /// A one-shot burst of earth thrown up and out from a point, made of Dirt particles.
    /// </summary>
    class DirtCloud : ParticleParent
    {
        const int count = 60;

        FieldsGame game;
        Dirt[] dirt = new Dirt[count];
        VertexPositionColor[] sprites = new VertexPositionColor[count];
        Effect speckEffect;

        public DirtCloud(FieldsGame game)
        {
            this.game = game;
            speckEffect = game.Content.Load<Effect>("effects/Speck");
            for (int i = 0; i < count; i++)
            {
                dirt[i] = new Dirt(game);
            }
            Dead = true;
        }

        public void Initialize(Vector3 position)
        {
            for (int i = 0; i < count; i++)
            {
                // Never zero: Dirt retires a particle whose velocity is zero.
                float velocity = 20 + game.Random(40);
                // Y starts from 100 while X and Z are centred on zero, so after normalising the
                // earth is thrown up and outward in every horizontal direction.
                Vector3 direction = new Vector3(game.Random(200) - 100, 100 + game.Random(100), game.Random(200) - 100);
                direction.Normalize();
                dirt[i].Initialize(ref velocity, ref position, ref direction, (byte)game.Random(256));
                // Sprites start at the burst point with the particle's own colour, so the first
                // Draw before any Update still shows them there.
                sprites[i].Position = position;
                sprites[i].Color = dirt[i].Color;
            }
            Dead = false;
        }

        public override void Update()
        {
            int dead = 0;
            for (int i = 0; i < count; i++)
            {
                if (dirt[i].Dead)
                {
                    dead++;
                    continue;
                }
                dirt[i].Update();
                sprites[i].Position = dirt[i].Position;
                sprites[i].Color = dirt[i].Color;
            }
            if (dead == count)
            {
                Dead = true;
            }
        }

        public override void Draw()
        {
            Flame.DrawSprites(game, speckEffect, sprites, count, false);
        }
    }
}
