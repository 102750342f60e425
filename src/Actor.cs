#region File Description
//-----------------------------------------------------------------------------
// Actor.cs
//-----------------------------------------------------------------------------
#endregion

#region Using Statements
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Design;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.GamerServices;
using SkinnedModel;
using Fields.AI;


#endregion

namespace Fields
{

    /// <summary>
    /// A character drawn from either a skinned model, animated through an AnimationPlayer and a
    /// RagDoll, or a rigid model. CurrentAction is a string state that Action changes and Update
    /// reads each frame. Update handles ragdoll recovery, movement with blocking tests, falling,
    /// reloading, automation, aiming and animation, in that order. Times are in milliseconds.
    /// </summary>
    public class Actor
    {

        public Model model;
        /// <summary>
        /// Absolute bone transforms, used only when drawing a rigid model. Clones share this array
        /// with the actor they were cloned from.
        /// </summary>
        protected Matrix[] transforms;
        protected Matrix[] bones;
        protected List<Texture2D> modelTextures;

        public Vector3 position;
        public float rotationY;
        public float RollDirection;
        /// <summary>
        /// Progress through a roll, from 0 to 1. RollRotate advances it by dt/500, so a roll lasts
        /// 500 ms.
        /// </summary>
        float rollPhase;
        /// <summary>
        /// Distance moved per 15 ms of dt. At runSpeed 2.1 with dt 30, the actor moves 4.2 units.
        /// </summary>
        public float speed;
        public float runSpeed;
        protected float rollSpeed;

        public bool airborne;
        /// <summary>
        /// Only Y is used here, in units per second. Fall integrates it under gravity.
        /// </summary>
        public Vector3 velocity;

        public bool shot;
        /// <summary>
        /// Set by Fall when an actor that is not the player drops below -1000.
        /// </summary>
        public bool Dead;
        protected bool freeze;
        public RagDoll ragDoll;
        public BoundingSphere boundingSphere;

        public Automation Automation;
        public Vector3 Target;

        public float Accuracy;
        public float JumpVelocity;
        /// <summary>
        /// Milliseconds spent in "stop". Update switches to "idle" above 7000. InitParams seeds it
        /// with game.Random(7000), so clones start partway toward that threshold.
        /// </summary>
        public float IdleTime;
        public string CurrentAction;

        public Vector3 TracerColor;

        public float Life = 100;
        protected Explosion lastExplosion;
        /// <summary>
        /// Index into game.actorEngine.Actors, or -1 when nothing is targeted. AimGun,
        /// GetPosAsTarget lookups and the "shotAt" report depend on this index.
        /// </summary>
        public int TargetedActor = -1;

        protected string shootSound;
        public bool Replicated;

        protected Cue shootCue;
        protected Cue thudCue;

        public AnimationPlayer animationPlayer;
        protected bool Aiming = true;
        /// <summary>
        /// Shoulder offset in the actor's own frame. AimGun rotates it by rotationY and adds it to
        /// position.
        /// </summary>
        protected Vector3 ShoulderPos;
        /// <summary>
        /// Muzzle offset from position, computed as the rotated shoulder plus ArmLength along the
        /// aim direction. Tracers start at position + GunPos.
        /// </summary>
        public Vector3 GunPos;
        protected float ArmLength;

        public int MaxRounds;
        public int RoundsLeft;
        public bool Reloading;
        /// <summary>
        /// Milliseconds accumulated while Reloading. The magazine refills once this passes 1200.
        /// </summary>
        float reloadTime;

        /// <summary>
        /// Minimum time in ms between shots, checked against firingTimer, which Update increases by
        /// dt.
        /// </summary>
        protected float firingRate;
        protected float firingTimer;
        protected SkinningData skinningData;
        protected Matrix rotation;
        protected AnimationClip clip;

        public bool skinned;
        public float scale;

        public bool Targetable;

        protected FieldsGame game;
        public float LifeTimer;

        /// <summary>
        /// Copies the shared assets into a clone. The textures go into a new list but are the same
        /// texture objects. The transforms array and skinningData are shared. A skinned clone gets
        /// its own AnimationPlayer. Automation is built with this actor as the third argument.
        /// </summary>
        protected virtual void CopyParams(Actor clone)
        {
            #region assetlisting

            clone.game = game;
            clone.model = model;
            clone.modelTextures = new List<Texture2D>();
            foreach (Texture2D tex in modelTextures)
            {
                clone.modelTextures.Add(tex);
            }
            clone.skinningData = skinningData;
            clone.transforms = transforms;
            if (skinningData != null)
            {
                clone.skinned = true;
                clone.animationPlayer = new AnimationPlayer(skinningData);
                clone.bones = animationPlayer.GetSkinTransforms();
            }
            else
            {
                clone.skinned = false;
            }
            clone.Automation = new Automation(clone, game, this);
            #endregion
        }

        /// <summary>
        /// Sets per-type defaults. ShoulderPos and ArmLength are multiplied by scale only after
        /// scale is assigned. For example, ArmLength 50 × 1.2 = 60. Overrides that set these after
        /// calling the base keep their unscaled values.
        /// </summary>
        protected virtual void InitParams()
        {
            IdleTime = game.Random(7000);
            #region Variable Setup
            boundingSphere = new BoundingSphere(new Vector3(0, 51, 0), 51);

            ArmLength = 50;
            ShoulderPos = new Vector3(-13, 81, 0);

            TracerColor = new Vector3(1, 0, 0);

            runSpeed = 2.1f;
            rollSpeed = 1.9f;
            JumpVelocity = 400;
            scale = 1.2f;
            ShoulderPos *= scale;
            ArmLength *= scale;

            Targetable = true;
            #endregion

            Accuracy = 4;
            shootSound = "shot2";
            MaxRounds = 6;
            firingRate = 400;
        }

        /// <summary>
        /// Factory hook that subclasses override, so Clone builds an instance of the right derived
        /// type.
        /// </summary>
        protected virtual Actor GetClone()
        {
            return new Actor();
        }

        /// <summary>
        /// The order matters. CopyParams supplies game and Automation, and InitParams reads both.
        /// The ragdoll is built afterwards so it picks up clone.scale. The clone then starts in
        /// "stop" before its behaviour begins.
        /// </summary>
        public Actor Clone()
        {
            Actor clone = GetClone();

            CopyParams(clone);
            clone.InitParams();
            if (clone.ragDoll == null)
            {
                clone.ragDoll = new RagDoll(clone, game, clone.scale);
            }
            clone.Action("stop");
            clone.Automation.StartBehaviour();

            return clone;
        }

        public Actor()
        {
        }

        /// <summary>
        /// Loads the model and collects one texture per mesh part, in mesh-then-part order. Draw
        /// relies on that same order through its running index. An unskinned model returns early,
        /// with no AnimationPlayer and no initial action.
        /// </summary>
        public Actor(string AssetPath, FieldsGame game)
        {
            this.game = game;
            ragDoll = new RagDoll(this, game, scale);
            Automation = new Automation(this, game);
            #region Variable Setup

            model = game.Content.Load<Model>(AssetPath);
            transforms = new Matrix[model.Bones.Count];
            model.CopyAbsoluteBoneTransformsTo(transforms);
            skinningData = model.Tag as SkinningData;
            modelTextures = new List<Texture2D>();
            foreach (ModelMesh mesh in model.Meshes)
            {
                foreach (ModelMeshPart part in mesh.MeshParts)
                {
                    Texture2D tex;
                    // BasicEffect exposes Texture directly. Any other effect is read through its
                    // "Texture" parameter.
                    if (part.Effect is BasicEffect)
                    {
                        tex = (part.Effect as BasicEffect).Texture;
                    }
                    else
                    {
                        tex = part.Effect.Parameters["Texture"].GetValueTexture2D();
                    }
                    modelTextures.Add(tex);


                }
            }
            if (skinningData == null)
            {
                skinned = false;
                return;
            }
            skinned = true;




            animationPlayer = new AnimationPlayer(skinningData);

            Action("idle");

            #endregion
        }

        /// <summary>
        /// Looks the clip up by name and restarts playback only when it differs from the current
        /// clip. Repeated calls with the same animation therefore do not rewind it. Does nothing
        /// for rigid models.
        /// </summary>
        public void Animate(string animation)
        {
            if (skinned)
            {
                clip = skinningData.AnimationClips[animation];
                if (animationPlayer.CurrentClip != clip)
                {
                    animationPlayer.StartClip(clip);
                }
            }
        }

        /// <summary>
        /// A string-driven state machine. Repeating the current action is ignored. "shot" skips the
        /// guards below. Every other action is rejected during a roll, while the ragdoll is
        /// relaxed, and while standing up. From "sit", any request other than "stand" is turned
        /// into "stand".
        /// </summary>
        public virtual void Action(string action)
        {
            if (action == CurrentAction)
                return;

            if (action != "shot")
            {
                if (CurrentAction == "roll")
                {
                    return;
                }
                if (ragDoll != null)
                {
                    if (ragDoll.Relax)
                    {
                        return;
                    }
                }
                if (CurrentAction == "stand")
                {
                    return;
                }
                if (CurrentAction == "sit")
                {
                    if (action != "stand")
                    {
                        Action("stand");
                        return;
                    }
                }
            }
            // Any action that gets past the guards clears freeze, so animation time runs again.
            freeze = false;

            switch (action)
            {
                case "jump":
                    if (!airborne)
                    {
                        // Fall integrates this upward velocity and calls Action again on landing,
                        // choosing stop, walk or run.
                        velocity.Y = JumpVelocity;
                        airborne = true;
                        Animate("Jump");
                        CurrentAction = action;
                    }
                    break;


                case "duck":
                    if (!airborne)
                    {
                        Animate("Duck");
                        CurrentAction = action;
                    }
                    break;

                // No clip is played here. The tumble comes from bone manipulators in RollRotate,
                // and the direction comes from RollDirection.
                case "roll":
                    if (!airborne)
                    {
                        rollPhase = 0.0f;
                        speed = rollSpeed;
                        CurrentAction = action;
                    }
                    break;
                // Plays the "Stand" clip with speed 0. Update issues "stand" next, and 900 ms into
                // that clip it returns to "stop".
                case "sit":
                    if (!airborne)
                    {
                        Animate("Stand");
                        speed = 0.0f;
                        CurrentAction = action;
                    }
                    break;
                case "stand":
                    if (CurrentAction == "sit")
                    {
                        CurrentAction = action;
                    }
                    break;



                case "run":
                    {
                        speed = runSpeed;
                        if (!airborne)
                        {
                            Animate("Run");
                            CurrentAction = action;
                        }
                    }
                    break;
                case "walk":
                    {
                        // Walk moves at 40% of run speed, which is 0.84 with the default runSpeed.
                        speed = runSpeed * 0.4f;
                        if (!airborne)
                        {
                            Animate("Walk");
                            CurrentAction = action;
                        }
                    }
                    break;
                case "stop":
                    {
                        speed = 0;
                        if (!airborne)
                        {
                            Animate("Idle");
                            CurrentAction = action;
                        }
                    }
                    break;
                case "idle":
                    {
                        Animate("Idle");
                        speed = 0;
                        CurrentAction = action;
                    }
                    break;
                case "shoot":
                    if (!Reloading)
                    {
                        // A shot fires only once firingTimer exceeds firingRate, at most once
                        // every 400 ms by default.
                        if (firingTimer > firingRate)
                        {
                            firingTimer = 0;
                            if (shootCue != null)
                            {
                                shootCue.Dispose();
                            }
                            shootCue = game.audioEngine.Play3D(shootSound, position);

                            Vector3 toTarget = Target - position;
                            // The spread grows with distance and shrinks with Accuracy. At 400
                            // units with Accuracy 4, spread = 100, so each axis is offset by
                            // Random(100) - 50, about ±50.
                            float spread = toTarget.Length() / Accuracy;
                            // Target is jittered in place. AimGun reassigns it from the targeted
                            // actor every frame, so the offset does not accumulate.
                            Target.X += game.Random((int)spread) - (spread / 2);
                            Target.Y += game.Random((int)spread) - (spread / 2);
                            Target.Z += game.Random((int)spread) - (spread / 2);

                            game.particleEngine.AddTracer(position + GunPos, Target, TracerColor, this);

                            if (TargetedActor != -1)
                            {
                                // Tells the targeted actor's current behaviour that it is being
                                // shot at, if it has one.
                                if (game.actorEngine.Actors[TargetedActor].Automation.currentBehaviour != null)
                                {
                                    game.actorEngine.Actors[TargetedActor].Automation.currentBehaviour.ReportEvent("shotAt", "");
                                }
                            }
                            // Emptying the magazine starts a reload straight away.
                            RoundsLeft--;
                            if (RoundsLeft == 0)
                            {
                                Action("reload");
                            }
                            IdleTime = 0;
                        }
                    }
                    break;

                case "reload":
                    // A reload starts only when rounds are missing. The sound plays once, when
                    // Reloading turns on, and Update completes the reload after 1200 ms.
                    if (RoundsLeft < MaxRounds)
                    {

                        if (!Reloading)
                        {
                            Reloading = true;
                            game.audioEngine.Play3D("reload", position);
                        }
                    }
                    break;
                case "shot":
                    Animate("Idle");
                    // Setting shot stops movement, automation and aiming in Update. CurrentAction
                    // becomes "stop" rather than "shot".
                    shot = true;
                    CurrentAction = "stop";
                    break;
            }
        }

        public virtual void Update(float dt)
        {
            LifeTimer += dt;
            // A half turn is added to rotationY for the world matrix that Draw uses.
            rotation = Matrix.CreateRotationY(rotationY + MathHelper.Pi);
            if (skinned)
            {
                if (!shot && ragDoll.Relax)
                {
                    // A relaxed ragdoll outside Z 168–600 or with X below 180 counts as shot.
                    // These are the same limits the movement edge test uses.
                    if (position.Z < 168 || position.Z > 600 || position.X < 180)
                    {
                        Action("shot");
                    }
                    else
                    {
                        // Once the first three parts carry a combined force under 20, the ragdoll
                        // is reset and the actor goes through sit and then stand to get back up.
                        if (ragDoll.Parts[0].Magnitude + ragDoll.Parts[1].Magnitude + ragDoll.Parts[2].Magnitude < 20 && CurrentAction != "sit" && CurrentAction != "stand")
                        {
                            ragDoll.Reset();
                            Action("sit");
                            Action("stand");
                        }
                    }
                }


                if (!shot && CurrentAction != "duck")
                {
                    if (CurrentAction != "sit")
                    {
                        float moveRotation;
                        if (CurrentAction == "roll")
                        {
                            // During a roll the actor moves along RollDirection rather than the
                            // way it faces.
                            moveRotation = RollDirection;
                        }
                        else
                        {
                            moveRotation = rotationY;
                        }
                        if (speed > 0)
                        {


                            // Probes a point 18 units ahead. The tests below run in order and the
                            // first one that matches sets blockReason.
                            Vector3 dir = new Vector3((float)Math.Sin(moveRotation), 0, (float)Math.Cos(moveRotation));
                            Vector3 pos = position + dir * 6 * 3;
                            float height = game.terrain.GetHeight(ref pos);
                            string blockReason = "";
                            bool moveSide = false;
                            // A terrain rise of more than 20 units at the probe point blocks
                            // movement.
                            if ((height - position.Y) > 20)
                            {
                                blockReason = "land";
                            }
                            else if (pos.X / 6 < 30 || pos.X / 6 > 2030)
                            {
                                blockReason = "edge";
                            }
                            else if (pos.Z / 6 < 28 || pos.Z / 6 > 100)
                            {
                                blockReason = "edge";
                                // When moving mostly along X, the Z part is dropped and the actor
                                // slides along the edge at reduced speed. For example, dir (0.8,
                                // 0, 0.6) becomes (0.8, 0, 0), which moves at 80% speed.
                                if (Math.Abs(dir.Z) < Math.Abs(dir.X))
                                {
                                    dir.Z = 0;
                                    moveSide = true;
                                }
                            }
                            else if (game.Fields.HitShield(ref pos))
                            {

                                blockReason = "shield";
                            }
                            else if (game.actorEngine.Collide(pos + boundingSphere.Center + dir * ragDoll.Parts[2].Radius, Vector3.Up, this, 0) != null)
                            {
                                blockReason = "actor";
                            }
                            else if (this is global::Fields.Actors.Player)
                            {
                                // Only the player is stopped by the screen edge, tested 60 units
                                // ahead.
                                if (!game.graphicsEngine.OnScreen(position + dir * 6 * 10))
                                {
                                    blockReason = "off_screen";
                                }
                            }
                            if (blockReason != "")
                            {
                                Automation.ReportEvent("blocked", blockReason);

                                if (!moveSide)
                                {
                                    // A stop request is rejected during a roll by the guard in
                                    // Action. Setting rollPhase to 1 makes the next RollRotate end
                                    // the roll instead.
                                    Action("stop");
                                    if (CurrentAction == "roll")
                                    {
                                        rollPhase = 1;
                                    }
                                }
                                else
                                {
                                    position += dir * speed * (dt / 15.0f);
                                }
                            }
                            else
                            {
                                position += dir * speed * (dt / 15.0f);
                            }
                            // A drop of more than 60 units within 20 units ahead is reported as a
                            // cliff. Movement is not stopped here.
                            float cliffTest = game.terrain.GetFineHeight(position);
                            if (cliffTest - game.terrain.GetFineHeight(position + dir * 20) > 60)
                            {
                                Automation.ReportEvent("blocked", "cliff");
                            }
                        }


                        if (!airborne && speed > 0)
                        {
                            // Moving off ground that is more than 5 units below makes the actor
                            // airborne. Its current velocity.Y is kept, and CurrentAction is set
                            // to "jump" directly.
                            if (position.Y - game.terrain.GetFineHeight(position) > 5)
                            {
                                airborne = true;
                                CurrentAction = "jump";
                                Animate("Idle");
                            }
                            else
                            {
                                Fall(dt);
                            }

                        }
                        else
                        {
                            Fall(dt);
                        }

                    }
                    else
                    {
                        Fall(dt);
                    }
                }
                else
                {
                    if (!shot)
                    {
                        Fall(dt);
                    }
                }

                if (Reloading)
                {
                    reloadTime += dt;
                    if (reloadTime > 1200)
                    {
                        reloadTime = 0;
                        RoundsLeft = MaxRounds;
                        Reloading = false;
                    }
                }

                // Ticks every frame, including while reloading, so the first shot after a reload
                // is not delayed.
                firingTimer += dt;
                ragDoll.Update(dt);

                if (!shot)
                {
                    Automation.Update(dt);
                }
                if (CurrentAction == "stop")
                {
                    IdleTime += dt;
                }
                else
                {
                    IdleTime = 0;
                }
                // After 7000 ms in "stop", the actor switches to "idle", which disables AimGun.
                if (IdleTime > 7000)
                {
                    Action("idle");
                }

                if (CurrentAction != "idle")
                {
                    if (!shot)
                    {
                        AimGun();
                    }
                }

                if (CurrentAction == "roll")
                {
                    RollRotate(dt);
                }
                if (CurrentAction == "stand")
                {
                    // Clearing CurrentAction first is needed because Action rejects everything
                    // while the current action is "stand".
                    TimeSpan time = animationPlayer.CurrentTime;
                    if (time.TotalMilliseconds > 900)
                    {
                        CurrentAction = "";
                        Action("stop");
                    }
                }

                // For these held poses, the clip that is already playing is started again every
                // frame.
                if (CurrentAction == "stop" || CurrentAction == "shot" || CurrentAction == "duck" || CurrentAction == "sit")
                {
                    clip = animationPlayer.CurrentClip;
                    animationPlayer.StartClip(clip);
                }

                // This scaling affects only animation time, since movement has already been
                // applied. Run animates at 1.5× speed and walk at 1.4×.
                if (freeze)
                {
                    dt = 0;
                }
                else
                {
                    if (CurrentAction == "run")
                    {
                        dt *= 1.5f;
                    }
                    else if (CurrentAction == "walk")
                    {
                        dt *= 1.4f;
                    }
                }

                // Splits dt into whole seconds and milliseconds for a TimeSpan. For example, dt
                // 16.7 gives 0 s and 16 ms, so the fraction is dropped.
                int t_seconds = (int)(dt / 1000);
                int t_milliseconds = (int)(dt - (t_seconds * 1000));

                // The animation advances only while the ragdoll is not at rest.
                if (!ragDoll.AtRest)
                {
                    animationPlayer.Update(new TimeSpan(0, 0, 0, t_seconds, t_milliseconds), true, Matrix.Identity);
                }
            }
            else
            {
                Fall(dt);
            }
        }

        /// <summary>
        /// Applies gravity of 800 units/s², stepping by dt/1000 seconds. With dt 20, velocity.Y
        /// drops by 16 and position.Y moves by velocity.Y × 0.02. On landing, the new action is
        /// chosen by speed: 0 gives stop, below runSpeed gives walk, otherwise run.
        /// </summary>
        protected void Fall(float dt)
        {

            float terrainHeight = game.terrain.GetFineHeight(position);
            if (airborne)
            {
                velocity.Y -= 800 / (1000 / dt);
                position.Y += velocity.Y / (1000 / dt);
                if (position.Y <= terrainHeight)
                {
                    position.Y = terrainHeight;
                    airborne = false;
                    velocity.Y = 0;

                    if (speed == 0)
                    {
                        Action("stop");
                    }
                    else if (speed < runSpeed)
                    {
                        Action("walk");
                    }
                    else
                    {
                        Action("run");
                    }
                }
            }
            else
            {
                // A grounded actor less than 30 units above the terrain, or below it, is snapped
                // onto the terrain.
                if (position.Y < (terrainHeight + 30))
                {
                    position.Y = terrainHeight;
                }
            }
            // Falling below -1000 counts as shot for the player and as Dead for everyone else.
            if (position.Y <= -1000)
            {
                if (this is global::Fields.Actors.Player)
                {
                    Action("shot");
                }
                else
                {
                    Dead = true;
                }
            }
        }

        /// <summary>
        /// Sets the texture, the skinned flag, the bones and the world matrix for each mesh part,
        /// then draws it. Textures are indexed by a running counter matching the constructor's
        /// order. The world scale is 8 × scale, which is 9.6 at the default 1.2. Rigid parts also
        /// include their bone's absolute transform.
        /// </summary>
        public virtual void Draw(Effect effect)
        {
            int i = 0;
            CellShader cellShader = game.graphicsEngine.cellShader;
            foreach (ModelMesh mesh in model.Meshes)
            {
                foreach (ModelMeshPart part in mesh.MeshParts)
                {
                    effect.Parameters[cellShader.TextureIndex].SetValue(modelTextures[i++]);

                    if (skinned)
                    {
                        bones = animationPlayer.GetSkinTransforms();
                        effect.Parameters[cellShader.SkinnedIndex].SetValue(true);
                        effect.Parameters[cellShader.BonesIndex].SetValue(bones);
                        Matrix world = Matrix.CreateScale(8 * scale) * rotation * Matrix.CreateTranslation(position);
                        effect.Parameters[cellShader.WorldIndex].SetValue(world);
                    }
                    else
                    {
                        effect.Parameters[cellShader.SkinnedIndex].SetValue(false);
                        Matrix world = Matrix.CreateScale(8 * scale) * transforms[mesh.ParentBone.Index] * rotation * Matrix.CreateTranslation(position);
                        effect.Parameters[cellShader.WorldIndex].SetValue(world);
                    }


                    // Parameter changes only reach the device after CommitChanges.
                    effect.CommitChanges();
                    game.GraphicsDevice.VertexDeclaration = part.VertexDeclaration;
                    game.GraphicsDevice.Vertices[0].SetSource(mesh.VertexBuffer, part.StreamOffset, part.VertexStride);
                    game.GraphicsDevice.Indices = mesh.IndexBuffer;
                    game.GraphicsDevice.DrawIndexedPrimitives(
                            PrimitiveType.TriangleList,
                            part.BaseVertex, 0,
                            part.NumVertices,
                            part.StartIndex, part.PrimitiveCount);

                }
            }
        }

        /// <summary>
        /// Returns true on a hit, and a positive force also makes the actor react as shot. A rigid
        /// actor is tested as a vertical cylinder of the sphere's radius, rejecting points above
        /// its top, which is 102 units up by default. A skinned actor delegates to the ragdoll,
        /// with any positive force raised to at least 40.
        /// </summary>
        public virtual bool Collision(Vector3 pos, Vector3 dir, float force)
        {
            if (!skinned)
            {
                Vector3 wPos = boundingSphere.Center + position;
                if (pos.Y > wPos.Y + boundingSphere.Radius)
                {
                    return false;
                }
                Vector3 checkPos = new Vector3(wPos.X, pos.Y, wPos.Z);
                if (Vector3.Distance(checkPos, pos) < boundingSphere.Radius)
                {
                    if (force > 0)
                    {
                        Action("shot");
                    }
                    return true;
                }

            }
            else
            {
                {
                    if (force > 0 && force < 40) //we need a bit sumpn for the movement
                    {
                        force = 40;
                    }
                    if (ragDoll.Collision(pos, dir, force))
                    {
                        if (force > 0)
                        {
                            Action("shot");
                            thudCue = game.audioEngine.Play3D("thud1",position);
                        }
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// lastExplosion makes each explosion affect this actor at most once. The reach is 1.7 ×
        /// the sphere radius from its center, which is 86.7 units by default. Every ragdoll part is
        /// pushed in the same direction.
        /// </summary>
        public virtual void Explosion(Vector3 pos, Vector3 dir, float force, Explosion explosion)
        {
            if (explosion == lastExplosion)
                return;
            if (force < 40) //we need a bit sumpn for the movement
            {
                force = 40;
            }
            if ((position + boundingSphere.Center - pos).Length() < boundingSphere.Radius * 1.7f)
            {
                if (skinned)
                {
                    foreach (Part p in ragDoll.Parts)
                    {
                        ragDoll.Collision(p.Position, dir, force);
                    }
                }
                Action("shot");
                lastExplosion = explosion;
            }
        }

        /// <summary>
        /// Rotates the torso and hips through a full turn as rollPhase goes from 0 to 1. The axis
        /// is snapped to the nearest of four directions relative to the facing. When the roll
        /// finishes, CurrentAction is set straight to "duck", which bypasses Action's roll guard.
        /// </summary>
        void RollRotate(float dt)
        {
            float phase = rollPhase * (MathHelper.Pi * 2);
            float relativeRoll = RollDirection - rotationY;

            float dx = -(float)Math.Sin(relativeRoll);
            float dz = -(float)Math.Cos(relativeRoll);

            if (Math.Abs(dx) > Math.Abs(dz))
            {
                dz = 0;
                dx = (float)Math.Round(dx);
            }
            else
            {
                dz = (float)Math.Round(dz);
                dx = 0;
            }

            float rotX = dx * phase;
            float rotZ = dz * phase;
            Matrix torso = Matrix.CreateRotationX(rotX) * Matrix.CreateRotationZ(rotZ) * Matrix.CreateRotationY(0);
            animationPlayer.BoneManipulators.Add(new AnimationPlayer.BoneManipulator("man:torso", torso));
            animationPlayer.BoneManipulators.Add(new AnimationPlayer.BoneManipulator("man:Lhip", torso));
            animationPlayer.BoneManipulators.Add(new AnimationPlayer.BoneManipulator("man:Rhip", torso));

            rollPhase += dt / 500.0f;

            if (rollPhase > 1)
            {
                CurrentAction = "duck";
                while (relativeRoll < 0)
                {
                    relativeRoll += (MathHelper.Pi * 2);
                }
                // After wrapping to a positive angle, a roll between 2 and 4 radians off the
                // facing, roughly backwards, turns the actor round by π.
                if (relativeRoll > 2 && relativeRoll < 4)
                {
                    rotationY += MathHelper.Pi;
                }
            }
        }


        /// <summary>
        /// Returns the spot others aim at: ragdoll part 2 for skinned actors, otherwise the sphere
        /// center in world space.
        /// </summary>
        public Vector3 GetPosAsTarget()
        {
            Vector3 pos;
            if (skinned)
            {
                pos = ragDoll.Parts[2].Position;
            }
            else
            {
                pos = position + boundingSphere.Center;
            }
            return pos;
        }

        /// <summary>
        /// Aims only when not reloading and either holding a target or being the player with
        /// game.Unaimed set. Ducking divides the shoulder offset by 1.6. A target behind the actor,
        /// according to Automation.InFront, also cancels aiming.
        /// </summary>
        protected virtual void AimGun()
        {
            if (Reloading || (TargetedActor == -1 && !(this is global::Fields.Actors.Player && game.Unaimed)))
            {
                Aiming = false;
            }
            else
            {
                Aiming = true;
            }
            if (!Aiming)
                return;
            Vector3 direction = Vector3.Zero;
            Vector3 planeDirection = Vector3.Zero;
            Matrix mat = Matrix.CreateRotationY(rotationY);
            float compress;
            if (CurrentAction == "duck")
            {
                compress = 1.6f;
            }
            else
            {
                compress = 1.0f;
            }

            Vector3 shoulderPos = Vector3.Transform(ShoulderPos / compress, mat);
            if (TargetedActor != -1)
            {
                Target = game.actorEngine.Actors[TargetedActor].GetPosAsTarget();
                direction = Target - (position + shoulderPos);
                direction.Normalize();
                GunPos = shoulderPos + direction * ArmLength;
            }
            else
            {
                Aiming = false;
            }

            if (!Automation.InFront(Target - GunPos))
            {
                Aiming = false;
            }

            Matrix manipulator;
            if (!Aiming)
            {
                Aiming = false;
                // Without a valid target, Target is placed 100 units straight ahead of the
                // shoulder.
                Vector3 forward = new Vector3((float)Math.Sin(rotationY), 0.0001f, (float)Math.Cos(rotationY));

                Target = forward * 100;
                Target += position + shoulderPos;

                if (this is global::Fields.Actors.Player && game.Unaimed)
                {
                    // The player swaps "Run" for "Run2" at the same playback time, then falls
                    // through to the arm aiming below.
                    if (animationPlayer.CurrentClip == skinningData.AnimationClips["Run"])
                    {
                        TimeSpan time = animationPlayer.CurrentTime;
                        animationPlayer.StartClip(skinningData.AnimationClips["Run2"]);
                        animationPlayer.Update(time, false, Matrix.Identity);
                    }
                    direction = Target - (position + shoulderPos);
                    direction.Normalize();
                    GunPos = shoulderPos + direction * ArmLength;
                }
                else
                {
                    if (!(this is global::Fields.Actors.Friendly) && CurrentAction == "run")
                    {
                        TimeSpan time = animationPlayer.CurrentTime;
                        // Other running actors, except Friendly ones, swing the right arm with an
                        // amplitude of 0.4 rad and a period of 2π × 160 ≈ 1005 ms, and skip
                        // aiming.
                        float armSwing = (float)Math.Sin((time.TotalMilliseconds / 160) - 2.5) * 0.4f;
                        manipulator = Matrix.CreateRotationX(0) * Matrix.CreateRotationZ(armSwing + 0.1f);
                        animationPlayer.BoneManipulators.Add(new AnimationPlayer.BoneManipulator("man:Rarm1", manipulator));
                    }
                    return;
                }
            }

            direction = Target - (position + GunPos);
            planeDirection = direction;
            planeDirection.Y = 0;


            // Arm elevation. For direction (0, -10, 10), atan(-1) = -π/4, giving rotZ = π/4.
            // Adding π when the target is above keeps the arm pointing upward.
            float rotZ = -(float)Math.Atan(planeDirection.Length() / direction.Y);
            if (direction.Y > 0)
            {
                rotZ += MathHelper.Pi;
            }
            // Heading in the horizontal plane. Adding π for negative X resolves the half-plane
            // ambiguity of atan. The result is then made relative to the body facing on the next
            // line.
            float rotX = -(float)Math.Atan(planeDirection.Z / planeDirection.X);
            if (planeDirection.X < 0)
            {
                rotX += MathHelper.Pi;
            }

            manipulator = Matrix.CreateRotationX(0) * Matrix.CreateRotationZ(rotZ) * Matrix.CreateRotationY(rotX - rotationY + (MathHelper.PiOver2));
            animationPlayer.BoneManipulators.Add(new AnimationPlayer.BoneManipulator("man:Rarm1", manipulator));
        }
    }
}
