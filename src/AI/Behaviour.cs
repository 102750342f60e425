using System;
using Microsoft.Xna.Framework;

namespace Fields.AI
{
    /// <summary>
    /// Base of every AI behaviour: where the target lies, the retarget and shot timers, turning,
    /// and line-of-sight tests.
    /// </summary>
    public class Behaviour
    {
        /// <summary>
        /// Radians per millisecond for Turn(angle).
        /// </summary>
        const float TurnRate = 0.005f;

        protected Actor actor;
        protected FieldsGame game;
        protected Automation parent;
        protected Actor target;
        protected Vector3 toTarget;
        protected float targetRotation;
        protected float targetTimer = -1;
        protected float shootingWait;
        float frameTime;

        protected float ShootWait
        {
            get { return shootingWait; }
        }

        public Behaviour(Automation automation, Actor actor, FieldsGame game)
        {
            parent = automation;
            this.actor = actor;
            this.game = game;
        }

        public virtual void Initialize()
        {
        }

        public virtual void ReportEvent(string eventName, string detail)
        {
        }

        public virtual void Update(float dt)
        {
            frameTime = dt;
            if (targetTimer >= 0)
            {
                targetTimer -= dt;
                if (targetTimer < 0)
                {
                    targetTimer = -1;
                    parent.NextTarget();
                }
            }

            // With no target index the actor keeps the one it had: null means none yet, and a
            // target that went down still reads as shot.
            if (actor.TargetedActor != -1)
                target = game.actorEngine.Actors[actor.TargetedActor];
            if (target != null)
            {
                toTarget = target.position - actor.position;
                targetRotation = Helper.Dir2Rot(toTarget);
            }

            // 0 means "fire now" for exactly one update; the next update makes the timer idle (-1)
            // so StartShootTimer can start it again.
            if (shootingWait == 0)
                shootingWait = -1;
            else if (shootingWait > 0)
                shootingWait = Math.Max(shootingWait - dt, 0);
        }

        /// <summary>
        /// About-face, used when blocked.
        /// </summary>
        protected void Turn()
        {
            actor.rotationY += MathHelper.Pi;
        }

        /// <summary>
        /// Turns the shortest way toward angle and lands on it exactly once within one step.
        /// </summary>
        protected void Turn(float angle)
        {
            float diff = MathHelper.WrapAngle(angle - actor.rotationY);
            float step = TurnRate * frameTime;
            if (Math.Abs(diff) <= step)
                actor.rotationY = angle;
            else
                actor.rotationY += Math.Sign(diff) * step;
        }

        /// <summary>
        /// True unless terrain rises above the line from the gun to pos at any of 19 samples.
        /// </summary>
        protected bool LOS(Vector3 pos)
        {
            Vector3 from = actor.position + actor.GunPos;
            Vector3 step = (pos - from) / 20;
            for (int i = 1; i < 20; i++)
            {
                Vector3 sample = from + step * i;
                if (game.terrain.IsUnder(ref sample))
                    return false;
            }
            return true;
        }

        protected bool LegitTarget(int index)
        {
            return index != -1 && parent.CanTarget(game.actorEngine.Actors[index]);
        }

        /// <summary>
        /// Leaves a running timer alone, since callers ask again on every update.
        /// </summary>
        protected void StartTargetTimer(float ms)
        {
            if (targetTimer < 0)
                targetTimer = ms;
        }

        protected void StartShootTimer(float ms)
        {
            if (shootingWait < 0)
                shootingWait = ms;
        }

        protected bool Random(int n)
        {
            return game.Random(n) == 0;
        }

        /// <summary>
        /// Tries headings fanning out from the current one in steps of π/8; keeps the current
        /// heading when no island is in reach.
        /// </summary>
        protected float FindIsland()
        {
            for (int i = 0; i < 16; i++)
            {
                float angle = actor.rotationY + (i % 2 == 1 ? 1 : -1) * ((i + 1) / 2) * MathHelper.Pi / 8;
                if (game.terrain.NearbyIsland(actor.position, angle))
                    return angle;
            }
            return actor.rotationY;
        }
    }
}
