/*
 * Gunner is an enemy that fires quickly, every 80 ms, has a 1000-round magazine and high accuracy.
 * It aims by pivoting a "man:gun" bone for elevation only. Its InitParams runs after Enemy's, so
 * its shoulder and arm values replace the scaled defaults. After being shot, its gun and arms are
 * posed drooping every frame.
 */
using System;
using Microsoft.Xna.Framework;
using SkinnedModel;

namespace Fields.Actors
{
    class Gunner : Enemy
    {
        protected override void InitParams()
        {
            base.InitParams();
            Automation.SetBehaviour("hold_ground");
            ShoulderPos = new Vector3(0, 60, 0);
            TracerColor = new Vector3(0.6f, 1, 0.6f);
            ArmLength = 70;
            Accuracy = 30;
            MaxRounds = 1000;
            RoundsLeft = MaxRounds;
            firingRate = 80;
            shootSound = "shot3";
        }
        /// <summary>
        /// Unlike the base version, this does not check reloading or whether the target is in
        /// front. It also does not rotate ShoulderPos by the facing. Only elevation is set: a
        /// target 100 units up and 100 units away gives atan2 = π/4.
        /// </summary>
        protected override void AimGun()
        {
            if (TargetedActor == -1)
                return;
            Vector3 direction;


            Target = game.actorEngine.Actors[TargetedActor].GetPosAsTarget();
            direction = Target - (position + ShoulderPos);
            direction.Normalize();
            GunPos = ShoulderPos + direction * ArmLength;


            direction = Target - (position + GunPos);
            Vector3 planeDirection = direction;
            planeDirection.Y = 0;
            float rotZ = (float)Math.Atan2(direction.Y, planeDirection.Length());

            Matrix manipulator = Matrix.CreateRotationZ(rotZ);
            animationPlayer.BoneManipulators.Add(new AnimationPlayer.BoneManipulator("man:gun", manipulator));
        }

        /// <summary>
        /// Runs after the base update, so these shot poses are added every frame once the actor has
        /// been shot.
        /// </summary>
        public override void Update(float dt)
        {
            base.Update(dt);
            if (shot)
            {
                Matrix manipulator = Matrix.CreateRotationZ(-1.6f);
                animationPlayer.BoneManipulators.Add(new AnimationPlayer.BoneManipulator("man:gun", manipulator));
                manipulator = Matrix.CreateRotationZ(-0.6f);
                animationPlayer.BoneManipulators.Add(new AnimationPlayer.BoneManipulator("man:Larm1", manipulator));
                animationPlayer.BoneManipulators.Add(new AnimationPlayer.BoneManipulator("man:Rarm1", manipulator));
            }
        }

        protected override Actor GetClone()
        {
            return new Gunner();
        }

        public Gunner()
            : base()
        {
        }

        public Gunner(string AssetPath, FieldsGame game)
            : base(AssetPath, game)
        {
        }
    }
}
