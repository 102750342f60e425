using System;
using Microsoft.Xna.Framework;

namespace Fields.AI
{
    /// <summary>
    /// Crew member that keeps a post in formation beside player one, shoots enemies and ducks the
    /// plague.
    /// </summary>
    public class Support : Behaviour
    {
        Vector3 post;
        /// <summary>
        /// Counts down to the end of a plague duck; the last 5000 ms are spent ducked.
        /// </summary>
        float plagueTimer;

        public Support(Automation automation, Actor actor, FieldsGame game)
            : base(automation, actor, game)
        {
        }

        public override void Initialize()
        {
            base.Initialize();
            Vector2 offset = game.CrewManager.GetFormationPos();
            post = new Vector3(offset.X, 0, offset.Y);
        }

        public override void ReportEvent(string eventName, string detail)
        {
            if (eventName == "blocked" && detail == "land")
                actor.Action("jump");
            // The swarm comes toward -X at a unit per 5.7 ms: the member goes down half a second
            // before it arrives and stays down 5 s.
            if (eventName == "plague")
                plagueTimer = (float.Parse(detail) - actor.position.X) * 5.7f + 4500;
        }

        public override void Update(float dt)
        {
            base.Update(dt);
            if (plagueTimer > 0)
            {
                plagueTimer -= dt;
                if (plagueTimer < 5000)
                {
                    actor.Action(plagueTimer > 0 ? "duck" : "stop");
                    return;
                }
            }

            // A target set from outside (RocketBoss's woken warrior) is kept while it is legal.
            bool legit = LegitTarget(actor.TargetedActor);
            if (legit)
                targetTimer = -1;
            else
                StartTargetTimer(500);

            // Kept inside the Z edges, where a post beyond them would hold the member running.
            Vector3 toPost = game.Players[0].position + post;
            toPost.Z = MathHelper.Clamp(toPost.Z, 190, 570);
            toPost -= actor.position;
            toPost.Y = 0;
            if (toPost.Length() > 60)
            {
                Turn(Helper.Dir2Rot(toPost));
                actor.Action("run");
            }
            else
            {
                actor.Action("stop");
                if (legit)
                    Turn(targetRotation);
            }

            if (legit && parent.InFront(target.position) && LOS(actor.Target))
            {
                StartShootTimer(300);
                if (ShootWait == 0)
                    actor.Action("shoot");
            }
        }
    }
}
