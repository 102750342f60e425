/*
 * Enemy is an Actor set up as an enemy, with 12 rounds and orange tracers. Its accuracy falls to
 * 0.8 while it has no target and climbs back with each shot toward the value it had on its first
 * Update.
 */
using System;
using Microsoft.Xna.Framework;

namespace Fields.Actors
{
    public class Enemy : Actor
    {
        /// <summary>
        /// A sentinel of -1 that stays until the first Update stores Accuracy as set by InitParams,
        /// including subclass values such as Gunner's 30.
        /// </summary>
        protected float maxAccuracy = -1;
        protected override void CopyParams(Actor clone)
        {

            base.CopyParams(clone);
        }

        protected override void InitParams()
        {
            base.InitParams();
            Automation.Alignment = "enemy";
            Automation.SetBehaviour("hold_ground");
            TracerColor = new Vector3(1, 0.7f, 0.3f);
            MaxRounds = 12;
            RoundsLeft = MaxRounds;

            Accuracy = 2;
        }
        public override void Update(float dt)
        {
            if (maxAccuracy == -1)
            {
                maxAccuracy = Accuracy;
            }
            if (TargetedActor == -1)
            {
                // With no target, spread is distance / 0.8, which is 500 at 400 units.
                Accuracy = 0.8f;
            }
            base.Update(dt);
        }

        public override void Action(string action)
        {
            if (action == "shoot")
            {
                if (firingTimer > firingRate)
                {
                    if (Accuracy < maxAccuracy)
                    {
                        // Uses the same firing-timer test as the base class, so only shots that
                        // pass the timer raise Accuracy. Each one adds 400 / 500 = 0.8, taking 0.8
                        // to 1.6 and then to 2.4.
                        Accuracy += (firingRate / 500);
                        
                    }
                }
            }
            base.Action(action);
        }

        protected override Actor GetClone()
        {
            return new Enemy();
        }

        public Enemy()
            : base()
        {
        }

        public Enemy(string AssetPath, FieldsGame game)
            : base(AssetPath, game)
        {
        }
    }
}
