using System;
using Fields.Actors;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Fields
{
    /// <summary>
    /// A swarm that sweeps along X in local time and bites the players it passes who are not
    /// ducking.
    /// </summary>
    public class Plague : ParticleParent
    {
        const int count = 200;
        // Units per ms: a unit per 5.7 ms, the pace enemies and crew time their ducking to.
        const float speed = 1 / 5.7f;
        const float halfWidth = 100, halfDepth = 250, reach = 2500;

        /// <summary>
        /// X speed factor: -1 sweeps toward -X; 4 sends the swarm back fast.
        /// </summary>
        public float Direction;

        FieldsGame game;
        Vector3 position;
        float startX;
        Vector3[] offsets = new Vector3[count];
        VertexPositionColor[] sprites = new VertexPositionColor[count];
        Effect speckEffect;

        public Plague(FieldsGame game)
        {
            this.game = game;
            speckEffect = game.Content.Load<Effect>("effects/Speck");
            Dead = true;
        }

        public void Initialize(Vector3 position)
        {
            this.position = position;
            startX = position.X;
            Direction = -1;
            for (int i = 0; i < count; i++)
            {
                offsets[i] = new Vector3(game.Random(2 * (int)halfWidth) - halfWidth, game.Random(100) - 50, game.Random(2 * (int)halfDepth) - halfDepth);
                sprites[i].Position = position + offsets[i];
                sprites[i].Color = new Color(20, 20, 20, 255);
            }
            Dead = false;
        }

        public override void Update()
        {
            float dt = game.Fields.GetElapsedTime(ref position);
            position.X += Direction * speed * dt;
            if (Math.Abs(position.X - startX) > reach)
            {
                Dead = true;
                return;
            }

            for (int i = 0; i < game.actorEngine.Actors.Count; i++)
            {
                Player player = game.actorEngine.Actors[i] as Player;
                if (player != null && !player.shot && player.CurrentAction != "duck" &&
                    Math.Abs(player.position.X - position.X) < halfWidth &&
                    Math.Abs(player.position.Z - position.Z) < halfDepth)
                {
                    player.PlagueBite();
                }
            }

            for (int i = 0; i < count; i++)
            {
                sprites[i].Position = position + offsets[i];
            }
        }

        public override void Draw()
        {
            Flame.DrawSprites(game, speckEffect, sprites, count, false);
        }
    }
}
