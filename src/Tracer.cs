/*
 * A pooled shot: Initialize arms it with an origin, direction, colour and shooter. Each Update
 * moves it 2 units per unit of the time measured at its position, in sub-steps of at most 10. It
 * dies on the first sub-step that is under the terrain, inside a shield or on an actor other than
 * the shooter, and it counts a hit when the shooter is the player. It also dies once it has
 * travelled more than 2000 units.
 */
using Fields.Actors;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Fields
{
    /// <summary>
    /// A shot that flies along its line in local time and stops at the ground, a shield or an
    /// actor.
    /// </summary>
    public class Tracer : ParticleParent
    {
        const float speed = 2f, range = 2000f, maxStep = 10f;

        FieldsGame game;
        Vector3 position, direction, color;
        Matrix rotation;
        Actor shotBy;
        float travelled;

        public Tracer(FieldsGame game)
        {
            this.game = game;
            Dead = true;
        }

        public void Initialize(Vector3 origin, Vector3 direction, Vector3 color, Actor shotBy)
        {
            position = origin;
            // Travel and range are measured along this vector as if it had unit length, so a
            // longer vector makes the shot faster and its reach longer.
            this.direction = direction;
            this.color = color;
            this.shotBy = shotBy;
            travelled = 0;
            rotation = Matrix.CreateRotationX(Helper.Dir2RotY(direction)) * Matrix.CreateRotationY(Helper.Dir2Rot(direction));
            Dead = false;
        }

        public override void Update()
        {
            float travel = speed * game.Fields.GetElapsedTime(ref position);
            // Steps no longer than the smallest target, so a fast shot cannot pass through one.
            int steps = (int)(travel / maxStep) + 1;
            // A travel of 35, for example, gives steps = 4, each of 8.75 units.
            for (int i = 0; i < steps; i++)
            {
                position += direction * (travel / steps);
                if (game.terrain.GetHeight(ref position) > position.Y || game.Fields.HitShield(ref position))
                {
                    Dead = true;
                    return;
                }
                if (game.actorEngine.Collide(position, direction, shotBy, 40) != null)
                {
                    if (shotBy is Player)
                    {
                        game.MetaGamePlay.Hits++;
                    }
                    Dead = true;
                    return;
                }
            }
            // Range is checked only after the whole move, so the last update can carry the shot a
            // little past 2000.
            travelled += travel;
            if (travelled > range)
            {
                Dead = true;
            }
        }

        public override void Draw()
        {
            foreach (ModelMesh mesh in game.particleEngine.BulletModel.Meshes)
            {
                foreach (Effect effect in mesh.Effects)
                {
                    effect.Parameters["World"].SetValue(rotation * Matrix.CreateTranslation(position));
                    effect.Parameters["View"].SetValue(game.graphicsEngine.viewMatrix);
                    effect.Parameters["Projection"].SetValue(game.graphicsEngine.projectionMatrix);
                    effect.Parameters["Color"].SetValue(color);
                }
                mesh.Draw();
            }
        }
    }
}
