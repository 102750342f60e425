/*
 * A one-shot beam built from an origin, a target and a colour. On its first Update it walks the
 * line in steps of at most 10 units and cuts itself short at the first point that hits a shield or
 * collides with an actor. It then lives for 500 units of the time measured at its origin, while
 * Draw stretches the phaser model to the beam's length and fades its alpha from 1 to 0.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Fields
{
    /// <summary>
    /// A beam from origin toward target that strikes the first shield or actor in its way once,
    /// then fades.
    /// </summary>
    class Phaser : ParticleParent
    {
        const float lifeSpan = 500, maxStep = 10f;

        FieldsGame game;
        Vector3 origin, direction, color;
        float length, lifeTime;
        bool fired;
        Matrix rotation;

        public Phaser(Vector3 origin, Vector3 target, Vector3 color, FieldsGame game)
        {
            this.game = game;
            this.origin = origin;
            this.color = color;
            direction = target - origin;
            length = direction.Length();
            direction.Normalize();
            // Computed once from the initial direction; only the length changes later.
            rotation = Matrix.CreateRotationX(Helper.Dir2RotY(direction)) * Matrix.CreateRotationY(Helper.Dir2Rot(direction));
        }

        public override void Update()
        {
            if (!fired)
            {
                fired = true;
                // The beam is cut short by the first shield or actor along it, and hits only once.
                int steps = (int)(length / maxStep) + 1;
                for (int i = 1; i <= steps; i++)
                {
                    // Samples run from one step past the origin up to the target itself; a length
                    // of 25 gives steps = 3, with samples at about 8.33, 16.67 and 25.
                    Vector3 p = origin + direction * (length * i / steps);
                    // Collide is given no actor to ignore here, so the beam can stop at any actor,
                    // unlike Tracer, which skips its shooter.
                    if (game.Fields.HitShield(ref p) || game.actorEngine.Collide(p, direction, null, 40) != null)
                    {
                        length = length * i / steps;
                        break;
                    }
                }
            }
            lifeTime += game.Fields.GetElapsedTime(ref origin);
            if (lifeTime > lifeSpan)
            {
                Dead = true;
            }
        }

        public override void Draw()
        {
            foreach (ModelMesh mesh in game.particleEngine.PhaserModel.Meshes)
            {
                foreach (Effect effect in mesh.Effects)
                {
                    effect.Parameters["World"].SetValue(Matrix.CreateScale(new Vector3(1, 1, length)) * rotation * Matrix.CreateTranslation(origin));
                    effect.Parameters["View"].SetValue(game.graphicsEngine.viewMatrix);
                    effect.Parameters["Projection"].SetValue(game.graphicsEngine.projectionMatrix);
                    // Alpha falls linearly with lifeTime, reaching 0 at lifeSpan; at lifeTime 250
                    // it is 0.5.
                    effect.Parameters["Color"].SetValue(new Vector4(color.X, color.Y, color.Z, 1 - lifeTime / lifeSpan));
                }
                mesh.Draw();
            }
        }
    }
}
