/*
 * Runs a boss gunner that fires a phaser only through a shield cube it carries. A shot request
 * turns the shield, and the beam is released by Update on a later frame, once the shield reports
 * it is open. Update also keeps the shield on the body each frame and plays a taunt sound the
 * first time the commander is on screen. It fires one extra forced shot when its local elapsed
 * time differs from real time. Each hit costs 10 life; at zero the shield is marked dead with it.
 */
using System;

using Fields;

using Microsoft.Xna.Framework;

namespace Fields.Actors
{
    class Commander : Gunner
    {
        Fields.ShieldCube shield;
        /// <summary>
        /// Set by a shoot request and cleared when the beam fires, so each request gives at most
        /// one beam.
        /// </summary>
        bool waitingForOpen = false;
        
        /// <summary>
        /// Latch for the forced shot, so it fires only once until the timer falls back to 2000 or
        /// below.
        /// </summary>
        bool cheatShot = false;
        
        bool taunted = false;

        public Commander()
            : base() 
        { }
        public Commander(string AssetPath, FieldsGame game)
            : base(AssetPath, game)
        { }

        protected override void InitParams()
        {
            base.InitParams();

            modelTextures[1] = game.Content.Load<Microsoft.Xna.Framework.Graphics.Texture2D>("textures/Commander");
            modelTextures[7] = game.Content.Load<Microsoft.Xna.Framework.Graphics.Texture2D>("textures/Commander");

            Automation.SetBehaviour("hold_ground");

            ShoulderPos = new Vector3(0, 67, 0);
            ArmLength = 90;
            Accuracy = 100;
            MaxRounds = 10000;
            RoundsLeft = MaxRounds;
            firingRate = 5 * 1000;

            scale = 1.375f;

            shootSound = "phaser";

            // Created below the map and moved onto the body in Update.
            shield = new Fields.ShieldCube(150, new Vector3(0, -1000, 0), game);
            game.Fields.AddShieldCube(shield);
        }
        public override void Update(float dt)
        {
            base.Update(dt);

            if (!taunted)
            {
                if (game.graphicsEngine.OnScreen(position))
                {
                    game.audioEngine.Play3D("boss", position);
                    taunted = true;
                }
            }

            // The forced shot fires when time at this position runs differently from real time.
            // Setting the timer to 10000, above the 5000 firing rate, lets the shoot check pass at
            // once.
            if (game.Fields.GetRealElapsedTime() != game.Fields.GetElapsedTime(ref position))
            {
                if (firingTimer > 2 * 1000)
                {
                    if (!cheatShot)
                    {
                        firingTimer = 10 * 1000;
                        Action("shoot");
                        cheatShot = true;
                    }
                }
                else
                    cheatShot = false;
            }
            else
                cheatShot = false;

            shield.Center = position + Vector3.Up * 60;
            shield.RotationY = rotationY;

            // The beam waits for the shield opening that the shoot action started.
            if ((waitingForOpen) && (shield.ReachedOpen) && (!shot))
            {
                game.audioEngine.Play3D(shootSound, position);
                game.audioEngine.Play3D("shot2", position);
                Vector3 toTarget = Target - position;

                Random random = new Random();
                // Spread grows with distance and shrinks with accuracy: at 500 units and accuracy
                // 100 it is 5, so each axis moves by 0 to 4 minus 2.5.
                float spread = toTarget.Length() / Accuracy;

                Target.X += random.Next((int)spread) - spread / 2;
                Target.Y += random.Next((int)spread) - spread / 2;
                Target.Z += random.Next((int)spread) - spread / 2;

                RoundsLeft -= 1;
                game.particleEngine.AddPhaser(position + GunPos, Target, new Vector3(0, 0.6f, 0));
                waitingForOpen = false;
            }
        }
        public override void Action(string action)
        {
            switch (action)
            {
                case "shoot":
                    if ((firingTimer > firingRate) && (!shot))
                    {
                        shield.Turn();
                        firingTimer = 0;
                        waitingForOpen = true;

                        // Each accepted shot raises accuracy by firingRate/333, roughly 15, until
                        // it reaches maxAccuracy.
                        if (Accuracy < maxAccuracy)
                            Accuracy += firingRate / 333;
                    }
                    break;

                case "shot":
                    Life -= 10;

                    // The base class handles death only at zero life; otherwise the rag doll is
                    // reset so the body stays upright.
                    if (Life <= 0)
                    {
                        base.Action(action);
                        shield.Dead = true;
                    }
                    else
                        ragDoll.Reset();
                    break;

                default:
                    base.Action(action);
                    break;
            }
        }
        protected override Actor GetClone()
        {
            return new Commander();
        }
    }
}
