/*
 * A guard behaviour walks a fixed heading until it finds a target, then closes in, holds its
 * ground and shoots. The mode string drives both ReportEvent and Update: "patrol" searches,
 * "arrest" approaches, and "hold_ground" fires until the target is shot, when StartPatrol resets
 * the guard. A guard that finds a target broadcasts a "call", the same event that moves a
 * patrolling guard straight to "arrest".
 */
using System;
using Microsoft.Xna.Framework;
using Fields.Actors;

namespace Fields.AI
{
    public class Patrol : Behaviour
    {
        /// <summary>
        /// Distance at which the approach stops: half the distance to the target when the arrest
        /// began, plus 50, so a target 300 away gives 200.
        /// </summary>
        private float wantedDist;
        /// <summary>
        /// The target's RoundsLeft when the arrest began; any change to it during "arrest" moves
        /// the guard to "hold_ground".
        /// </summary>
        private int targetRounds;
        /// <summary>
        /// Set once the guard has come within wantedDist. After that, being outside the distance
        /// again switches to "hold_ground" instead of running.
        /// </summary>
        private bool reachedTarget;

        private string mode;

        public Patrol(Automation automation, Actor actor, FieldsGame game)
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
            wantedDist = 0;
            reachedTarget = false;
            mode = "patrol";

            actor.rotationY = -Helper.halfPi;
            actor.Action("walk");
        }

        public override void ReportEvent(string eventName, string detail)
        {
            if (mode == "patrol")
            {
                if (eventName == "blocked")
                {
                    Turn();
                    actor.Action("walk");
                }

                if (eventName == "alert")
                {
                    // An alert makes the parent pick a target. If one is found, the event is
                    // rewritten as a "call" for that index, so the branch below handles it in the
                    // same invocation.
                    parent.NextTarget();
                    if (actor.TargetedActor != -1)
                    {
                        detail = actor.TargetedActor.ToString();
                        eventName = "call";
                    }
                }

                if (eventName == "call")
                {
                    // The detail must be an actor index written as text, or int.Parse throws.
                    actor.TargetedActor = int.Parse(detail);
                    targetTimer = -1.0f;

                    Actor targetActor = game.actorEngine.Actors[actor.TargetedActor];
                    Vector3 diff = targetActor.position - actor.position;

                    wantedDist = diff.Length() / 2.0f + 50;
                    targetRounds = targetActor.RoundsLeft;

                    mode = "arrest";
                }
                return;
            }

            if (mode == "arrest")
            {
                // Events other than "blocked" are ignored during arrest, and every event is
                // ignored in hold_ground.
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
        }

        public override void Update(float dt)
        {
            //Check if my target died.
            base.Update(dt);

            // Only the mode changes here, so wantedDist, reachedTarget and the heading keep their
            // old values until StartPatrol runs.
            if (target == null)
                mode = "patrol";

            if (mode == "patrol")
            {

                // The heading drifts by a fixed 0.001 on each update, not scaled by dt.
                if (!LegitTarget(actor.TargetedActor))
                {
                    StartTargetTimer(1000);
                    actor.rotationY += 0.001f;
                    actor.Action("walk");
                    return;
                }
               
                targetTimer = -1;
                wantedDist = toTarget.Length() / 2.0f + 50;
                targetRounds = target.RoundsLeft;

                int rand = game.Random(5);
                game.audioEngine.Play3D("halt" + rand.ToString(), actor.position);

                mode = "arrest";

                // Broadcast the alert
                game.actorEngine.BroadcastEvent("call", actor.TargetedActor.ToString(),
                    actor.Automation.Alignment, actor.position, 500);
                return;           
            }
            else if (mode == "arrest")
            {
                actor.IdleTime = 0;

                Turn(targetRotation);

                // With wantedDist 200, the guard stops at 180 and marks reachedTarget; if the
                // target then moves to 220, the next update goes to hold_ground instead of
                // chasing.
                if (toTarget.Length() < wantedDist)
                {
                    actor.Action("stop");
                    reachedTarget = true;
                }
                else if (reachedTarget)
                {
                    mode = "hold_ground";
                }
                else
                {
                    actor.Action("run");
                }

                // This is checked after the distance step, so a change in rounds overrides
                // whatever that step chose.
                if (target.RoundsLeft != targetRounds)
                {
                    mode = "hold_ground";
                }
                return;
            }
            else if (mode == "hold_ground")
            {
                actor.IdleTime = 0;

                Turn(targetRotation);

                if (target.shot)
                {
                    StartPatrol();
                    return;
                }

                // Shooting needs line of sight, and the shoot action is issued only when ShootWait
                // reads 0.
                if (LOS(actor.Target))
                {
                    StartShootTimer(100);
                    if(ShootWait == 0)
                    actor.Action("shoot");
                }

                return;
            }
        }
    }
}
