/*
 * Drives a boss enemy as a string-keyed state machine. It waits for a target, and once its body is
 * on screen it calls nearby allies onto that target and stands with its sword raised and
 * invulnerable for 15 seconds of real time. It then runs in and fights within 100 units, and it
 * goes back to waiting when the target is shot. A block at a cliff overrides all of this for one
 * second and sends it back the way it came.
 */
using System;
using Microsoft.Xna.Framework;
using Fields.Actors;
using Fields.AI;
using Fields;

namespace Fields.AI
{
    public class NinjaBoss : Behaviour
    {
        /// <summary>
        /// One of "wait", "lift_sword", "move_in" or "fight"; Initialize sets it to "wait".
        /// </summary>
        string mode;

        /// <summary>
        /// Milliseconds left in the sword-raising phase; reset to 15000 each time that phase
        /// starts.
        /// </summary>
        float liftCounter = 15000;

        int roundCount;

        public NinjaBoss(Automation automation, Actor actor, FieldsGame game) : base (automation, actor, game)
        {
        }

        public override void Initialize()
        {
            base.Initialize();
            mode = "wait";
        }

        /// <summary>
        /// While this is positive, Update only steers toward edgeAngle and runs; a cliff block sets
        /// it to 1000 ms.
        /// </summary>
        float edgeTimer = 0.0f;
        float edgeAngle = 0.0f;

        public override void ReportEvent(string eventName, string detail)
        {
            if (eventName == "shotAt")
            {
                
                // No dodging while the sword is raised, so the lift is not interrupted.
                if (mode == "lift_sword")
                    return;


                // Rolls first; if it is already rolling, it ducks instead.
                if (actor.CurrentAction != "roll")
                    actor.Action("roll");
                else if (actor.CurrentAction != "duck")
                    actor.Action("duck");
                else
                    actor.Action("jump");
            }

            if (eventName == "blocked")
            {
                if (detail == "land")
                {
                    actor.Action("jump");
                }
                else if (detail == "actor")
                {
                    Turn();
                }
                else if (detail == "shield")
                {
                    Turn();
                }
                if (detail == "cliff")
                {
                    edgeTimer = 1000;
                    // About a half turn from the current heading, wrapped once into 0..2π: a
                    // heading of 4.0 gives 7.1, then 7.1 - 6.283 = 0.817.
                    edgeAngle = actor.rotationY + 3.1f;
                    if (edgeAngle > MathHelper.TwoPi)
                        edgeAngle -= MathHelper.TwoPi;
                }
                // Every block, whatever its detail, ends by resuming the run.
                actor.Action("run");
            }
        }

        public override void Update(float dt)
        {
            base.Update(dt); 
            
            // The cast requires the controlled actor to be the NinjaBoss actor type; any other
            // actor throws InvalidCastException here.
            if(mode == "lift_sword")
                ((global::Fields.Actors.NinjaBoss)actor).Invulnerable = true;
            else
                ((global::Fields.Actors.NinjaBoss)actor).Invulnerable = false;

            if (edgeTimer > 0)
            {
                edgeTimer -= dt;
                Turn(edgeAngle);
                actor.Action("run");
                return;
            }



            if (mode == "wait")
            {
                if (target == null)
                {
                    parent.NextTarget();
                    return;
                }

                if (game.graphicsEngine.OnScreen(actor.position))
                {
                    roundCount = game.actorEngine.Actors[actor.TargetedActor].RoundsLeft;
                    mode = "lift_sword";
                    liftCounter = 15000;
                    // Broadcasts the target's index as text within a radius of 500; a swarm
                    // behaviour still patrolling parses it and adopts the same target.
                    game.actorEngine.BroadcastEvent("call", actor.TargetedActor.ToString(), actor.Automation.Alignment, actor.position, 500.0f);
                    return;
                }
            }
            else if (mode == "lift_sword")
            {
                if (target.shot)
                {
                    mode = "wait";
                    return;
                }

                // A roll already under way is left to finish before the lift is reissued.
                if(actor.CurrentAction != "liftsword" && actor.CurrentAction != "roll")
                    actor.Action("liftsword");

                // The countdown uses the field engine's real elapsed time, not the dt passed in.
                float elapsedTime = game.Fields.GetRealElapsedTime();

                liftCounter -= elapsedTime;
                if (liftCounter < 0)
                {
                    mode = "move_in";
                    return;
                }

                return;

            }
            else if (mode == "move_in")
            {
                Turn(targetRotation);
                // It enters fight below 100 and leaves it only above 100, so at exactly 100 it
                // keeps its current mode.
                if (toTarget.Length() < 100)
                {

                    mode = "fight";
                    return;
                }
                actor.Action("run");
                return;

            }
            else if (mode == "fight")
            {
                Turn(targetRotation);
                if (target.shot)
                {
                    mode = "wait";
                    return;
                }
                // Stands still inside 50 units and closes in between 50 and 100, shooting on every
                // frame it stays in range.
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

            }


        }
    }
}
