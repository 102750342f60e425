using System;
using Microsoft.Xna.Framework;

namespace Fields.AI
{
    /// <summary>
    /// Stationary shooter that turns to its target and fires while it has line of sight.
    /// </summary>
    public class HoldGround : Behaviour
    {
        public HoldGround(Automation automation, Actor actor, FieldsGame game)
            : base(automation, actor, game)
        {
        }

        public override void Update(float dt)
        {
            base.Update(dt);
            if (!LegitTarget(actor.TargetedActor))
            {
                StartTargetTimer(1000);
                return;
            }

            // Leaves "idle", where the gun is not aimed.
            actor.Action("stop");
            actor.IdleTime = 0;
            Turn(targetRotation);
            if (LOS(actor.Target))
            {
                StartShootTimer(100);
                if (ShootWait == 0)
                    actor.Action("shoot");
            }
        }
    }
}
