using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Fields
{
    struct BlastFlame
    {
        public Vector3 position, velocity;
        public bool dead;
        public float lifeTime, lifeSpan;
        public Color color;

        FieldsGame game;

        public void Init(Vector3 position, Vector3 velocity, float lifeSpan, FieldsGame game)
        {
            this.position = position;
            this.velocity = velocity;
            this.lifeSpan = lifeSpan;
            lifeTime = 0.0f;
            this.game = game;
            dead = false;
        }

        public void Update()
        {
            float dt = game.Fields.GetElapsedTime(ref position);
            position += velocity * dt;

            // alpha is a parabola over the lifetime: 0 at birth, 1 at half life, 0 at the end, so
            // each flame fades in and out.
            float age = lifeTime / lifeSpan;
            float alpha = 4 * age * (1 - age);
            color = new Color(new Vector4(1.0f, 1.0f, 1.0f, alpha));

            // Age grows after colouring, so the first frame draws fully transparent.
            lifeTime += dt;
            if (lifeTime > lifeSpan)
            {
                dead = true;
            }
        }
    }
}
