/*
 * Runs a pooled fireball of up to 1000 Flame particles that is reused by calling Initialize again.
 * Initialize launches the requested number of particles from one point. Update advances the live
 * particles, copies their position and colour into a vertex array, and lets the first sixteen push
 * on actors through actorEngine.Explosion. Draw renders that whole array as additive point
 * sprites. The explosion reports Dead once every slot is dead, and its orange point light dims as
 * the launched particles die.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Fields
{
    public class Explosion : ParticleParent
    {
        /// <summary>
        /// Fixed pool size; Initialize clamps requests to it, and Update and Draw walk every slot.
        /// </summary>
        private int particleCount = 1000;
        private Flame[] particles;
        private Vector3 Position;
        private Effect pointSpriteEffect;
        private Texture2D flameParticle;
        private VertexPositionColor[] spriteArray;
        private FieldsGame game;
        private GraphicsDevice device;
        private int wantedParticles;
        /// <summary>
        /// Sixteen fixed launch directions. The particles in the first sixteen slots follow them
        /// and act as the blast's collision probes in Update.
        /// </summary>
        private Vector3[] probes = {new Vector3(1,0,0), new Vector3(1,1,0), new Vector3(-1,1,0), new Vector3(-1,0,0),
                                  new Vector3(1,0,1), new Vector3(1,1,1), new Vector3(-1,1,1), new Vector3(-1,0,1),
                                  new Vector3(0,0,1), new Vector3(0,1,1), new Vector3(0,1,-1), new Vector3(0,0,-1),
                                  new Vector3(-1,0,-1), new Vector3(-1,1,-1), new Vector3(1,0,-1), new Vector3(0,1,0)};
        private int maxVelocity;
        private int maxLifeSpan;

        public Explosion(FieldsGame game)
        {
            this.game = game;

            particles = new Flame[particleCount];
            spriteArray = new VertexPositionColor[particleCount];

            for (int i = 0; i < particleCount; i++)
            {
                particles[i] = new Flame(game);
            }

            // Starts dead so that nothing is simulated or lit before Initialize.
            Dead = true;
        }

        public void Initialize(Vector3 position, int wantedParticles, int maxVelocity, int maxLifeSpan)
        {
            Position = position;
            this.maxVelocity = maxVelocity;
            this.maxLifeSpan = maxLifeSpan;

            device = game.graphicsEngine.device;
            pointSpriteEffect = game.graphicsEngine.FlameEffect;
            flameParticle = game.graphicsEngine.FlameParticle;

            // A request above 1000 is cut to 1000, and slots at or past the request are left as
            // they were.
            if (wantedParticles > particleCount)
                wantedParticles = particleCount;

            this.wantedParticles = wantedParticles;
            for (int i = 0; i < wantedParticles; i++)
            {
                Vector3 dir;
                float velocity;
                float lifespan;
                Vector3 offset;
                if (i < probes.Length)
                {
                    // Probes move at half the maximum speed (integer division, so 7 gives 3) for
                    // half the lifespan. They start a quarter of maxVelocity out along their
                    // direction before it is normalized, so diagonal probes start further out.
                    dir = probes[i];
                    velocity = maxVelocity/2;
                    lifespan = maxLifeSpan * 0.5f;
                    offset = dir * maxVelocity * 0.25f;
                }
                else
                {
                    // A random spread of directions, normalized below.
                    dir = new Vector3(game.Random(10000) - 5000, game.Random(5000), game.Random(5000));
                    // Speed is (1 - r²) × maxVelocity with r = Random(maxVelocity)/maxVelocity,
                    // which favours fast particles. With maxVelocity 100, a roll of 50 gives 75
                    // and a roll of 90 gives 19.
                    velocity = (float)(1 - Math.Pow((float)game.Random(maxVelocity) / (float)maxVelocity, 2)) * maxVelocity;
                    // The lifespan is half of maxLifeSpan plus a random amount from
                    // game.Random(maxLifeSpan / 2).
                    lifespan = game.Random(maxLifeSpan / 2) + (maxLifeSpan / 2);
                    offset = new Vector3(game.Random(30) - 15,game.Random(30) - 15, game.Random(30) - 15);
                }

                // Only non-zero vectors are normalized, because normalizing a zero vector yields
                // NaN components.
                if (dir != Vector3.Zero) dir.Normalize();
                float rot = MathHelper.ToRadians(game.Random(360));
                // Takes the opposite sign of the X direction, and is 0 for directions with no X
                // part, such as the straight-up probe.
                float mult = -Math.Sign(dir.X);

                particles[i].Initialize(velocity, 1, Position + offset, dir, lifespan, rot, mult);
                
                spriteArray[i].Position = particles[i].Position;
                spriteArray[i].Color = particles[i].Color;

                // Only reached when at least one particle is requested, so a request for zero
                // leaves Dead unchanged.
                Dead = false;
            }
        }

        public override void Update()
        {
            base.Update();

            int deadCount = 0;
            for (int i = 0; i < particleCount; i++)
            {
                if (!particles[i].Dead)
                {
                    particles[i].Update();
                    spriteArray[i].Position = particles[i].Position;
                    spriteArray[i].Color = particles[i].Color;

                    // Check fire probes for collision
                    if (i < probes.Length)
                    {
                        // The reach grows as the probe fades: alpha 255 gives 0.5 and alpha 0
                        // gives 128.
                        float effDist = (256 - particles[i].Color.A) * 0.5f;
                        game.actorEngine.Explosion(particles[i].Position,particles[i].Direction,effDist,this);
                    }
                } 
                else 
                {
                    deadCount++;
                }
            }

            if (deadCount == particleCount)
                Dead = true;

            Vector3 lightColor = new Vector3(1.0f, 0.35f, 0);
            // deadCount also counts the slots never started, so this is the share of started
            // particles still alive. With 200 wanted and 100 dead, deadCount is 900 and fadeVal is
            // 0.5.
            float fadeVal = 1 - ((float)(deadCount - particleCount + wantedParticles) / (float)wantedParticles);
            game.graphicsEngine.PointLight(Position,lightColor*fadeVal);
        }

        public override void Draw()
        {
            // Additive blending with depth writes off lets overlapping flames brighten each other
            // instead of hiding one another.
            device.RenderState.PointSpriteEnable = true;
            device.RenderState.PointSize = 128;

            device.RenderState.AlphaBlendEnable = true;
            device.RenderState.AlphaBlendOperation = BlendFunction.Add;

            device.RenderState.SourceBlend = Blend.SourceAlpha;
            device.RenderState.DestinationBlend = Blend.One;
            device.RenderState.DepthBufferWriteEnable = false;

            // Source zero and destination one leave the target's alpha channel as it was.
            device.RenderState.SeparateAlphaBlendEnabled = true;
            device.RenderState.AlphaDestinationBlend = Blend.One;
            device.RenderState.AlphaSourceBlend = Blend.Zero;

            device.VertexDeclaration = game.graphicsEngine.vertexDeclaration;
            // Particle positions are already in world space, so the world matrix is identity.
            Matrix WVP = Matrix.Identity * game.graphicsEngine.viewMatrix * game.graphicsEngine.projectionMatrix;
            pointSpriteEffect.Parameters["WVPMatrix"].SetValue(WVP);
            pointSpriteEffect.Parameters["SpriteTexture"].SetValue(flameParticle);

            pointSpriteEffect.Begin();
            pointSpriteEffect.CurrentTechnique.Passes[0].Begin();
            // All 1000 vertices are drawn, so dead slots still submit their last position and
            // colour.
            device.DrawUserPrimitives(PrimitiveType.PointList, spriteArray, 0, spriteArray.Length);
            pointSpriteEffect.CurrentTechnique.Passes[0].End();
            pointSpriteEffect.End();

            // Restores the point sprite, depth and blend settings that other drawing expects.
            device.RenderState.PointSpriteEnable = false;
            device.RenderState.DepthBufferWriteEnable = true;
            device.RenderState.SourceBlend = Blend.SourceAlpha;
            device.RenderState.DestinationBlend = Blend.InverseSourceAlpha;
            device.RenderState.AlphaBlendEnable = false;
            device.RenderState.SeparateAlphaBlendEnabled = false;
        }

        
    }    

}
