/*
 * An attacker behaviour runs until it has a target, then moves through a chain of modes held in
 * the mode string. "swarm" waits, "speed_field" raises the sword on a timer, "move_in" closes to
 * within 100, "fight" shoots at close range, and "return" runs off before starting over. Every
 * Update first rolls if the target's RoundsLeft dropped while it was aiming at this actor. Finding
 * a target broadcasts a "call", the event ReportEvent uses to pull running actors into "swarm".
 */
using System;
using Microsoft.Xna.Framework;
using Fields.Actors;

namespace Fields.AI
{
    public class RedSwarm : Behaviour
    {
        private string mode;

        /// <summary>
        /// The target's RoundsLeft as last seen, refreshed on every update; a drop below this value
        /// triggers a roll.
        /// </summary>
        private int roundCount;
        /// <summary>
        /// Accumulated dt, used for two things: the wait in "swarm" (more than 1000) and the
        /// retreat in "return" (more than 4000). It is zeroed before each.
        /// </summary>
        private float swarmCounter;

        public RedSwarm(Automation automation, Actor actor, FieldsGame game)
            : base(automation, actor, game)
        {
        }

        public override void Initialize()
        {
            base.Initialize();

            StartPatrol();
        }

        private void StartPatrol()
        {
            mode = "run";

            actor.rotationY = -Helper.halfPi;
            actor.Action("run");
        }

        public override void ReportEvent(string eventName, string detail)
        {
            // While running, a block turns, jumps and keeps running. A "call" takes the given
            // actor index (int.Parse throws on anything else) and goes straight to "swarm".
            if (mode == "run")
            {
                if (eventName == "blocked")
                {
                    Turn();
                    actor.Action("jump");
                    actor.Action("run");
                }

                if (eventName == "call")
                {
                    actor.TargetedActor = int.Parse(detail);
                    targetTimer = -1.0f;

                    Actor targetActor = game.actorEngine.Actors[actor.TargetedActor];

                    roundCount = targetActor.RoundsLeft;

                    swarmCounter = 0;

                    mode = "swarm";
                }
                return;
            }

            // In every mode other than "run", only "blocked" is handled. Land jumps; actor, shield
            // and edge turn; then any detail but cliff runs, and cliff stops.
            if (eventName == "blocked")
            {
                if (detail == "land")
                    actor.Action("jump");
                else if (detail == "actor")
                    Turn();
                else if (detail == "shield")
                    Turn();
                else if (detail == "edge")
                    Turn();

                if (detail != "cliff")
                    actor.Action("run");
                else
                    actor.Action("stop");
            }
        }

        /// <summary>
        /// Counts down only while the sword is raised or during a roll, from 1200 each time the
        /// swarm turns to speed_field.
        /// </summary>
        float liftTimer = 1200f;

        public override void Update(float dt)
        {
            base.Update(dt);

            if (target != null)
            {
                // This runs in every mode. For example, with a stored count of 6 and a target that
                // now has 5 while aiming at this actor, the actor rolls; the count then becomes 5,
                // so the same drop is not seen twice.
                if (target.TargetedActor != -1 &&
                    object.ReferenceEquals(game.actorEngine.Actors[target.TargetedActor], actor))
                {
                    if (target.RoundsLeft < roundCount)
                        actor.Action("roll");
                }
                roundCount = target.RoundsLeft;
            }
           

            if (mode == "run")
            {

                // Without a valid target, the parent picks one and the check repeats on the next
                // update.
                if (!LegitTarget(actor.TargetedActor))
                {
                    parent.NextTarget();
                    return;
                }

                roundCount = game.actorEngine.Actors[actor.TargetedActor].RoundsLeft;

                swarmCounter = 0;

                mode = "swarm";

                // Broadcast the alert
                game.actorEngine.BroadcastEvent("call", actor.TargetedActor.ToString(),
                    actor.Automation.Alignment, actor.position, 500);
                return;

            }
            else if (mode == "swarm")
            {
                swarmCounter += dt;

                // After more than 1000 of accumulated dt, the actor jumps on one of the two
                // game.Random(2) outcomes, then starts the sword phase with liftTimer reset to
                // 1200.
                if (swarmCounter > 1000)
                {
                    // Randomly
                    int r = game.Random(2);

                    if (r == 1)
                        actor.Action("jump");

                    mode = "speed_field";
                    liftTimer = 1200f;
                    return;
                }
                return;
            }
            else if (mode == "move_in")
            {


                Turn(targetRotation);

                // move_in has no shot check; it only hands over to fight once within 100.
                if (toTarget.Length() < 100)
                {

                    mode = "fight";
                    return;
                }

                actor.Action("run");
                return;
            }
            else if (mode == "speed_field")
            {
                Turn(targetRotation);

                // The target being shot starts the retreat.
                if (target.shot)
                {
                    swarmCounter = 0;

                    mode = "return";
                    return;
                }

                // If neither liftsword nor roll is the current action, the sword is requested
                // again instead of counting down.
                if (actor.CurrentAction != "liftsword" &&
                    actor.CurrentAction != "roll")
                    actor.Action("liftsword");
                else
                    liftTimer -= dt;

                if (liftTimer < 0)
                {
                    mode = "move_in";
                    return;
                }
                return;


            }
            else if (mode == "fight")
            {
                Turn(targetRotation);

                if (target.shot)
                {
                    swarmCounter = 0;

                    mode = "return";
                    return;
                }

                // Between 50 and 100, the actor both runs and shoots; beyond 100 it falls back to
                // move_in.
                if (toTarget.Length() < 50)
                    actor.Action("stop");
                else
                    actor.Action("run");

                if (toTarget.Length() > 100)
                {

                    mode = "move_in";
                    return;
                }

                actor.Action("shoot");
                return;

            }
            else if (mode == "return")
            {
                // The retreat turns to a fixed 1.6 rather than toward the target. StartPatrol
                // returns to "run" once swarmCounter passes 4000.
                Turn(1.6f);
                actor.Action("run");

                swarmCounter += dt;
                if (swarmCounter > 4000)
                {
                    StartPatrol();
                }
            }

        }
    }
}
