/*
 * A ninja variant with the "red_swarm" behaviour, its own texture and an extra "liftsword" action.
 * While that action plays, it creates a speed field 120 units above itself after 500 ms and stops
 * advancing its update after 1000 ms. The field follows it every frame, and when it is shot the
 * field engine's speed effect is removed.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Fields.AI;
using Fields.Fields;
using Fields.Actors;

namespace Fields.Actors
{
    class RedNinja : Ninja
    {
        protected override void InitParams()
        {
            base.InitParams();
            Automation.SetBehaviour("red_swarm");
            modelTextures[0] = game.Content.Load<Texture2D>("textures/RedNinja");
        }

        SpeedField speedField;

        public override void Action(string action)
        {
          

            if (action == "liftsword")
            {
                // The lift skips the base action handling, setting speed to zero and playing the
                // LiftSword clip directly.
                speed = 0;
                Animate("LiftSword");
                CurrentAction = action;
            }
            else
            {
                // Leaving the lift clears airborne before the base handles the new action.
                if (CurrentAction == "liftsword")
                    airborne = false;
                base.Action(action);
            }


            if (action == "shot")
            {
                game.Fields.RemoveSpeed();
                base.Action(action);
            }
        }

        public override void Update(float dt)
        {
            // IdleTime is reset to zero every frame.
            IdleTime = 0;
            
            if (CurrentAction == "liftsword")
            {
                TimeSpan time = animationPlayer.CurrentTime;

                if (time.TotalMilliseconds >= 500 && speedField == null)
                    speedField = game.Fields.MakeSpeed(position + Vector3.Up * 120);

                time = animationPlayer.CurrentTime;

                // From 1000 ms on, the base update gets zero elapsed time.
                if (time.TotalMilliseconds >= 1000)
                    dt = 0;
            }

            if (speedField != null)
                speedField.Center = position + Vector3.Up * 120;

            base.Update(dt);
        }

        protected override Actor GetClone()
        {
            return new RedNinja();
        }

        public RedNinja()
        {
        }

        public RedNinja(string AssetPath, FieldsGame game)
            : base(AssetPath, game)
        {
        }
    }
}
