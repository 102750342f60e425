/*
 * Runs a floating desert boss that moves on real time, not local time, and has no gun. It can be
 * hurt only while calling a plague. A plague call starts an animation and spawns a plague beside
 * it. The call also broadcasts a plague event and fades off the immune field that follows the
 * boss. Outside the call, and while not shot, Update fades the field back on. The boss holds a
 * height fixed on its first Update, and it freezes its animation late in the call.
 */
using System;

using Fields;

using Microsoft.Xna.Framework;

namespace Fields.Actors
{
    class DesertBoss : Enemy
    {
        /// <summary>
        /// -1 marks the float height as not yet measured.
        /// </summary>
        float floatHeight = -1;
        Fields.ImmuneField immuneField;
        Plague plague;

        public DesertBoss()
            : base()
        {
        }
        public DesertBoss(string AssetPath, FieldsGame game)
            : base(AssetPath, game)
        {
        }

        protected override void InitParams()
        {
            base.InitParams();

            Automation.SetBehaviour("desert_boss");

            scale = 1.5f;

            // Created far below the map; Update moves it onto the boss each frame.
            immuneField = game.Fields.MakeImmune(new Vector3(-1000));
        }
        public override void Action(string action)
        {
            switch (action)
            {
                case "call_plague":
                    // Refused while standing, while a call is already running, or while the rag
                    // doll is relaxed.
                    if (CurrentAction == "stand")
                        return;

                    if (CurrentAction == action)
                        return;

                    if (ragDoll.Relax)
                        return;

                    this.Action("stop");
                    this.Animate("CallPlague");

                    CurrentAction = action;
                    // The plague appears 400 units along X and 80 up from the boss, with Z fixed
                    // at 400.
                    Vector3 c = position + new Vector3(400, 80, 0);
                    c.Z = 400;
                    plague = game.particleEngine.AddPlague(c);

                    game.actorEngine.BroadcastEvent("plague", position.X.ToString(), Automation.Alignment, position, 2000);
                    game.actorEngine.BroadcastEvent("plague", position.X.ToString(), "friendly", position, 2000);

                    immuneField.FadeOff();
                    break;

                case "shot":
                    // Damage is taken only during a plague call, 4 per hit. On death the plague's
                    // Direction is set to 4 and the field fades off before the base class handles
                    // death.
                    if (CurrentAction == "call_plague")
                    {
                        Life -= 4;

                        if (Life <= 0)
                        {
                            plague.Direction = 4;
                            immuneField.FadeOff();
                            base.Action(action);
                        }
                        else
                        {
                            ragDoll.Reset();
                        }

                        break;
                    }
                    else
                    {
                        // Outside a call a hit only plays a sound and resets the rag doll, so life
                        // is unchanged.
                        if (!this.shot)
                        {
                            game.audioEngine.Play3D("ahh", position);
                            ragDoll.Reset();
                        }
                    }
                    break;

                default:
                    base.Action(action);
                    break;
            }
        }
        public override void Update(float dt)
        {
            // Real time is used here, so local time at the boss's position has no effect on it.
            dt = game.Fields.GetRealElapsedTime();

            IdleTime = 0;

            if (CurrentAction == "call_plague")
            {
                // About 1.9 seconds into the call animation, the pose is held by zeroing dt
                // further down.
                if (animationPlayer.CurrentTime.TotalMilliseconds >= 1900)
                    freeze = true;
            }
            else if (!shot)
                immuneField.FadeOn();

            immuneField.Center = position + Vector3.Up * 80;

            if (speed > 0)
            {
                Vector3 direction = new Vector3((float)Math.Sin(rotationY), 0, (float)Math.Cos(rotationY));

                // Speed is applied per 15 ms of real time.
                position += direction * this.speed * (dt / 15);
            }
            // The height is measured from the terrain once, plus 40. It is then held while the
            // boss is not shot.
            if (floatHeight == -1)
                floatHeight = game.terrain.GetFineHeight(position) + 40;
            else if (!shot)
                position.Y = floatHeight;

            rotation = Matrix.CreateRotationY(rotationY + Helper.pi);
            ragDoll.Update(dt);

            if (!shot)
                Automation.Update(dt);

            if (CurrentAction == "stop")
                IdleTime += dt;
            else
                IdleTime = 0;

            if (IdleTime > 7 * 1000)
                Action("idle");

            if ((CurrentAction != "idle") && (!shot))
                AimGun();

            // Restarting the current clip each frame holds it at its start while stopped or shot.
            if ((CurrentAction == "stop") || (CurrentAction == "shot"))
            {
                clip = animationPlayer.CurrentClip;
                animationPlayer.StartClip(clip);
            }

            if (freeze)
                dt = 0; // Freeze animation

            // Splits milliseconds into a TimeSpan: for example, 1234.5 becomes 1 s and 234 ms.
            int s = (int)(dt / 1000);
            int ms = (int)(dt - s * 1000);
            animationPlayer.Update(new TimeSpan(0, 0, 0, s, ms), true, Matrix.Identity);
        }

        protected override void AimGun()
        {
            // no gun
        }
        protected override Actor GetClone()
        {
            return new DesertBoss();
        }
    }
}
