/*
 * Sets the actor running at rotation -halfPi and reissues run every frame. Once its X drops below
 * 100, it is moved to (-1000, -1000, 1000) and marked dead.
 */
using System;
using Microsoft.Xna.Framework;
using Fields.Actors;

namespace Fields.AI
{
    public class Flee : Behaviour
    {
        public Flee(Automation automation, Actor actor, FieldsGame game)
            : base(automation, actor, game)
        {

        }

        public override void Initialize()
        {
            base.Initialize();
            actor.rotationY = -Helper.halfPi;
            actor.Action("run");
        }

        public override void ReportEvent(string eventName, string detail)
        {
            if (eventName == "blocked")
            {
                if (detail == "cliff")
                {
                    // A cliff makes the actor turn around, and any other block makes it jump.
                    Turn();
                }
                else
                {
                    actor.Action("jump");
                }
            }
            
            // Every event, whether or not it was a block, ends by reissuing run.
            actor.Action("run");
        }

        public override void Update(float dt)
        {
            base.Update(dt);
            actor.Action("run");
            if (actor.position.X < 100)
            {
                actor.position = new Vector3(-1000, -1000, 1000);
                actor.Dead = true;
            }
           


        }
    }
}
