/*
 * Drives a boss actor through a repeating cycle once it has a target: it stands still, then calls
 * a plague while its countdown runs out, then walks until it passes X 12000. Without a target it
 * only calls StartTargetTimer(500).
 */
using System;
using Microsoft.Xna.Framework;
using Fields.Actors;

namespace Fields.AI
{
    public class DesertBoss : Behaviour
    {
        public DesertBoss(Automation automation, Actor actor, FieldsGame game)
            : base(automation, actor, game)
        {
        }
        /// <summary>
        /// Milliseconds of dt left before the next plague call; the first one comes after 3000.
        /// </summary>
        float plagueTimer = 3000;
        /// <summary>
        /// Starts true, so the boss stands still until its first plague call. Only that call clears
        /// it, and every frame past X 12000 sets it again.
        /// </summary>
        bool waiting = true;

        public override void ReportEvent(string eventName, string detail)
        {

        }

        public override void Update(float dt)
        {
            base.Update(dt);
            if (target == null)
            {
                StartTargetTimer(500);
            }
            else
            {
                plagueTimer -= dt;
                if (actor.position.X > 12000)
                {
                    waiting = true;
                }
                if (plagueTimer < 0)
                {
                    waiting = false;
                    Turn(-1.6f);
                    if (actor.CurrentAction != "call_plague")
                    {
                        actor.Action("call_plague");
                    }
                    // The plague phase runs until the timer is 3000 below zero. The next gap is
                    // then 4500 plus game.Random(1000).
                    if (plagueTimer < -3000)
                    {
                        plagueTimer = this.game.Random(1000) + 4500;
                    }
                }
                else
                {
                    if (!waiting)
                    {
                        Turn(1.6f);
                        actor.Action("walk");
                    }
                    else
                    {
                        actor.Action("stop");
                        Turn(-1.6f);
                    }
                }
            }
        }



    }
}
