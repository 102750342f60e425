using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Fields.Fields
{
    /// <summary>
    /// The time bubble: inside its Radius FieldEngine runs time at 7% speed, and after five seconds
    /// it ends itself.
    /// </summary>
    public class TemporalField : Field
    {
        // A bomb triggers a field at the player's feet from up to 450 away, so the bubble must
        // reach past that.
        const float radius = 500, lifeSpan = 5000, shrinkRate = 1f;

        public bool Dying;
        Model cube;

        public TemporalField(Vector3 position, FieldsGame game)
            : base(radius, position, game)
        {
            cube = ShieldCube.LoadModel(game);
        }

        public void Die()
        {
            Dying = true;
        }

        public override void Update(float dt)
        {
            base.Update(dt);
            // Hazards start fields with no matching end, so every field ends itself.
            if (LifeTime > lifeSpan)
            {
                game.Fields.EndTemporal();
            }
            if (Dying)
            {
                Radius -= dt * shrinkRate;
                if (Radius <= 0)
                {
                    Radius = 0;
                    Dead = true;
                }
            }
        }

        public override void Draw()
        {
            ShieldCube.DrawModel(game, cube, Matrix.CreateScale(Radius) * Matrix.CreateTranslation(Center),
                new Vector4(0.5f, 0.5f, 1, 0.3f * Radius / radius), LifeTime);
        }
    }
}
