/*
 * Sets up a larger, tougher enemy. It gets its own behaviour, fires 20-round magazines, doubles
 * its size along with its shoulder and arm offsets, swaps in its own texture, and plays a taunt
 * sound the first time it is on screen. Each shot costs it only 1.5 Life, and the base shot
 * handling runs only once Life is used up.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using SkinnedModel;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Input;

namespace Fields.Actors
{
    class JungleBoss : Enemy
    {
        bool taunted;
        protected override void InitParams()
        {
            base.InitParams();
            Automation.SetBehaviour("jungle_boss");
            TracerColor = new Vector3(1, 1, 1);
            Accuracy = 2;
            MaxRounds = 20;
            RoundsLeft = MaxRounds;
            firingRate = 250;

            this.scale = 2;
            // Shoulder and arm values are multiplied after scale is set, so they match the doubled
            // model.
            ShoulderPos *= scale;
            ArmLength *= scale;
            modelTextures[1] = game.Content.Load<Texture2D>("textures/JungleBoss");

        }

        public override void Action(string action)
        {
            switch (action)
            {
                case "shot":
                    Life-= 1.5f;
                    // If Life starts at 100, 66 hits leave 1 and the 67th takes it to -0.5; only
                    // then does base "shot" handling run, and earlier hits just reset the rag
                    // doll.
                    if (Life <= 0)
                    {
                        base.Action(action);
                    }
                    else
                    {
                        ragDoll.Reset();
                    }
                    break;
                case "shoot":
                    // Advances the target before each shot, so successive shots go to the next
                    // target.
                    Automation.NextTarget();
                    base.Action(action);
                    break;
                default:
                    base.Action(action);
                    break;
            }
        }

        public override void Update(float dt)
        {
            // The taunted flag keeps the sound to once per instance.
            if(!taunted && game.graphicsEngine.OnScreen(position))
            {
                game.audioEngine.Play3D("boss", position);
                taunted = true;
            }
            base.Update(dt);
        }

        protected override Actor GetClone()
        {
            return new JungleBoss();
        }
        //constuctors
        public JungleBoss() { }
        public JungleBoss(string AssetPath, FieldsGame game)
            :base(AssetPath,game)
        {
        }
    }
}
