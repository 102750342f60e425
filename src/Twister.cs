/*
 * Tornado particle effect that drifts along +X, draws up to 6000 point sprites and pulls skinned
 * actors within 200 units around itself. The constructor allocates every particle and marks the
 * effect dead. Initialize then places the particles, starts a 3D sound and revives the effect.
 * Each Update moves it, advances the active particles, copies them into the vertex array that Draw
 * renders, and marks it dead once every active particle is dead.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Graphics.PackedVector;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Audio;

namespace Fields
{
    public class Twister : ParticleParent
    {
        /// <summary>
        /// Fixed pool of maxParticles, of which only the first currentParticles are updated and
        /// drawn.
        /// </summary>
        private TwisterDirt[] particles;
        private FieldsGame game;
        private GraphicsDevice device;
        /// <summary>
        /// Position and colour copy of each active particle, written only in Update, so Draw shows
        /// what the last Update wrote.
        /// </summary>
        private VertexPositionColor[] spriteArray;
        private Effect speckEffect;
        int maxParticles = 6000;

        public Vector3 position;
        public float speed = 2.5f;

        private int currentParticles;
        private Cue cue;

        public Twister(FieldsGame game)
        {
            this.game = game;
            this.speckEffect = game.Content.Load<Effect>("effects/Speck");

            this.particles = new TwisterDirt[maxParticles];
            this.spriteArray = new VertexPositionColor[maxParticles];

            for (int i = 0; i < maxParticles; i++)
            {
                this.particles[i] = new TwisterDirt(this, game);
            }

            // Marked dead until Initialize revives it.
            Dead = true;
        }

        public void Initialize(Vector3 position)
        {            
            this.position = position;

            this.device = game.graphicsEngine.device;
            // The cue is kept so Update can move the sound along with the twister.
            cue = game.audioEngine.Play3D("twister", this.position);

            currentParticles = 0;
            // The first 2000 particles are active at once. They are scattered by game.Random(500)
            // - 250 in X and Z and raised by game.Random(350).
            for (int i = 0; i < 2000;i++)
            {
                float height = game.Random(350);

                float offsetX = game.Random(500) - 250;
                float offsetZ = game.Random(500) - 250;

                Vector3 pos = new Vector3(
                    this.position.X + offsetX,
                    this.position.Y + height,
                    this.position.Z + offsetZ);

                Color color = new Color(
                    (byte)(100 + game.Random(100)),
                    (byte)(70 + game.Random(70)),
                    (byte)(0 + game.Random(50)),
                    255);
                particles[i].Initialize(pos, color);
                currentParticles++;
            }

            // The remaining particles start inactive and are revealed 15 per Update.
            for (int i = 2000; i < maxParticles; i++)
            {
                float height = game.Random(350);
                // Radius grows with height. For example, height 300 gives 300 + game.Random(110) +
                // 50, so the funnel widens upward.
                float radius = height + game.Random((int)(height / 3) + 10) + height/6;
                
                // Angles run up to 6.2 radians, just short of a full turn.
                float angle = (game.Random(6200) / 1000.0f);

                float offsetX = (float)(Math.Sin(angle) * radius);
                float offsetZ = (float)(Math.Cos(angle) * radius);

                Vector3 pos = new Vector3(
                    position.X + offsetX ,
                    position.Y + height,
                    position.Z + offsetZ);

                Color color = new Color(
                    (byte)(100 + game.Random(100)),
                    (byte)(70 + game.Random(70)),
                    (byte)(0 + game.Random(50)),
                    255);

                particles[i].Initialize(pos, color);
            }

            this.Dead = false;
        }

        public override void Update()
        {
            base.Update();
            // Moves speed units along +X per Update, regardless of frame time.
            position.X += speed;

            game.audioEngine.MoveSound(cue, this.position);

            // Starting from 2000, the count grows by 15 per update until it reaches 5990 and
            // stops.
            if (currentParticles < maxParticles - 15)
            {
                currentParticles += 15;
            }

            int dead = 0;

            for (int i = 0; i < currentParticles; i++)
            {
                this.particles[i].Update();
                this.spriteArray[i].Position = this.particles[i].Position;
                this.spriteArray[i].Color = this.particles[i].Color;
                if (particles[i].Dead)
                {
                    dead++;
                }
            }

            if (dead == currentParticles)
            {
                this.Dead = true;
            }

            float activeFraction = ((float)currentParticles) / (float)maxParticles;
            
            // Lifting waits until at least half the pool is active, that is 3000 particles or
            // about 67 updates after Initialize.
            if (activeFraction < 0.5)
            {
                return;
            }

            for (int i = 0; i < game.actorEngine.Actors.Count; i++)
            {
                Actor a = game.actorEngine.Actors[i];
                // Only skinned actors are affected, and player one is skipped while
                // Fields.InRealTime is false at its position.
                if(!a.skinned) continue;
                if (a == game.Players[0] && !game.Fields.InRealTime(a.position))
                {
                    continue;
                }
                // Distance is measured in X and Z only, so height does not affect the 200-unit
                // reach.
                if (Vector2.Distance(new Vector2(a.position.X, a.position.Z), 
                                     new Vector2(this.position.X, this.position.Z)) 
                    < 200)
                {
                    a.airborne = true;
                    // Pull strength scales with the elapsed time Fields reports at the actor's
                    // position.
                    float factor = game.Fields.GetElapsedTime(ref a.position);

                    float rot = (float)Math.Atan2(a.position.X - this.position.X, 
                                                  a.position.Z - this.position.Z);

                    // On first contact the rag doll is reset, relaxed and given an upward force of
                    // 100 on its first three parts. On later frames their Magnitude is held at 60.
                    if (a.ragDoll.Relax == false)
                    {
                        a.ragDoll.Reset();
                        a.ragDoll.Relax = true;

                        for(int j=0;j<3;j++)
                        {
                            a.ragDoll.Parts[j].AddForce(Vector3.Up, 100);
                        }

                    }
                    else
                    {
                        for (int j = 0; j < 3; j++)
                        {
                            a.ragDoll.Parts[j].Magnitude = 60;
                        }
                    }

                    // Adding 0.5 radians to the actor's angle around the centre puts the target
                    // ahead of it on a 150-unit circle, so caught actors circle the twister.
                    rot += 0.5f;

                    Vector3 targetPos = new Vector3(
                        (float)Math.Sin(rot), 0,
                                       (float)Math.Cos(rot)) * 150;

                    targetPos += this.position;
                    // The part keeps its own height and is raised by factor/10 only between 30
                    // below and 300 above the twister's base, never going below the ground.
                    targetPos.Y = a.ragDoll.Parts[0].Position.Y;
                    float height = game.terrain.GetHeight(ref targetPos);

                    if (targetPos.Y > height)
                    {
                        bool doLift = true;
                        if (a.position.Y > position.Y + 300)
                        {
                            doLift = false;
                        }
                        if (a.position.Y < position.Y - 30)
                        {
                            doLift = false;
                        }

                        if (doLift)
                        {
                            targetPos.Y += factor / 10;
                        }

                        if(targetPos.Y < height)
                        {
                            targetPos.Y = height;
                        }
                        // Each update the first part moves factor/130 of the way to the target;
                        // for example, factor 13 moves it 10%.
                        a.ragDoll.Parts[0].Position += (targetPos - a.ragDoll.Parts[0].Position) * (factor / 130);
                    }
                }
            }
        }

        public override void Draw()
        {
            // Draws opaque point sprites with depth writes, and point sprites are switched back
            // off at the end.
            device.RenderState.AlphaBlendEnable = false;
            device.RenderState.PointSpriteEnable = true;
            device.RenderState.DepthBufferWriteEnable = true;
            device.VertexDeclaration = game.graphicsEngine.vertexDeclaration;

            Matrix worldViewProjection = Matrix.Identity * 
                                         game.graphicsEngine.viewMatrix * 
                                         game.graphicsEngine.projectionMatrix;

            speckEffect.Parameters["WVPMatrix"].SetValue(worldViewProjection);

            speckEffect.Begin();
            speckEffect.CurrentTechnique.Passes[0].Begin();
            // Only the active particles are submitted as a point list.
            device.DrawUserPrimitives(PrimitiveType.PointList, spriteArray, 0, currentParticles);            
            speckEffect.CurrentTechnique.Passes[0].End();
            speckEffect.End();
            device.RenderState.PointSpriteEnable = false;
        }
    }
}
