using System;
using Microsoft.Xna.Framework;

namespace Fields.AI
{
    /// <summary>
    /// The player's behaviour in cut scenes: walks a route of two waypoints, stops, and turns to a
    /// final angle.
    /// </summary>
    public class CutScene : Behaviour
    {
        public Vector3 waypoint1;
        public Vector3 waypoint2;
        /// <summary>
        /// 1000 means no final turn.
        /// </summary>
        public float finalAngle = 1000;
        public string speed = "walk";

        /// <summary>
        /// 0 idle, 1 and 2 heading for waypoint1 and waypoint2, 3 turning to finalAngle.
        /// </summary>
        int leg;
        bool started;

        public CutScene(Automation automation, Actor actor, FieldsGame game)
            : base(automation, actor, game)
        {
        }

        /// <summary>
        /// Arms the route. The first call comes from StartBehaviour at spawn, before any waypoint
        /// is set, so it arms nothing.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
            leg = started ? 1 : 0;
            started = true;
        }

        /// <summary>
        /// A block ends the current leg, so an obstacle can't hold a script up for ever.
        /// </summary>
        public override void ReportEvent(string eventName, string detail)
        {
            if (eventName == "blocked" && detail != "cliff" && leg > 0 && leg < 3 && game.CutSceneManager.InCutScene)
                NextLeg();
        }

        /// <summary>
        /// Steers only inside a cut scene, so the pad drives the player in play.
        /// </summary>
        public override void Update(float dt)
        {
            base.Update(dt);
            if (leg == 0 || !game.CutSceneManager.InCutScene)
                return;

            if (leg < 3)
            {
                Vector3 delta = (leg == 1 ? waypoint1 : waypoint2) - actor.position;
                delta.Y = 0;
                if (delta.Length() > 10)
                {
                    // Faces the waypoint at once; a gradual turn could circle it.
                    actor.rotationY = Helper.Dir2Rot(delta);
                    actor.Action(speed);
                    return;
                }
                NextLeg();
            }
            else if (finalAngle == 1000 || actor.rotationY == finalAngle)
                leg = 0;
            else
                Turn(finalAngle);
        }

        void NextLeg()
        {
            leg++;
            if (leg == 3)
                actor.Action("stop");
        }
    }
}
