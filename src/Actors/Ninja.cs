/*
 * Animates a ninja's melee chop by swinging its right-arm bone up and then down, and tests for a
 * hit on the way down. Action("shoot") starts a swing, and Update advances it in the ninja's local
 * time. AimGun keeps Target and GunPos pointing from the shoulder at the current target, and the
 * hit rays use them.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SkinnedModel;

namespace Fields.Actors
{
    class Ninja : Enemy
    {
        /// <summary>
        /// The swing phase is "none", "up" or "down"; chopAngle is the arm's Z rotation in radians.
        /// </summary>
        string chopMode = "none";
        float chopAngle;
        /// <summary>
        /// Flipped on every swing, so one chop is the mirror image of the last.
        /// </summary>
        float sliceDir = 1;
        /// <summary>
        /// Set once the current swing has hit, so a single swing registers at most one strike.
        /// </summary>
        bool struck;

        protected override void InitParams()
        {
            base.InitParams();
            runSpeed = 3;
            rollSpeed = 0;
            firingRate = 1000;
            Automation.SetBehaviour("ninja_swarm");
            shootSound = "swosh";
        }

        public override void Action(string action)
        {
            if (action == "shoot")
            {
                // A new swing starts only when more than firingRate (1000) ms have passed since
                // the last one; a shoot request during the cooldown is dropped.
                if (firingTimer > firingRate)
                {
                    firingTimer = 0;
                    chopAngle = 0;
                    chopMode = "up";
                    sliceDir = -sliceDir; //x mirroring for ninja swarm
                    struck = false;
                }

            }
            else
                base.Action(action);
        }

        public override void Update(float dt)
        {
            // While alive, the frame time is replaced by the elapsed time at the ninja's position,
            // so time fields slow the swing too; a zero dt is kept.
            if (!shot && dt != 0) dt = game.Fields.GetNinjaElapsedTime(position);
            base.Update(dt);
            if (chopMode != "none" && !shot)
            {
                if (chopMode == "up")
                {
                    // At dt/100 per ms, the raise to 3.3 rad takes about 330 ms, and the swosh
                    // plays as the strike begins.
                    chopAngle += dt / 100;
                    if (chopAngle > 3.3f)
                    {
                        chopMode = "down";
                        shootCue = game.audioEngine.Play3D(shootSound, position);
                    }
                }
                else if (chopMode == "down")
                {
                    float speed = 60;
                    // The strike falls at dt/60, so from 3.3 rad it returns to 0 in about 200 ms.
                    chopAngle -= dt / speed;
                    if (chopAngle < 0)
                    {
                        chopAngle = 0;
                        chopMode = "none";
                    }
                }
                // Hits are tested only in the lower part of the strike, below 1.5 rad, with two
                // force-30 rays: one from the hand and one starting 10 units further out.
                if (chopMode == "down" && chopAngle < 1.5f && TargetedActor != -1 && !struck)
                {
                    Vector3 gunDirection = Vector3.Normalize(Target - (position + GunPos));
                    if (game.actorEngine.Actors[TargetedActor].Collision(position + GunPos, gunDirection, 30))
                    {
                        struck = true;
                    }
                    if (game.actorEngine.Actors[TargetedActor].Collision(position + GunPos + gunDirection * 10, gunDirection, 30))
                    {
                        struck = true;
                    }
                }
            }
            // Applied every frame; at rest (angle 0) the arm keeps an X tilt of -0.25·sliceDir
            // radians.
            Matrix manipulator = Matrix.CreateRotationX((chopAngle - 0.5f) * sliceDir * 0.5f) * 
                Matrix.CreateRotationZ(chopAngle) * Matrix.CreateRotationY(0);
            SkinnedModel.AnimationPlayer.BoneManipulator bm = new AnimationPlayer.BoneManipulator("man:Rarm1", manipulator);

            animationPlayer.BoneManipulators.Add(bm);
        }

        protected override void AimGun()
        {
            Matrix rotMatrix = Matrix.CreateRotationY(rotationY);
            Vector3 shoulderOffset = Vector3.Transform(ShoulderPos, rotMatrix);
            Vector3 aimDir = Vector3.Zero;
            // With no target, Target and GunPos keep their previous values.
            if (TargetedActor != -1)
            {
                Target = game.actorEngine.Actors[TargetedActor].GetPosAsTarget();
                aimDir = Target - (position + shoulderOffset);
                aimDir.Normalize();
                GunPos = shoulderOffset + aimDir * ArmLength;
            }
        }

        protected override Actor GetClone()
        {
            return new Ninja();
        }

        public Ninja()
        {

        }

        public Ninja(string AssetPath, FieldsGame game)
            : base(AssetPath, game)
        {

        }
    }
}
