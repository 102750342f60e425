/*
 * Enemy variant that adds to the base parameters: the "jungle_patrol" behaviour, a green-tinted
 * tracer, accuracy 7, a full 10-round magazine, a firing rate of 600 and its own texture in model
 * slot 1. GetClone returns a new instance made with the parameterless constructor.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Fields.Actors
{
    class JunglePatrol : Enemy
    {
        protected override void InitParams()
        {
            base.InitParams();
            Automation.SetBehaviour("jungle_patrol");

            TracerColor = new Vector3(0.5f, 1, 0.7f);
            Accuracy = 7;
            MaxRounds = 10;
            RoundsLeft = MaxRounds;
            
            firingRate = 600;
            modelTextures[1] = game.Content.Load<Texture2D>("textures/junglePatrol");
        }

        protected override Actor GetClone()
        {
            return new JunglePatrol();
        }

        public JunglePatrol() { }
        public JunglePatrol(String AssetPath, FieldsGame game)
            : base(AssetPath, game)
        {
        }


    }
}
