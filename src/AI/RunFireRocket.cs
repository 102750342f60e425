/*
 * Drives one actor through string-named modes on each Update. "wait" looks for a legitimate
 * target, "fire" turns toward it and shoots after a delay, and "kneel" ducks for two seconds after
 * a "hit" event before going back to the interrupted mode. A separate route, "run1" to "hide" to
 * "run2", runs the actor to fixed map points, pauses, and ends in "fire". Losing the target (null
 * or shot) drops any mode but "kneel" back to "wait", and the "wait" branch then runs in the same
 * tick.
 */
using System;
using Fields.Actors;
namespace Fields.AI
{
public class RunFireRocket : Behaviour
{
    /// <summary>
    /// Current mode name; every branch in Update compares it against these literal strings.
    /// </summary>
    string mode;
    string oldMode;
    float fireTimer;
    float hideTimer;
    float kneelTimer;
    bool animated;

    //constuctors
    public RunFireRocket(Automation automation, Actor actor, FieldsGame game)
        : base(automation, actor, game) { }

    void StartWaiting()
    {
        mode = "wait";
        actor.rotationY = -Helper.halfPi;
        actor.Action("stop");
    }
    public override void Initialize()
    {
        base.Initialize();
        StartWaiting();
    }

    public override void ReportEvent(string eventName, string detail)
    {
        if (eventName == "hit")
        {
            kneelTimer = 2000;
            oldMode = mode;
            mode = "kneel";
            // A second hit while already kneeling would save "kneel" as the mode to return to, and
            // the actor would never leave it, so oldMode falls back to "wait".
            if (oldMode == "kneel")
                oldMode = "wait";
        }
    }

    public override void Update(float dt)
    {
        base.Update(dt);
        actor.IdleTime = 0;
        if (target == null || target.shot)
        {
            if (mode != "kneel")
                StartWaiting();
        }

        // "duck" is re-issued on every tick while kneeling, as kneelTimer counts down from 2000
        // ms.
        if (mode == "kneel")
        {
            actor.Action("duck");
            kneelTimer -= dt;
            if (kneelTimer < 0)
            {
                actor.Action("revive");
                mode = oldMode;
            }
        }
        else if (mode == "wait")
        {
            // With no valid targeted actor, it retries through StartTargetTimer(1000) and skips
            // the rest of this tick.
            if (!LegitTarget(actor.TargetedActor))
            {
                StartTargetTimer(1000);
                return;
            }

            // Counting down from 8000 ms, the first 4000 ms only turn toward the target; "shoot"
            // is issued on every tick from 4000 down to 0.
            fireTimer = 8000;
            mode = "fire";
        }
        else if (mode == "fire")
        {
            Turn(targetRotation);
            fireTimer -= dt;
            if (fireTimer < 0)
            {
                actor.Action("animate_warrior");
                mode = "wait";
            }
            else if (fireTimer < 4000)
            {
                actor.Action("shoot");
            }
        }else if (mode == "run1")
        {

            // Atan2 takes the X offset first, giving a heading toward the fixed point (12000,
            // 550); running stops once Z passes 550.
            float angle = (float)Math.Atan2(12000 - actor.position.X, 550 - actor.position.Z);
            Turn(angle);
            actor.Action("run");
            if (actor.position.Z > 550)
            {
                actor.Action("stop");
                hideTimer = 3000;
                animated = false;
                mode = "hide";
            }
        }
        else if (mode == "hide")
        {
            Turn(-1.6f);
            hideTimer -= dt;
            if (hideTimer < 0)
            {
                mode = "run2";
            }
            else if (!animated && hideTimer < 2000)
            {
                actor.Action("animate_warrior");
                animated = true;
            }
        }
        else if (mode == "run2")
        {
            float angle = (float)Math.Atan2(12018 - actor.position.X, 300 - actor.position.Z);
            Turn(angle);
            actor.Action("run");
            if (actor.position.Z < 300)
            {
                actor.Action("stop");
                actor.Action("fire");
                // Starting at 5000 rather than 8000 leaves only 1000 ms of aiming before shooting
                // begins at 4000.
                fireTimer = 5000;
                mode = "fire";
            }
        }
    }
   
}
}
