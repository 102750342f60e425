/*
 * Drives a rocket-firing boss that an immune field shields while any terracotta warrior is still
 * standing. A shoot request starts a launch animation, and Update fires the rocket 1000 ms later;
 * "animate_warrior" wakes a statue to attack. Hits cost Life only while the field is off. The
 * field drops when every warrior is down, on "vulnerable", or when a rocket lands near him. Death
 * returns all warriors to statues, and Update runs in player-local time.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using SkinnedModel;

namespace Fields.Actors
{
    class RocketBoss : Enemy
    {
        /// <summary>
        /// Countdown in ms from the start of the launch animation to the rocket leaving; it matters
        /// only while waitingForLaunch is set.
        /// </summary>
        float launchTimer;
        bool waitingForLaunch;
        /// <summary>
        /// Created far off at (-1000, -1000, -1000) in InitParams and moved onto the boss in each
        /// Update.
        /// </summary>
        Fields.ImmuneField immuneField;
        int animateCount;

        protected override void InitParams()
        {
            base.InitParams();
            Automation.SetBehaviour("run_fire_rocket");
            ShoulderPos = new Vector3(20, 85, 0);
            ArmLength = 20;
            MaxRounds = 1000;
            RoundsLeft = MaxRounds;
            // At most one rocket every 5000 ms of firingTimer.
            firingRate = 5000;
            shootSound = "rocket";
            immuneField = game.Fields.MakeImmune(new Vector3(-1000));
            animateCount = 0;
        }
        public override void Action(string action)
        {
            switch (action)
            {
                case "vulnerable":
                    Vulnerable();
                    break;
                case "revive":
                    // Restores the shield and stops; base.Action receives "stop", not "revive".
                    immuneField.FadeOn();
                    base.Action("stop");
                    break;
                case "shoot":

                    if (!Reloading)
                        if (firingTimer > firingRate)
                        {
                            Animate("Launch");
                            CurrentAction = action;
                            // The rocket itself is spawned by Update once this 1000 ms delay runs
                            // out.
                            launchTimer = 1000;
                            firingTimer = 0;
                            waitingForLaunch = true;
                        }
                    break;
                case "stop":
                    speed = 0;
                    // While airborne only the speed is zeroed; the idle animation and the
                    // CurrentAction change wait until he is grounded.
                    if (!airborne)
                    {
                        Animate("Idle");
                        CurrentAction = action;
                    }
                    break;
                case "animate_warrior":
                    // Scans the whole actor list once from a random index, wrapping around, and
                    // the last match in scan order wins. For example, with 5 actors and start 3,
                    // indices 3, 4, 0, 1, 2 are checked.
                    int i = game.Random(game.actorEngine.Actors.Count);
                    int start = i;
                    int found = -1;
                    do{
                        Actor actor = game.actorEngine.Actors[i];
                        if (actor is TerraCotta 
                            && actor.Targetable == false)  //only animate stationary statues
                            found = i;
                        i = (i + 1) % game.actorEngine.Actors.Count;
                    }
                    while(i!=start);
                    if (found != -1)
                    {
                        // The woken warrior targets actor 0 and gets a radius-300 bounding sphere
                        // centred 51 units up.
                        game.actorEngine.Actors[found].TargetedActor = 0;
                        game.actorEngine.Actors[found].Automation.SetBehaviour("sword_attack");
                        game.actorEngine.Actors[found].Targetable = true;
                        game.actorEngine.Actors[found].boundingSphere = new BoundingSphere(new Vector3(0, 51, 0), 300);
                        // Every comrade is retargeted at the woken warrior.
                        foreach (Actor actor in game.actorEngine.Actors)
                        {
                            if (actor is Comrade)
                            {
                                actor.TargetedActor = found; //queue up the comrades to shoot at warrior sooner
                            }
                        }
                        animateCount++;
                    }
                    break;
				// Swallowed here so base.Action never sees "shot".
				case "shot":
				break;
                default:
                    base.Action(action);
                    break;
            }
        }

        protected override void AimGun()
        {
            if (TargetedActor == -1)
                return;
            // Aims 20 units below the target's aim point.
            Target = game.actorEngine.Actors[TargetedActor].GetPosAsTarget() + Vector3.Down * 20;
            Matrix rotMatrix = Matrix.CreateRotationY(rotationY);
            Vector3 shoulderOffset = Vector3.Transform(ShoulderPos, rotMatrix);
            Vector3 aimDir = Target - (position + shoulderOffset);
            aimDir.Normalize();
            GunPos = shoulderOffset + aimDir * ArmLength;
        }
        private void Die(Vector3 dir, float force)
        {
            // Pushes every ragdoll part along the killing hit's direction with its force before
            // letting the ragdoll go limp.
            foreach (Part part in ragDoll.Parts)
            {
                ragDoll.Collision(part.Position, dir, force);
            }
            ragDoll.Relax = true;
            Animate("Idle");
            shot = true;
            CurrentAction = "stop";
            // Returns every terracotta warrior to statue behaviour and makes it untargetable.
            for (int i = 0; i < game.actorEngine.Actors.Count; i++)
            {
                TerraCotta warrior = game.actorEngine.Actors[i] as TerraCotta;
                if (warrior != null)
                {
                    warrior.Automation.SetBehaviour("statue");
                    warrior.Targetable = false;
                }
            }

        }

        public override bool Collision(Vector3 pos, Vector3 dir, float force)
        {
            bool retVal = base.Collision(pos, dir, force);
            // Only a confirmed hit with positive force counts; each costs 2 Life, and death comes
            // at 0 or below.
            if (retVal && force > 0)
            {
                if (!immuneField.On)  //immune field blocks extra hit messages when strafing a swarm of immune ninjas
                {
                    Life -= 2; 
                    if (Life <= 0)
                    {
                        Die(dir, force);
                    }
                    else
                        ragDoll.Reset();
                }
                else
                {
                    //ouch
                    game.audioEngine.Play3D("ahh", position);
                    // Shielded hits cost no Life; the ragdoll is reset in both branches.
                    ragDoll.Reset();
                }
            }
            return retVal;
        }
        /// <summary>
        /// Explosion events are ignored here, and base handling is not called.
        /// </summary>
        public override void Explosion(Vector3 pos, Vector3 dir, float force, Explosion explosion)
        {
        }
        public override void Update(float dt)
        {
            //do we have a vulnerable jungle boss under attack?  It will use us as as shield, and we must de-activate.
            bool noTerraCottaStanding = true;
            // The flag also stays true when no warriors exist, so the field is faded off every
            // frame in that case.
            foreach (Actor actor in game.actorEngine.Actors)
            {
                if (actor is TerraCotta && !actor.shot)
                    noTerraCottaStanding = false;
            }
            if (noTerraCottaStanding) immuneField.FadeOff();


            // The incoming dt is discarded; all timing below uses the elapsed time at the boss's
            // position.
            dt = game.Fields.GetPlayerElapsedTime(position);

            if (CurrentAction == "shoot" && waitingForLaunch)
            {
                launchTimer -= dt;
                if (launchTimer < 0)
                {
                    game.audioEngine.Play3D(shootSound, position);
                    Vector3 gunDirection = Vector3.Normalize(Target - (position + GunPos));
                    game.particleEngine.AddRocket(position + GunPos, gunDirection);
                    waitingForLaunch = false;
                }
            }
            if (CurrentAction == "shoot")
            {
                // Ends the shoot state 1800 ms into the launch animation.
                TimeSpan t = animationPlayer.CurrentTime;

                if (t.TotalMilliseconds > 1800)
                {
                    Action("stop");
                }
            }

            // RocketHit is set from outside, and zero means no pending hit. A hit within 2.5
            // bounding radii of the sphere centre exposes the boss; for radius 100 that is 250
            // units. The pending hit is cleared either way.
            if (RocketHit != Vector3.Zero)
            {
                Vector3 v = position + boundingSphere.Center - RocketHit;
                if (v.Length() < boundingSphere.Radius * 2.5f)
                {
                    Vulnerable();
                }
                RocketHit = Vector3.Zero;
            }

            base.Update(dt);
            // The field is kept centred 80 units above the boss, after base.Update has moved him.
            immuneField.Center = position + Vector3.Up * 80;  //follow him around
        }

        /// <summary>
        /// Drops the shield and tells the behaviour through a "hit" event.
        /// </summary>
        private void Vulnerable()
        {
            immuneField.FadeOff();
            Automation.ReportEvent("hit", "");
        }

        protected override Actor GetClone()
        {
            return new RocketBoss();
        }


        public RocketBoss()
        {

        }

        public RocketBoss(string AssetPath, FieldsGame game)
            : base(AssetPath, game)
        {

        }

        public Vector3 RocketHit = Vector3.Zero;
    }
}
