/*
 * Boss built on Ninja. Once player one is past X 11200, it spawns up to 30 extra Ninja actors near
 * itself; it ignores shots while lifting its sword, and when killed it sends every Ninja in the
 * actor list to "flee". Its base update runs with 2.7 times the tick's dt. In near darkness it
 * makes the first five actors call NextSlowTarget when their current target is in real time. The
 * constructor gives each mesh part a clone of a shadow effect, and Draw sets that effect's
 * "Shadow" and "Fade" parameters from Invulnerable and the light level.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using SkinnedModel;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Input;
using Fields.AI;

namespace Fields.Actors
{
    class NinjaBoss : Ninja
    {
        /// <summary>
        /// Counts down in real elapsed time; the first spawn waits 8000 ms, and later ones wait
        /// game.Random(2000).
        /// </summary>
        float ninjaTimer = 8000;

        /// <summary>
        /// Total Ninjas spawned; spawning stops at 30.
        /// </summary>
        int ninjaCounter;

        protected override void InitParams()
        {
            base.InitParams();
            Automation.SetBehaviour("ninja_boss");
            this.scale = 1.25f;
            // Update sets Targetable back to true on every tick.
            Targetable = false;
        }

        public override void Action(string action)
        {
            switch (action)
            {
                case "shot":
                    {
                        // While the sword is raised, a shot only resets the rag doll and costs no
                        // Life.
                        if (CurrentAction == "liftsword")
                        {
                            ragDoll.Reset();
                            return;
                        }
                        Life -= 2;
                        if (Life <= 0)
                        {  
                            // NinjaBoss derives from Ninja, so this loop also gives the boss
                            // itself the "flee" behaviour before the base "shot" handling runs.
                            for (int i = 0; i < game.actorEngine.Actors.Count; i++)
                            {
                                Ninja ninja = game.actorEngine.Actors[i] as Ninja;

                                if (ninja != null)
                                {
                                    ninja.Automation.SetBehaviour("flee");
                                }
                            }
                            base.Action(action);
                        }
                        else
                        {
                            ragDoll.Reset();

                        }
                    }
                    break;
                case "liftsword":
                    {
                        // freeze is cleared so the lift animation plays; Update sets it again once
                        // the animation reaches 1000 ms.
                        speed = 0;
                        Animate("LiftSword");
                        CurrentAction = action;
                        freeze =false ;
                        break;
                    }
                default:
                    base.Action(action);
                    break;
            }
        }

        public override bool Collision(Vector3 pos, Vector3 dir, float force)
        {
            // Collision returns false before any base handling while Invulnerable is set.
            if (Invulnerable)
                return false;

            return base.Collision(pos, dir, force);
        }

        public override void Update(float dt)
        {
            IdleTime = 0;
            // game.Fields.GetRealElapsedTime is used instead of dt, so the spawn pace is
            // independent of the 2.7 dt scaling below.
            float realTime = game.Fields.GetRealElapsedTime();

            ninjaTimer -= realTime;

            if (ninjaTimer < 0 && ninjaCounter<30 && !game.Players[0].shot && game.Players[0].position.X>11200)
            {
                // Spawns 400 units ahead in X; half the time it moves to 400 behind instead and
                // turns about half a turn (3.141 radians) to face back.
                Vector3 ninpos = new Vector3(position.X+400, position.Y, position.Z);
                Ninja ninja = (Ninja)game.actorEngine.AddActor("Ninja", ninpos);
                if (game.Random(2) == 1)
                {
                    ninja.position.X -= 800;
                    ninja.rotationY += 3.141f;
                }
 
                ninjaCounter++;
                ninjaTimer = game.Random(2000);
            }


            if (CurrentAction == "liftsword")
            {
                // Pause when he raises up his sword

                TimeSpan t = animationPlayer.CurrentTime;
                if (t.TotalMilliseconds >= 1000)
                {

                    freeze = true;
                }

            }
            // Invulnerable starts true and is cleared here on every Update, before base.Update.
            Invulnerable = false;
            
            // Scaled after the spawn timer and sword check, so only base.Update sees the faster
            // time.
            dt *= 2.7f;
            Targetable = true;

            // A LightColor length under 0.1 means near darkness. The loop reads Actors[0] to
            // Actors[4] and looks up each one's target by its TargetedActor index, where -1 means
            // none.
            if (game.graphicsEngine.LightColor.Length() < 0.1f)
            {
                for (int i = 0; i < 5; i++)
                {
                    if (game.actorEngine.Actors[i].TargetedActor != -1)
                    {
                        Actor target = game.actorEngine.Actors[game.actorEngine.Actors[i].TargetedActor];
                        if (game.Fields.InRealTime(target.position))
                            game.actorEngine.Actors[i].Automation.NextSlowTarget();
                    }
                }
            }
            base.Update(dt);
        }

        public override void Draw(Effect effect)
        {
            foreach (ModelMesh mesh in model.Meshes)
            {
                foreach (ModelMeshPart part in mesh.MeshParts)
                {
                    // Both parameters are set on every part before drawing; Fade is half the light
                    // colour's length, so it dims as the light does.
                    part.Effect.Parameters["Shadow"].SetValue(Invulnerable);
                    part.Effect.Parameters["Fade"].SetValue(game.graphicsEngine.LightColor.Length()*0.5f);
                }
            }

            GraphicsDevice device = game.graphicsEngine.device;

            if (Invulnerable)
            {
                // With Invulnerable set, additive blending weighted by source alpha on both sides
                // draws the boss see-through. The alpha channel uses its own factors (source Zero,
                // destination One), which keep the destination alpha.
                device.RenderState.AlphaBlendEnable = true;
                device.RenderState.AlphaBlendOperation = BlendFunction.Add;

                device.RenderState.SourceBlend = Blend.SourceAlpha;
                device.RenderState.DestinationBlend = Blend.SourceAlpha;

                device.RenderState.DepthBufferWriteEnable = true;

                device.RenderState.SeparateAlphaBlendEnabled = true;
                device.RenderState.AlphaDestinationBlend = Blend.One;
                device.RenderState.AlphaSourceBlend = Blend.Zero;
            }
            base.Draw(effect);
            if (Invulnerable)
            {
                // Turns blending back off and resets Shadow to false, so later draws start from
                // the non-blended state.
                device.RenderState.AlphaBlendEnable = false;
                device.RenderState.AlphaBlendOperation = BlendFunction.Add;
                device.RenderState.SeparateAlphaBlendEnabled = false;
                device.RenderState.AlphaTestEnable = false;

                foreach (ModelMesh mesh in model.Meshes)
                {
                    foreach (ModelMeshPart part in mesh.MeshParts)
                    {
                        part.Effect.Parameters["Shadow"].SetValue(false);
                    }
                }
            }
        }

        protected override Actor GetClone()
        {
            return new NinjaBoss();
        }

        public bool Invulnerable = true;

        //constuctors
        public NinjaBoss() { }
        public NinjaBoss(string AssetPath, FieldsGame game)
            :base(AssetPath,game)
        {
            // Each part gets its own Clone of the loaded effect, so parameters set on one part
            // don't affect another. The texture is read from the old effect first because that
            // effect is replaced on the next line.
            Effect shadowEffect = game.Content.Load<Effect>("Effects/Shadow");

            foreach (ModelMesh mesh in model.Meshes)
            {
                foreach (ModelMeshPart meshpart in mesh.MeshParts)
                {
                    Effect oldEffect = meshpart.Effect;
                    Texture2D texture =  oldEffect.Parameters["Texture"].GetValueTexture2D();
                    meshpart.Effect = shadowEffect.Clone(game.graphicsEngine.device);
                    meshpart.Effect.Parameters["Texture"].SetValue(texture);
                    meshpart.Effect.Parameters["Shadow"].SetValue(false);
                }
            }
        }
    }
}
