/*
 * Keeps an actor standing in place, facing and shooting its target, and makes it duck for a while
 * after a "plague" event. ReportEvent arms a countdown. Update runs the countdown, ducks the
 * actor, then reuses the same timer for a duck of 4500 ms plus game.Random(500) before it stands
 * again. Shooting pauses while the actor is ducked.
 */
using System;
using Microsoft.Xna.Framework;

namespace Fields.AI
{
    public class DuckPlague : Behaviour
    {
        float timer;
        bool duckPending;
        bool ducked;

        public DuckPlague(Automation automation, Actor actor, FieldsGame game)
            : base(automation, actor, game)
        {
        }

        public override void Initialize()
        {
            base.Initialize();
            actor.Action("stop");
        }

        public override void ReportEvent(string eventName, string detail)
        {
            if (eventName == "plague")
            {
                float plaguePos = float.Parse(detail);
                // detail is parsed as an X position, and float.Parse throws on anything else. The
                // delay grows by 5.7 ms for each unit the position lies ahead of the actor: a
                // plague at X 1000 with the actor at 800 gives 200 * 5.7 - 500 = 640 ms, plus
                // game.Random(500).
                timer = game.Random(500f) + (plaguePos - actor.position.X) * 5.7f - 500;
                duckPending = true;
            }
        }

        public override void Update(float dt)
        {
            base.Update(dt);
            actor.IdleTime = 0;
            
            int targetIndex = actor.TargetedActor;
            if ((targetIndex == -1) || target.shot)
            {
                //try again after 200 ms
                StartTargetTimer(200);
            }
            else
            {
                Turn(targetRotation);
                //shoot at player if not ducked
                if (LOS(actor.Target) && !ducked)
                    actor.Action("shoot");
            }
            
            //Duck at the end of the level
            if (duckPending)
            {
                timer -= dt;
                if (timer < 0)
                {
                    this.actor.Action("duck");
                    duckPending = false;
                    ducked = true;
                    // Both branches run in the same update, so the ducked branch below already
                    // subtracts this frame's dt from the new duration.
                    timer = game.Random(500) + 4500;
                }
            }
            if (ducked)
            {
                timer -= dt;
                if (timer < 0)
                {
                    actor.Action("stop");
                    ducked = false;
                }
            }
        }
    }
}
