/*
 * Eight rocks are thrown from one point and moved under gravity, each by the elapsed time Fields
 * reports at its own position, so a rock in slowed time falls slower. Life is counted at the throw
 * point instead, and after 3000 units of time there the whole group dies at once. Draw renders the
 * particle engine's rock model once per rock, with the scene's lighting.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Fields
{
    /// <summary>
    /// Rocks thrown up from a point that fall in local time, come to rest on the ground and vanish.
    /// </summary>
    class FlyingRocks : ParticleParent
    {
        const int count = 8;
        const float lifeSpan = 3000, gravity = 0.002f;

        FieldsGame game;
        Vector3[] positions = new Vector3[count];
        Vector3[] velocities = new Vector3[count];
        float[] spins = new float[count];
        Vector3 origin;
        float lifeTime;

        public FlyingRocks(FieldsGame game)
        {
            this.game = game;
            Dead = true;
        }

        public void Initialize(Vector3 position)
        {
            for (int i = 0; i < count; i++)
            {
                // Thrown from the body, not the feet, so no rock starts under the ground.
                positions[i] = position + Vector3.Up * 20;
                // All three parts are scaled by 0.01, so a raw (20, 70, -30) gives a velocity of
                // (0.2, 0.7, -0.3) per time unit.
                velocities[i] = new Vector3(game.Random(100) - 50, 50 + game.Random(50), game.Random(100) - 50) * 0.01f;
                spins[i] = 0;
            }
            origin = position;
            lifeTime = 0;
            Dead = false;
        }

        public override void Update()
        {
            lifeTime += game.Fields.GetElapsedTime(ref origin);
            for (int i = 0; i < count; i++)
            {
                float dt = game.Fields.GetElapsedTime(ref positions[i]);
                float height = game.terrain.GetHeight(ref positions[i]);
                // A rock below the terrain is put back on it and its velocity is cleared. It then
                // sits there, sinking by at most one frame of gravity before being lifted again,
                // and it does not spin on the frames it is snapped.
                if (height > positions[i].Y)
                {
                    positions[i].Y = height;
                    velocities[i] = Vector3.Zero;
                    continue;
                }
                // Velocity changes before the move. From rest with dt = 100, speed becomes -0.2
                // and the rock drops 20 units in that frame.
                velocities[i].Y -= gravity * dt;
                positions[i] += velocities[i] * dt;
                spins[i] += dt * 0.01f;
            }
            if (lifeTime > lifeSpan)
            {
                Dead = true;
            }
        }

        public override void Draw()
        {
            Model model = game.particleEngine.RockModel;
            Matrix[] transforms = game.particleEngine.RockTransforms;
            for (int i = 0; i < count; i++)
            {
                foreach (ModelMesh mesh in model.Meshes)
                {
                    foreach (Effect effect in mesh.Effects)
                    {
                        effect.Parameters["Skinned"].SetValue(false);
                        // Each rock is scaled by 8, placed by its mesh bone, tumbled about X by
                        // its spin, turned i radians about Y so the rocks differ, then moved to
                        // its position.
                        effect.Parameters["World"].SetValue(Matrix.CreateScale(8.0f) * transforms[mesh.ParentBone.Index] *
                            Matrix.CreateRotationX(spins[i]) * Matrix.CreateRotationY(i) * Matrix.CreateTranslation(positions[i]));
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
}
