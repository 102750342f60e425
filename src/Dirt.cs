/*
 * Simulates one dirt particle that is reused rather than reallocated: Initialize resets it, and
 * each Update moves it under gravity using elapsed time from game.Fields, which shrinks inside a
 * temporal field. After landing it is pinned to the terrain, slowed and sunk a little each update
 * until Dead is set.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Fields
{
    class Dirt
    {
        #region Declarations

        FieldsGame game;

        public Color Color;

        public Vector3 Position;
        public Vector3 Velocity;

        float lifeTime;
        public bool Dead = false;

        float sinking;
        

        #endregion

        public Dirt(FieldsGame game)
        {
            this.game = game;
        }

        #region Initialize
        /// <summary>
        /// Resets the dirt particle with a new velocity, position and color
        /// </summary>
        public void Initialize(ref float velocity, ref Vector3 position, ref Vector3 direction, byte seed)
        {
            Velocity = velocity * direction;
            Position = position;
            lifeTime = 0f;
            // The blue channel carries the seed, so particles from one call can differ in shade.
            Color = new Color(200, 0, seed, 255);
            sinking = 0f;
            Dead = false;
        }
        #endregion

        #region Update

        public void Update()
        {
            float elapsedTime = game.Fields.GetElapsedTime(ref Position);
            lifeTime += elapsedTime;
            // Gravity is 0.1 per unit of elapsed time, e.g. 16 gives a drop of 1.6 in Velocity.Y.
            Velocity.Y -= 100F / (1000f / elapsedTime);

            Position += Velocity * (elapsedTime / 100);

            // Terrain Intersection
            float terrainHeight = game.terrain.GetHeight(ref Position);
            if (terrainHeight > Position.Y)
            {
                Velocity.Y = 0;
                Position.Y = terrainHeight - sinking;

                Velocity *= 0.9f;
                // At 0.02 per grounded update, sinking passes 10 after about 500 updates.
                sinking += 0.02f;
                if (sinking > 10f)
                {
                    Dead = true;
                }
            }

            // A zero direction gives zero velocity, so such a particle dies on its first update.
            if (Velocity.Length() == 0)
            {
                Dead = true;
            }

        }
        #endregion
    }
}
