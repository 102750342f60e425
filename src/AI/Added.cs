/*
 * Drives an AI actor through two modes held in a string: a short wait, then a run that chases the
 * automation's current target and shoots at it. Initialize must run first, because it sets the
 * mode to "wait"; until then the mode is null and Update's switch does nothing. In run mode the
 * actor closes to within 150 units, stops and fires. While it is farther away it keeps running and
 * fires only after a random start-up delay set in the constructor has run out.
 */
using System;
using Microsoft.Xna.Framework;

namespace Fields.AI
{
    public class Added : Behaviour
    {
        float timer;
        float shootTimer;
        string mode;
        bool blocked;
        float fireTimer;

        private void StartWait()
        {
            this.mode = "wait";
            actor.Action("stop");
            timer = 0;
        }

        public Added(Automation automation, Actor actor, FieldsGame game)
            : base(automation, actor, game)
        {
            // This delay counts down only while the actor is running and is never reset. Once it
            // is spent, a running actor fires whenever it has a valid target in line of sight.
            shootTimer = game.Random(1000f);
        }

        public override void Initialize()
        {
            base.Initialize();

            StartWait();
        }

        public override void ReportEvent(string eventName, string detail)
        {
            //report an attack by jumping
            actor.Action("jump");
        }

        public override void Update(float dt)
        {
            base.Update(dt);
            actor.IdleTime = 0;

            // An actor that is off screen and behind the camera is moved 10 units forward on each
            // update until it is visible or ahead of the camera.
            if (!game.graphicsEngine.OnScreen(actor.position + actor.boundingSphere.Center) && actor.position.X < game.graphicsEngine.cameraPosition.X)
            {
                actor.position.X += 10;
            }

            switch (mode)
            {
                case ("run"):
                    if (target == null || target.shot)
                    {
                        parent.NextTarget();
                        break;
                    }
                    Turn(targetRotation);
                    if (Vector3.Distance(actor.position, target.position) < 150f)
                    {
                        //stop
                        actor.Action("stop");
                        actor.IdleTime = 0;
                        if (LegitTarget(actor.TargetedActor) && LOS(target.position))
                            actor.Action("shoot");
                    }
                    else
                    {
                        //walk
                        actor.Action("run");
                        shootTimer -= dt;
                        if (shootTimer < 0)
                        {
                            if (LegitTarget(actor.TargetedActor) && LOS(target.position))
                                actor.Action("shoot");
                        }
                    }
                    break;

                case ("wait"):
                    // The timer starts at 0, so the first update with dt above 0 makes it negative
                    // and switches the mode to run.
                    timer -= dt;
                    if (timer < 0)
                    {
                        mode = "run";
                    }
                    break;
            }
        }
    }
}
