/*
 * A projectile that flies straight along a fixed direction with a FireBlast trail, using the
 * particle engine's shared rocket model. Each update it moves, then checks in order for leaving a
 * box around player one, hitting terrain, or hitting an actor. A hit spawns an explosion, records
 * the position on a RocketBoss if the level boss is one, and applies an action to the actor that
 * was struck. Die marks both the rocket and its blast dead, so they are removed together.
 */
using System;
using Fields.Actors;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Fields
{
    public class Rocket : ParticleParent
    {
        /// <summary>
        /// direction is not normalized here, so its length also scales the travel speed and every
        /// offset below.
        /// </summary>
        private Vector3 position, direction;
        private float flySpeed = 0.5f, scale = 0.8f;
        /// <summary>
        /// Orientation is computed lazily in the first Update.
        /// </summary>
        private bool rotated = false;
        private FireBlast blast;
        private Matrix rotation;
        private Model model;
        private Matrix[] transforms;
        private FieldsGame game;

        public Rocket(Vector3 position, Vector3 direction, FieldsGame game)
        {
            this.position = position;
            this.direction = direction;
            this.game = game;
            blast = new FireBlast(game);
            // Added here, on the main thread: added from a worker's Update it would race the
            // engine's Draw over the same list.
            blast.Initialize(position - direction*100, -direction);
            game.particleEngine.AddFireBlast(blast);
            model = game.particleEngine.RocketModel;
            transforms = game.particleEngine.RocketTransforms;
        }

        private void Die()
        {
            blast.Dead = true; Dead = true;
        }

        private void Explode(string hit)
        {
            game.particleEngine.AddExplosion(position, 500, 50, 400);
            // When the boss is not a RocketBoss, the as-cast yields null and nothing is recorded.
            RocketBoss rb = game.levelClass.Boss as RocketBoss;
            if (rb != null) rb.RocketHit = position;
            // Only ground hits add a dirt cloud and the explosion sound.
            if (hit == "ground")
            {
                game.particleEngine.AddDirtCloud(position);
                game.audioEngine.Play3D("explosion1", position);
            }

            Die();
        }

        public override void Update()
        {
            float dt = game.Fields.GetElapsedTime(ref position);

            // Orientation is set up on the first update only, since direction never changes
            // afterwards.
            if (!rotated)
            {
                // rotY is the yaw in the XZ plane and rotX is the pitch against the horizontal
                // length. For example, (1,0,0) gives yaw π/2 and pitch 0, and (0,1,1) gives yaw 0
                // and pitch -π/4.
                float rotY = (float)Math.Atan2(direction.X, direction.Z);
                
                Vector3 flatDirection = direction;
                flatDirection.Y = 0;
                
                float rotX = -(float)Math.Atan2(direction.Y, flatDirection.Length());

                // With XNA's row vectors, pitch is applied first and yaw second.
                rotation = Matrix.CreateRotationX(rotX) * Matrix.CreateRotationY(rotY);
                rotated = true;
            }

            position += direction * flySpeed * dt;
            // The trail follows 20 units behind the current position.
            blast.Position = position - direction * 20;

            Vector3 p1 = game.Players[0].position;
            // Leaves without exploding once it is more than 1000 from player one on X, or when Z
            // is outside [-2000, 1000].
            if (position.X > p1.X + 1000 || position.X < p1.X - 1000 || position.Z < -2000 || position.Z > 1000)
            {
                Die();
                return;
            }

            // Probes 20 units ahead of the rocket, so ground and actor hits are caught at the
            // nose.
            Vector3 hitPos = position + direction * 20;
            float h = game.terrain.GetHeight(ref hitPos);
            if (h > hitPos.Y)
            {
                Explode("ground");
                return;
            }

            Actor shot = game.actorEngine.Collide(hitPos, direction, game.levelClass.Boss, 200.0f);
            if (shot == null)
            {
                // If the nose probe finds nothing, a second probe 5 units above the body is tried.
                shot = game.actorEngine.Collide(position + Vector3.Up * 5.0f, direction, game.levelClass.Boss, 200.0f);
            }

            if (shot != null)
            {
                // This hard cast requires the level boss to be a RocketBoss. Hitting the boss
                // returns without exploding, so the rocket keeps flying.
                RocketBoss boss = (RocketBoss)game.levelClass.Boss;
                if (shot == boss)
                {
                    return;
                }
                if (shot is TerraCotta)
                {
                    Explode("terracotta");
                    shot.Action("explode");
                    return;
                }
                Explode("friendly");
                // Any other actor receives five "shot" actions in a row.
                shot.Action("shot");
                shot.Action("shot");
                shot.Action("shot");
                shot.Action("shot");
                shot.Action("shot");
            }
        }

        public override void Draw()
        {
            foreach (ModelMesh mesh in model.Meshes)
            {
                foreach (Effect effect in mesh.Effects)
                {
                    effect.Parameters["Skinned"].SetValue(false);
                    // The model is scaled by 6.4 (8 × 0.8), placed by its bone, oriented and then
                    // translated. The effects belong to the shared model, so every parameter is
                    // set again on each draw.
                    effect.Parameters["World"].SetValue(Matrix.CreateScale(8.0f * scale) * transforms[mesh.ParentBone.Index] * rotation * Matrix.CreateTranslation(position));
                    effect.Parameters["View"].SetValue(game.graphicsEngine.viewMatrix);
                    effect.Parameters["Projection"].SetValue(game.graphicsEngine.projectionMatrix);
                    effect.Parameters["Ambient"].SetValue(game.graphicsEngine.Ambient);
                    effect.Parameters["LightDirection"].SetValue(game.graphicsEngine.LightDirection);
                    effect.Parameters["LightColor"].SetValue(game.graphicsEngine.LightColor);
                    effect.Parameters["PointPosition"].SetValue(game.graphicsEngine.PointPosition);
                    effect.Parameters["PointColor"].SetValue(game.graphicsEngine.PointColor);
                }
                mesh.Draw();
            }
        }
    }
}
