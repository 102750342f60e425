/*
 * Owns every particle effect and runs their updates on worker threads. Tracers, explosions, dirt
 * clouds and plagues live in fixed pools reused in rotation. A twister, blast ring and flying
 * rocks exist once each and are reinitialized in place. Other one-off effects go in a list. Each
 * Update waits for every worker to finish the previous frame, prunes dead effects, queues each
 * live one to a worker in turn and starts them; Draw renders on the calling thread. Initialize
 * must run first, since it builds the pools, loads models and creates the workers.
 */
#region Using Statements
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Storage;
using Microsoft.Xna.Framework.Graphics;
using System.Collections.Generic;
#endregion

namespace Fields
{
    public class ParticleEngine
    {
        #region Declarations

        /// <summary>
        /// One-off effects added by the Add methods; removed by ClearDead once Dead.
        /// </summary>
        List<ParticleParent> particleParents;

        DirtCloud[] dirtClouds;
        /// <summary>
        /// Index of the next pool slot to reuse; the oldest slot is overwritten even if still
        /// alive.
        /// </summary>
        int dirtCloudUpto;
        
        Explosion[] explosions;
        int explosionUpto;

        Tracer[] tracers;
        int tracerUpto;

        Plague[] plagues;
        int plagueUpto;

        Twister twister;
        BlastRing blastRing;
        FlyingRocks flyingRocks;

        ThreadWorker[] threadWorkers;
        /// <summary>
        /// Counter for spreading queued work across workers.
        /// </summary>
        int nextWorker = 0;
        public string coreAlloc;

        #endregion

        #region Particle Containers

        int dirtCloudCount = 8;
        int explosionCount = 4;
        int tracerCount = 50;
        int plagueCount = 2;
        /// <summary>
        /// One ThreadWorker is built per entry, each given that value, so the array length sets the
        /// worker count.
        /// </summary>
        int[] cores = new int[]{ 3, 4, 5 };

        #endregion

        #region Game

        FieldsGame game;

        #endregion

        #region Constructor

        public ParticleEngine(FieldsGame game)
        {
            this.game = game;

            particleParents = new List<ParticleParent>();

            dirtClouds = new DirtCloud[dirtCloudCount];
            explosions = new Explosion[explosionCount];
            tracers = new Tracer[tracerCount];
            plagues = new Plague[plagueCount];
            threadWorkers = new ThreadWorker[cores.Length];
        }

        /// <summary>
        /// Discards all effects and rebuilds every pool. The Upto indexes keep their values, which
        /// stay in range since pool sizes do not change.
        /// </summary>
        private void NewParents()
        {
            particleParents.Clear();

            for (int p = 0; p < dirtCloudCount; p++)
            {
                dirtClouds[p] = new DirtCloud(game);
            }

            for (int p = 0; p < explosionCount; p++)
            {
                explosions[p] = new Explosion(game);
            }

            for (int p = 0; p < tracerCount; p++)
            {
                tracers[p] = new Tracer(game);
            }

            for (int p = 0; p < plagueCount; p++)
            {
                plagues[p] = new Plague(game);
            }

            twister = new Twister(game);
            blastRing = new BlastRing(game);

            flyingRocks = new FlyingRocks(game);
        }

        #endregion

        #region Initialize
        /// <summary>
        /// Initialize
        /// </summary>
        public void Initialize()
        {
            NewParents();

            // Model fields stay null until this runs, so anything drawing with them needs
            // Initialize first.
            LoadParticleModels();

            for (int i = 0; i < cores.Length; i++)
            {
                threadWorkers[i] = new ThreadWorker(cores[i]);
            }
        }

        public void Restart()
        {
            NewParents();
        }

        /// <summary>
        /// Stops each worker; needs Initialize to have created them.
        /// </summary>
        public void Die() 
        {

            for (int i = 0; i < cores.Length; i++)
            {
                threadWorkers[i].Die();
            }
        }
        #endregion

        #region Add Particle Parents

        public void AddPhaser(Vector3 origin, Vector3 target, Vector3 color)
        {
            particleParents.Add(new Phaser(origin, target, color, game));
        }

        public void AddRocket(Vector3 position, Vector3 direction)
        {
            particleParents.Add(new Rocket(position, direction, game));
        }

        /// <summary>
        /// With 50 tracers, after slot 49 the index wraps to 0, so the 51st call reuses the first
        /// tracer.
        /// </summary>
        public Tracer AddTracer(Vector3 origin, Vector3 destination, Vector3 color, Actor shotBy)
        {
            Tracer newTracer = tracers[tracerUpto];
            newTracer.Initialize(origin, Vector3.Normalize(destination - origin), color, shotBy);
            
            if (tracerUpto >= tracerCount - 1)
            {
                tracerUpto = 0;
            }
            else
            {
                tracerUpto++;
            }
            
            return newTracer;
        }

        public void AddExplosion(Vector3 position, int particleCount, int maxVelocity, int maxLifeSpan) 
        {
            explosions[explosionUpto].Initialize(position, particleCount, maxVelocity, maxLifeSpan);

            if (explosionUpto >= explosionCount - 1)
            {
                explosionUpto = 0;
            }
            else
            {
                explosionUpto++;
            }

            // Each explosion also sends a vibration request to every controller.
            foreach (Controls controller in game.Controllers)
            {
                controller.AddVibrate(1000, 0.3f);
            }

        }

        public void AddDirtCloud(Vector3 position)
        {
            dirtClouds[dirtCloudUpto].Initialize(position);

            if (dirtCloudUpto >= dirtCloudCount - 1)
            {
                dirtCloudUpto = 0;
            }
            else
            {
                dirtCloudUpto++;
            }
        }

        /// <summary>
        /// Only one blast ring exists, so a new call restarts it wherever it was.
        /// </summary>
        public void AddBlastRing(Vector3 position) 
        {
            blastRing.Initialize(position);
        }

        public void AddFire(Vector3 position)
        {
            particleParents.Add(new Fire(position, 60, game));
        }

        public void AddFireBlast(FireBlast fb)
        {
            particleParents.Add(fb);
        }

        public void AddGrassField(GrassField grassField)
        {
            particleParents.Add(grassField);
        }

        public void AddFlyingRocks(Vector3 position)
        {
            flyingRocks.Initialize(position);
        }

        /// <summary>
        /// Unlike the pooled effects, each call creates a new Rain, so repeated calls add more.
        /// </summary>
        public Rain AddRain(int maxDrops)
        {
            Rain rain = new Rain(maxDrops, game);
            particleParents.Add(rain);
            return rain;
        }

        public Twister AddTwister(Vector3 position)
        {
            twister.Initialize(position);
            return twister;
        }

        public Plague AddPlague(Vector3 position)
        {
            Plague plague = plagues[plagueUpto];
            plague.Initialize(position);

            if (plagueUpto >= plagueCount - 1)
            {
                plagueUpto = 0;
            }
            else
            {
                plagueUpto++;
            }

            return plague;
        }
        #endregion

        #region Queueing

        private void QueueWork(ParticleParent[] pp) 
        {
            for (int i = 0; i < pp.Length; i++) 
            {
                QueueWork(pp[i]);
            }
        }

        /// <summary>
        /// Dead effects are never queued, so workers do no work on them.
        /// </summary>
        private void QueueWork(ParticleParent pp) 
        {
            if (!pp.Dead) 
            {
                // Round-robin over workers; nextWorker is reset to 0 each frame so the spread
                // starts from the first worker every time.
                threadWorkers[nextWorker++ % cores.Length].workQueue.Enqueue(pp);
            }
        }

        #endregion

        #region Update

        /// <summary>
        /// Waiting on every worker means list changes below never happen while workers are
        /// iterating effects.
        /// </summary>
        public void Update()
        {
            for (int i = 0; i < cores.Length; i++)
            {
                threadWorkers[i].finished.WaitOne();

                // Reset rearms the signal so the next frame waits again until the worker sets it.
                threadWorkers[i].finished.Reset();
            }

            // Field and actor cleanup runs here too, while no worker is touching anything.
            ClearDead();
            game.Fields.ClearDead();
            game.actorEngine.ClearDead();

            nextWorker = 0;

            QueueWork(dirtClouds);
            QueueWork(explosions);
            QueueWork(tracers);
            QueueWork(plagues);

            QueueWork(twister);

            QueueWork(blastRing);

            QueueWork(flyingRocks);

            for (int i = 0; i < particleParents.Count; i++)
            {
                QueueWork(particleParents[i]);
            }

            // Workers start only after all queues are filled, so no worker sees a half-filled
            // frame.
            for (int i = 0; i < cores.Length; i++)
            {
                threadWorkers[i].Go();
            }
        }

        private void ClearDead()
        {
            for (int i = particleParents.Count - 1; i >= 0; i--)
            {
                if (particleParents[i].Dead)
                {
                    particleParents.Remove(particleParents[i]);
                }
            }
        }

        #endregion

        #region Draw

        public void Draw()
        {
            // List entries are drawn without a Dead check; dead ones remain until the next Update
            // prunes them.
            for (int i = 0; i < particleParents.Count; i++)
            {
                particleParents[i].Draw();
            }

            for (int i = 0; i < tracerCount; i++)
            {
                if (!tracers[i].Dead)
                {
                    tracers[i].Draw();
                }
            }

            for (int i = 0; i < dirtCloudCount; i++)
            {
                if (!dirtClouds[i].Dead)
                {
                    dirtClouds[i].Draw();
                }
            }

            for (int i = 0; i < explosionCount; i++)
            {
                if (!explosions[i].Dead)
                {
                    explosions[i].Draw();
                }
            }

            for (int i = 0; i < plagueCount; i++)
            {
                if (!plagues[i].Dead)
                {
                    plagues[i].Draw();
                }
            }

            if (!twister.Dead)
            {
                twister.Draw();
            }

            if (!blastRing.Dead)
            {
                blastRing.Draw();
            }

            if (!flyingRocks.Dead)
            {
                flyingRocks.Draw();
            }
        }
        #endregion

        #region LoadModels

        public Model PhaserModel;
        public Model BulletModel;
        public Model RockModel;
        public Matrix[] RockTransforms;
        public Model RocketModel;
        public Matrix[] RocketTransforms;

        /// <summary>
        /// Bullet and phaser parts share one engine effect each, while rock and rocket parts get
        /// their own cel-shading effect through InitModel.
        /// </summary>
        private void LoadParticleModels()
        {

            BulletModel = game.Content.Load<Model>("models/bullet");
            foreach (ModelMesh mesh in BulletModel.Meshes)
            {
                foreach (ModelMeshPart meshPart in mesh.MeshParts)
                {
                    meshPart.Effect = game.graphicsEngine.BulletEffect;
                }
            }

            PhaserModel = game.Content.Load<Model>("models/phaser");
            foreach (ModelMesh mesh in PhaserModel.Meshes)
            {
                foreach (ModelMeshPart meshPart in mesh.MeshParts)
                {
                    meshPart.Effect = game.graphicsEngine.PhaserEffect;
                }
            }

            RockModel = game.Content.Load<Model>("models/rock");
            InitModel(RockModel, ref RockTransforms);

            RocketModel = game.Content.Load<Model>("models/rocket");
            InitModel(RocketModel, ref RocketTransforms);
        }

        void InitModel(Model model, ref Matrix[] transforms)
        {
            foreach (ModelMesh mesh in model.Meshes)
            {
                foreach (ModelMeshPart meshPart in mesh.MeshParts)
                {
                    // The cast requires the loaded model to carry BasicEffect, whose texture is
                    // moved to the new effect.
                    BasicEffect origEffect = (BasicEffect)meshPart.Effect;
                    Texture2D modelTexture = origEffect.Texture;
                    // ContentManager returns one cached instance per asset, so each part gets a
                    // clone; without it every part would show the last texture set.
                    meshPart.Effect = game.Content.Load<Effect>("effects/cellshader").Clone(game.graphicsEngine.device);
                    meshPart.Effect.Parameters["Texture"].SetValue(modelTexture);
                }
            }

            // Absolute bone transforms are computed once here, so drawing can reuse them without
            // recomputing.
            transforms = new Matrix[model.Bones.Count];
            model.CopyAbsoluteBoneTransformsTo(transforms);
        }

        #endregion

    }
}
