/*
 * Drives an enemy through three string-keyed modes. In "patrol" it wanders on random headings, in
 * "duck_attack" it crouches facing the target and shoots when it has line of sight, and in
 * "run_attack" it charges the target before ducking and rolling again. Update runs the current
 * mode each frame, while ReportEvent reacts to "blocked" and "call" events from outside.
 * FoundTarget broadcasts a "call" whose detail is the target id, the same event name and format
 * that the "call" branch of ReportEvent parses.
 */
using System;
using Microsoft.Xna.Framework;

namespace Fields.AI
{
    public class WonderPatrol : Behaviour
    {
        /// <summary>
        /// Holds "patrol", "duck_attack" or "run_attack"; Update only acts on these three values.
        /// </summary>
        string mode;
        float wantedDir;
        /// <summary>
        /// Counts down by dt in both attack modes, and when it drops below zero the enemy swaps
        /// between ducking and running. It starts at 0, so entering duck_attack with that value
        /// switches to run_attack on the first frame with a positive dt.
        /// </summary>
        float runCounter;
        /// <summary>
        /// Snapshot of the target's RoundsLeft, taken the first time a legit target is seen; -1
        /// means no snapshot yet.
        /// </summary>
        int roundsLeft = -1;
        /// <summary>
        /// Set when blocked outside patrol. While it is set, run_attack keeps its current heading
        /// instead of turning to the target, until blockTimer falls below zero.
        /// </summary>
        bool blocked;
        float blockTimer;

        public WonderPatrol(Automation automation, Actor actor, FieldsGame game)
            : base(automation, actor, game)
        {

        }

        public override void Initialize()
        {
            base.Initialize();

            wantedDir = actor.rotationY;
            StartPatrol();
        }

        private void StartPatrol()
        {
            mode = "patrol";
            actor.rotationY = -MathHelper.PiOver2;
            actor.Action("walk");
        }

        public override void ReportEvent(string eventName, string detail)
        {
            if (mode == "patrol")
            {
                if (eventName == "blocked")
                {
                    if (detail == "cliff")
                    {
                        Turn();
                        actor.Action("walk");
                    }
                    else
                    {
                        Turn();
                        actor.Action("stop");
                    }
                }
                if (eventName == "call")
                {
                    // Int32.Parse throws if the detail is not a whole number, so a "call" must
                    // carry an actor id.
                    actor.TargetedActor = Int32.Parse(detail);
                    targetTimer = -1;
                    mode = "duck_attack";
                }
            }
            else
            {
                if (eventName == "blocked")
                {
                    Turn();
                    blocked = true;
                    blockTimer = 500;
                }
            }
        }

        private void FoundTarget()
        {
            int i = game.Random(5);
            game.audioEngine.Play3D("halt" + i, actor.position);
            mode = "duck_attack";
            game.actorEngine.BroadcastEvent("call", actor.TargetedActor.ToString(), actor.Automation.Alignment, actor.position, 500f);
        }

        public override void Update(float dt)
        {
            base.Update(dt);

            // Losing the target from any mode drops back to patrol on the same frame.
            if (actor.TargetedActor == -1) mode = "patrol";
            if (mode == "patrol")
            {
                if (!LegitTarget(actor.TargetedActor))
                {
                    StartTargetTimer(1000);
                    if (Random(100)) actor.Action("walk");
                    if (Random(50)) wantedDir = MathHelper.ToRadians(game.Random(360));
                    Turn(wantedDir);
                }
                else
                {
                    if (roundsLeft == -1)
                    {
                        roundsLeft = target.RoundsLeft;
                    }

                    // The attack starts when the target's RoundsLeft has changed since the
                    // snapshot or the target is within 200 units; otherwise the target is dropped
                    // and patrol carries on.
                    if (roundsLeft != target.RoundsLeft)
                    {
                        FoundTarget();
                    }
                    else if (Vector3.Distance(actor.position,target.position) < 200)
                    {
                        FoundTarget();
                    }
                    else
                    {
                        actor.TargetedActor = -1;
                    }
                }
            }
            else if (mode == "duck_attack")
            {
                actor.IdleTime = 0;
                Turn(targetRotation);
                actor.Action("duck");

                runCounter -= dt;
                if (runCounter < 0)
                {
                    mode = "run_attack";
                    // Runs for a random span added to 500, so for at least 500 in dt units.
                    runCounter = game.Random(500) + 500;
                }
                // A shot target ends the attack, although the LOS check below still runs this
                // frame.
                if (target.shot) StartPatrol();

                if (LOS(actor.Target))
                {
                    StartShootTimer(200);
                    // Fires only once ShootWait has reached zero.
                    if (ShootWait == 0) actor.Action("shoot");
                }
            }
            else if (mode == "run_attack")
            {
                actor.Action("run");
                if (!blocked)
                {
                    Turn(targetRotation);
                }
                else
                {
                    blockTimer -= dt;
                    if (blockTimer < 0) blocked = false;
                }
                runCounter -= dt;
                if (runCounter < 0)
                {
                    mode = "duck_attack";
                    // Ducks again for up to game.Random(2000), rolling along the heading it had
                    // while running.
                    runCounter = game.Random(2000);
                    actor.RollDirection = actor.rotationY;
                    actor.Action("duck");
                    actor.Action("roll");                    
                }
            }

        }

    }
}
