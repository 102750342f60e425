/*
 * An underground actor that picks a target near its start point and follows it while rising from
 * 450 units below the terrain. It roars and shakes every controller on the way up, then surfaces
 * and bites. As it sinks again it drags a caught target down, and a non-player victim is marked
 * dead once the worm is deeper than 250. Initialize resets all state before each use. GiveUp stops
 * all updates when there is no target or the sequence is over, and a close explosion holds it at
 * its current depth.
 */
using Microsoft.Xna.Framework;
using System;
using Fields.AI;
using Microsoft.Xna.Framework.Audio;

namespace Fields.Actors
{
    class Worm : Actor
    {
        bool chomped;
        bool gotTarget;
        bool searched;
        /// <summary>
        /// Distance below the terrain surface; the height is set from it every frame, so it shrinks
        /// as the worm rises.
        /// </summary>
        float depth = 450.0f;
        /// <summary>
        /// Centre of the 400-unit search radius.
        /// </summary>
        Vector3 startPos;

        Actor chompTarget;
        float dirtTimer;
        bool die;
        bool roared;


        public void Initialize(Vector3 position)
        {
            this.position = position;
            startPos = position;
            GiveUp = false;
            Dead = false;
            this.depth = 450.0f;
            // Samples the terrain at the parameter, not at the field.
            this.position.Y = game.terrain.GetHeight(ref position) - depth;
            chomped = false;
            gotTarget = false;
            searched = false;
            chompTarget = null;
            dirtTimer = 0.0f;
            die = false;
            freeze = false;
            roared = false;

            Action("stop");
        }

        protected override void InitParams()
        {
            base.InitParams();
            Automation.Alignment = "nuetral";
            Automation.SetBehaviour("statue");
            firingRate = 10000.0f;
            scale = 7.0f;
            ragDoll = new RagDoll(this, game, 4.4f);
            Targetable = false;
            rotationY = 1.6f;
        }

        private void FindTarget()
        {
            Actor player = null;
            Actor target = null;

            // An actor qualifies if it is skinned, targetable, no more than 100 below the terrain
            // under the worm, and within 400 of startPos horizontally.
            foreach (Actor a in game.actorEngine.Actors)
                if (a != this && a.skinned && a.Targetable 
                    && a.position.Y >= game.terrain.GetHeight(ref this.position) - 100 &&
                    Vector2.Distance(new Vector2(startPos.X, startPos.Z), new Vector2(a.position.X, a.position.Z)) < 400.0f)
                    if (a is Player)
                        player = a;
                    else
                        target = a;
                        

            // A player in range always wins; otherwise the last qualifying actor in the list is
            // kept.
            if (player != null)
                target = player;

            // When nothing qualifies, target is null and IndexOf gives -1 unless the list holds a
            // null entry.
            TargetedActor = game.actorEngine.Actors.IndexOf(target);
        }

        public override void Action(string action)
        {
            switch (action)
            {
                // Being shot only clears the flag and stiffens the ragdoll; apart from "stop" and
                // "idle", every other action is ignored.
                case "shot":
                    shot = false;
                    ragDoll.Relax = false;
                    break;
                case "stop":
                case "idle":
                    Animate("Idle");
                    CurrentAction = action;
                    break;
            }
        }

        public override void Explosion(Vector3 pos, Vector3 dir, float force, Explosion explosion)
        {
            // Dies when the blast lies within 1.7 times the sphere's radius of the sphere's
            // centre.
            if ((position + boundingSphere.Center - pos).Length() < (boundingSphere.Radius * 1.7f))
                die = true;
                
        }

        public override void Update(float dt)
        {
            if(GiveUp)
                return;

            TimeSpan time = animationPlayer.CurrentTime;
            // After surfacing, freeze is set once the clip reaches 450 ms.
            if (time.TotalMilliseconds >= 450 && chomped)
            {
                freeze = true;
                
            }

            ragDoll.Relax = false;

            base.Update(dt);

            if (die)
            {
                // A dead worm stays at the depth it had reached.
                position.Y = game.terrain.GetHeight(ref position) - depth;
                return;
            }

            if (!searched)
            {
                FindTarget();
                if (TargetedActor != -1)
                {
                    chompTarget = game.actorEngine.Actors[TargetedActor];
                    position.X = chompTarget.position.X;
                    position.Z = chompTarget.position.Z;
                }
                else
                {
                    GiveUp = true;
                    return;
                }

                // The index is cleared again once chompTarget is stored, and searched makes this
                // run only once per Initialize.
                TargetedActor = -1;
                searched = true;
            }

            if (!chomped)
            {
                // Deeper than 200 it copies the target's whole position; Y is replaced at the end,
                // so only X and Z count.
                if (depth > 200.0f)
                    position = chompTarget.position;
                dirtTimer -= dt;
                if (dirtTimer < 0)
                {
                    game.particleEngine.AddDirtCloud(position + new Vector3(game.Random(100) - 50, 0, game.Random(100) - 50));
                    // The next dirt cloud comes after 100 to 299 ms, up to 50 units away on X and
                    // Z.
                    dirtTimer = game.Random(200) + 100;
                }
                // Rises 0.5 units per ms: from 450 it passes 300 after 300 ms and surfaces below
                // 50 after 800 ms.
                depth -= dt * 0.5f;
                if (depth < 300.0f && !roared)
                {
                    game.audioEngine.Play3D("worm", position);
                    roared = true;
                    if (chompTarget is Player && !chompTarget.shot)
                        game.Fields.StartTemporal(chompTarget.position);

                    foreach (Controls c in game.Controllers)
                        c.AddVibrate(1500.0f, 0.3f);
                }
                if (depth < 50.0f)
                {
                    chomped = true;
                    freeze = false;
                    Action("idle");
                }
            }
            else
            {
                // The bite can only land while depth is between 70 and 100, which at 0.09 per ms
                // lasts about 333 ms.
                if (depth > 70.0f && depth < 100 && !gotTarget)
                    ChompTarget();
                depth += dt * 0.09f;
                if (depth > 100 && gotTarget)
                {
                    chompTarget.ragDoll.Relax = false;
                    // A caught target sinks at 0.1 units per ms, a little faster than the worm's
                    // 0.09.
                    chompTarget.position.Y -= dt * 0.1f;
                }
                if (depth > 250.0f)
                {
                    GiveUp = true;
                    // Player victims are not marked dead here.
                    if (chompTarget != null && gotTarget && !(chompTarget is Player))
                        chompTarget.Dead = true;

                }
            }

            position.Y = game.terrain.GetHeight(ref position) - depth;
        }

        private void ChompTarget()
        {
            Vector3 h = Vector3.Zero;
            // The reference point is raised 60 units when the target has been shot.
            if (chompTarget.shot)
                h.Y += 60;
            // A bite needs the target within 60 units, on the ground, and a hit from its own
            // collision test at its first ragdoll part.
            if (Vector3.Distance(position, chompTarget.position + h) < 60.0f && !chompTarget.airborne
                && chompTarget.Collision(chompTarget.ragDoll.Parts[0].Position, Vector3.Left, 10.0f))
            {
                chompTarget.Life = 0;
                chompTarget.Action("shot");
                gotTarget = true;
            }
        }

        /// <summary>
        /// Empty, so the worm aims nothing.
        /// </summary>
        protected override void AimGun()
        {
        }

        protected override Actor GetClone()
        {
            return new Worm();
        }

        public Worm()
        {
        }

        public bool GiveUp;

        public Worm(string AssetPath, FieldsGame game)
            : base(AssetPath, game)
        {
        }
    }
}
