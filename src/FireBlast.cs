/*
 * A continuous emitter: Initialize sets where the flames start and which way they go. Each Update
 * relights at most four dead slots from the pool with a jittered start and velocity, then steps
 * every live flame. Position is public so the owner can move the emitter between updates, and
 * nothing in this class ever marks the emitter itself dead.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Fields
{
    /// <summary>
    /// A flame emitter at a movable point that sprays along a direction: the exhaust of a rocket.
    /// </summary>
    public class FireBlast : ParticleParent
    {
        const int spawnPerUpdate = 4;

        public Vector3 Position;
        Vector3 direction;
        FieldsGame game;
        BlastFlame[] flames;
        VertexPositionColor[] sprites;

        /// <summary>
        /// Uses a pool of 100 flames; a subclass can choose another size through the protected
        /// constructor.
        /// </summary>
        public FireBlast(FieldsGame game)
            : this(100, game)
        {
        }

        protected FireBlast(int count, FieldsGame game)
        {
            this.game = game;
            flames = new BlastFlame[count];
            sprites = new VertexPositionColor[count];
            // A BlastFlame never given Init has no game to update with, so every slot starts dead.
            for (int i = 0; i < count; i++)
            {
                flames[i].dead = true;
            }
        }

        public void Initialize(Vector3 position, Vector3 direction)
        {
            Position = position;
            this.direction = direction;
        }

        public override void Update()
        {
            int spawn = spawnPerUpdate;
            for (int i = 0; i < flames.Length; i++)
            {
                if (flames[i].dead)
                {
                    // Once four slots have been relit in this update, further dead slots stay dead
                    // and are skipped, and their sprites keep their last position and colour.
                    if (spawn == 0)
                    {
                        continue;
                    }
                    spawn--;
                    Vector3 spread = new Vector3(game.Random(20) - 10, game.Random(20) - 10, game.Random(20) - 10);
                    flames[i].Init(Position + spread, direction * 0.1f + spread * 0.005f, 200 + game.Random(200), game);
                }
                flames[i].Update();
                sprites[i].Position = flames[i].position;
                sprites[i].Color = flames[i].color;
            }
        }

        public override void Draw()
        {
            game.graphicsEngine.FlameEffect.Parameters["SpriteTexture"].SetValue(game.graphicsEngine.FlameParticle);
            Flame.DrawSprites(game, game.graphicsEngine.FlameEffect, sprites, sprites.Length, true);
        }
    }
}
