/*
 * Controls a swarm enemy that patrols until it has a target. It finds a legitimate target itself
 * or adopts one from another actor's "call" broadcast. It then waits 1.5 seconds, charges, fights
 * within 100 units, and after the target is shot runs off on a fixed heading for 4 seconds before
 * patrolling again. Gap flags, updated every frame before the mode logic, steer it toward an
 * island while it jumps over ground with no height. They suspend the mode logic until it lands.
 */
using System;
using Microsoft.Xna.Framework;
using Fields.Actors;
using Fields.AI;
using Fields;

namespace Fields.AI
{
    public class NinjaSwarm : Behaviour
    {
        /// <summary>
        /// One of "run", "swarm", "move_in", "fight" or "return".
        /// </summary>
        string mode;

        int roundCount;

        public NinjaSwarm(Automation automation, Actor actor, FieldsGame game) : base (automation, actor, game)
        {
        }

        private void StartPatrol()
        {
            mode = "run";
            actor.Action("run");
        }

        public override void Initialize()
        {
            base.Initialize();
            StartPatrol();
        }

        /// <summary>
        /// Milliseconds added up from dt; it serves first as the swarm delay and later as the
        /// retreat timer.
        /// </summary>
        float swarmCounter;
        /// <summary>
        /// overGap is set once the actor has been airborne over missing ground, pastGap once it is
        /// airborne over ground again after that, and jumpingGap from the start of a gap jump until
        /// it lands.
        /// </summary>
        bool overGap;
        bool jumpingGap;
        bool pastGap;
        /// <summary>
        /// Heading from FindIsland, forced onto the actor on each frame it is over the gap.
        /// </summary>
        float islandAngle;



        public override void ReportEvent(string eventName, string detail)
        {
            // No dodging during a gap jump; otherwise it rolls, or ducks if it is already rolling.
            if (eventName == "shotAt" && !jumpingGap)
            {
                if (actor.CurrentAction != "roll")
                    actor.Action("roll");
                else if (actor.CurrentAction != "duck")
                    actor.Action("duck");
                else
                    actor.Action("jump");
            }

            if (mode == "run")
            {
                if (eventName == "blocked")
                {
                    // While patrolling, any block makes it turn, jump and keep running, whatever
                    // the detail.
                    Turn();
                    actor.Action("jump");
                    actor.Action("run");
                }

                if (eventName == "call")
                {
                    // The detail holds the target index as text; int.Parse throws FormatException
                    // on anything else.
                    actor.TargetedActor = int.Parse(detail);
                    targetTimer = -1;
                    Actor targetActor = game.actorEngine.Actors[actor.TargetedActor];
                    roundCount = targetActor.RoundsLeft;
                    swarmCounter = 0;
                    mode = "swarm";
                }
            }
            else
            {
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
                    else if (detail == "edge")
                        Turn();

                    // Only a "cliff" block goes on to the gap handling below; every other detail
                    // resumes running.
                    if (detail != "cliff")
                    {
                        actor.Action("run");
                        return;
                    }

                    // A cliff met after the gap has been crossed stops the actor instead of
                    // starting another jump.
                    if (jumpingGap && pastGap)
                    {
                        actor.Action("stop");
                        return;
                    }

                    actor.Action("jump");
                    islandAngle = FindIsland();
                    pastGap = false;
                    overGap = false;
                    jumpingGap = true;
                }




            }
        }

        public override void Update(float dt)
        {
            base.Update(dt); 
            
            if (actor.airborne)
            {
                // A terrain height of -1000 counts as no ground under the actor.
                if (game.terrain.GetHeight(ref actor.position) == -1000)
                {
                    overGap = true;
                    // The island heading is picked once per jump, even when the jump did not start
                    // from a cliff event.
                    if (!jumpingGap)
                    {
                        islandAngle = FindIsland();
                        pastGap = false;
                        jumpingGap = true;
                    }

                    actor.rotationY = islandAngle;
                }
                else if (overGap)
                    pastGap = true;
            }
            else
                jumpingGap = false;
                
            // The mode logic is skipped for the whole jump, so nothing else changes the heading
            // set above.
            if (jumpingGap)
                return;
            
            
            
            if (mode == "run")
            {
                if (!LegitTarget(actor.TargetedActor))
                {
                    parent.NextTarget();
                    return;
                }

                roundCount = game.actorEngine.Actors[actor.TargetedActor].RoundsLeft;
                swarmCounter = 0;
                mode = "swarm";
                // Swarm members within 500 that are still in "run" drop into "swarm" on this same
                // target.
                game.actorEngine.BroadcastEvent("call", actor.TargetedActor.ToString(), actor.Automation.Alignment, actor.position, 500.0f);
                return;
            }

            if (mode == "swarm")
            {
                swarmCounter += dt;
                if (swarmCounter > 1500.0f)
                {
                    // Random(2) gives 0 or 1, so about half of the ninjas jump as the charge
                    // begins.
                    if (game.Random(2) == 1)
                        actor.Action("jump");
                    mode = "move_in";
                    actor.Action("shoot");
                    return;

                }
            }
            else if (mode == "move_in")
            {
                Turn(targetRotation);
                if (target.shot)
                {
                    swarmCounter = 0;
                    mode = "return";
                    return;
                }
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
                    swarmCounter = 0;
                    mode = "return";
                    return;
                }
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
            else if (mode == "return")
            {
                // Retreats on a fixed heading of 1.6 radians, not directly away from the target.
                Turn(1.6f);
                actor.Action("run");
                
                swarmCounter += dt;
                // Returns to patrol once 4000 ms have passed since the target was shot.
                if (swarmCounter > 4000.0f)
                    StartPatrol();

            }
        }
    }
}
