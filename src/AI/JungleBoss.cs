/*
 * Drives a boss actor that now and then opens a portal near itself and runs into it to come out
 * ahead of its target. When no portal is open, it closes in on the target and stops within 400
 * units. Each Update first clears a portal that has died, then counts down the portal timer, then
 * steers, then decides whether to fire. ReportEvent("blocked") turns the boss and pauses steering
 * for 500 ms.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;
using Microsoft.Xna.Framework.Net;

namespace Fields.AI
{
    /// <summary>
    /// Runs toward a portal it opened near itself whose exit lands 250 units ahead of the target
    /// along the line from itself to the target.
    /// </summary>
    public class JungleBoss : Behaviour
    {
        /// <summary>
        /// blocked and blockTimer hold the steering pause set by ReportEvent; Update counts
        /// blockTimer down in milliseconds until it goes negative.
        /// </summary>
        bool blocked;
        float blockTimer;
        bool portalOpen;
        Vector3 portalPos;
        Fields.PortalField portal;
        /// <summary>
        /// The first portal can open 2000 ms after creation; after each expiry the timer is reset
        /// to 1500 plus game.Random(1000).
        /// </summary>
        float portalTimer = 2000;
        public JungleBoss(Automation automation, Actor actor, FieldsGame game)
            : base(automation, actor, game)
        {

        }

        /// <summary>
        /// Only "blocked" is handled; it turns away and suspends steering for 500 ms, and any other
        /// event is ignored.
        /// </summary>
        public override void ReportEvent(string eventName, string detail)
        {
            if (eventName == "blocked")  //we have run into a comrade
            {
                Turn();
                blocked = true;
                blockTimer = 500;
            }
        }

		public override void Update(float dt)
		{
			base.Update(dt);
            actor.IdleTime = 0; //we get special treatment to avoid being in idle state

            // Once the field reports Dead, the reference is dropped so a new portal can be opened
            // on the next timer expiry.
            if (portal != null && portal.Dead)
            {
                portal = null;
                portalOpen = false;
            }
            portalTimer -= dt;
            if (portalTimer < 0)
            {
                if (!portalOpen && target!=null)
                {
                    // The entrance sits within about 100 units of the boss in X and Z and 60 units
                    // up, kept within Z 300–500 and at X 11900 or less.
                    Vector3 variance = new Vector3(game.Random(200) - 100,0,game.Random(200) - 100);
                    portalPos = actor.position + variance + Vector3.Up * 60;
                    if (portalPos.Z < 300) portalPos.Z = 300;
                    if (portalPos.Z > 500) portalPos.Z = 500;
                    if (portalPos.X > 11900) portalPos.X = 11900;
                    Vector3 targetDirection = Vector3.Normalize(toTarget);
                    // The exit is 250 units past the target along the boss-to-target line, 60
                    // units above the terrain there, and is clamped the same way as the entrance.
                    Vector3 targetPos = target.position + targetDirection * 250;
                    targetPos.Y = game.terrain.GetHeight(ref targetPos);
                    targetPos.Y += 60;
                    if (targetPos.Z < 300) targetPos.Z = 300;
                    if (targetPos.Z > 500) targetPos.Z = 500;
                    if (targetPos.X > 11900) targetPos.X = 11900;
                    portal = new Fields.PortalField(portalPos, targetPos, game);
                    game.Fields.AddPortalField(portal);
                    portalOpen = true;
                }
                // The timer resets even while a portal is open, so the open check simply repeats
                // every 1500 ms or more.
                portalTimer = game.Random(1000) + 1500;
            }

            int targetIndex = actor.TargetedActor;
            if (targetIndex == -1)
            {
                // With no target, targeting is retried in 200 ms and steering and firing are
                // skipped this frame.
                StartTargetTimer(200);
                return;
            }
            if (blocked)
            {
                blockTimer -= dt;
                if (blockTimer < 0)
                    blocked = false;
            }
            else if (portalOpen)
            {
                Vector3 deltaPos = (portalPos - actor.position);
                // Runs to the entrance until within 90 units, then waits there facing the target.
                // Atan2(X, Z) measures heading from +Z toward +X, so a delta of (100, 0, 0) gives
                // π/2.
                if (deltaPos.Length() > 90)
                {
                    float portalHeading = (float)Math.Atan2(deltaPos.X, deltaPos.Z);
                    Turn(portalHeading);
                    actor.Action("run");
                }
                else
                {
                    Turn(targetRotation);
                    actor.Action("stop");
                }
            }
            else
            {
                Turn(targetRotation);
                if (toTarget.Length() < 400)
                    actor.Action("stop");
                else
                    actor.Action("run");
            }
            // A downed target triggers a retarget; otherwise the boss fires only when the target
            // is in front and shootingWait has reached zero.
            if (this.target.shot)
            {
                StartTargetTimer(200);
            }
            else
                if (actor.Automation.InFront(this.target.position))
                {
                    StartShootTimer(100);
                    if (shootingWait == 0)
                        actor.Action("shoot");
                }
		}
    }
}
