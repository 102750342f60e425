using System;
using Microsoft.Xna.Framework;

namespace Fields.AI
{
    /// <summary>
    /// Melee fighter that runs at its target and strikes it from within 100 units.
    /// </summary>
    public class SwordAttack : Behaviour
    {
        public SwordAttack(Automation automation, Actor actor, FieldsGame game)
            : base(automation, actor, game)
        {
        }

        public override void ReportEvent(string eventName, string detail)
        {
            if (eventName == "blocked")
            {
                if (detail == "land")
                    actor.Action("jump");
                else if (detail != "cliff")
                    Turn();
            }
        }

        public override void Update(float dt)
        {
            base.Update(dt);
            if (target == null || target.shot)
            {
                actor.Action("stop");
                StartTargetTimer(1000);
                return;
            }

            actor.IdleTime = 0;
            Turn(targetRotation);
            // Stands inside 50 units, so it does not run through its target, and closes in beyond.
            if (toTarget.Length() < 50)
                actor.Action("stop");
            else
                actor.Action("run");

            if (toTarget.Length() < 100)
                actor.Action("shoot");
        }
    }
}
