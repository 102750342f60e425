/*
 * Falling bomb actor that starts airborne with a Y velocity of -100. It explodes when it lands,
 * hits a shield or receives the shot action. Explode always plays the sound and sets shot, but
 * adds particles and camera rumble only when the bomb is on screen. After that, Update skips base
 * movement and counts the rumble down until the bomb is marked dead.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Fields.Actors
{
    class BigBomb : Actor
    {
        protected override void InitParams()
        {
            base.InitParams();
            boundingSphere = new Microsoft.Xna.Framework.BoundingSphere(new Vector3(0, 9, 0), 10);
            Automation.Alignment = "nuetral";
            scale = 0.35f;
            airborne = true;
            velocity.Y = -100;
            Targetable = false;
        }

        /// <summary>
        /// Stays at -1 when the blast was off screen, so the first update after shot drives it
        /// below zero and kills the bomb at once. An on-screen blast gives 200 ms of shake.
        /// </summary>
        private float rumbleTimer = -1;

        void Explode()
        {
            if (game.graphicsEngine.OnScreen(position))
            {
                game.particleEngine.AddExplosion(position, 150, 30, 400);
                game.particleEngine.AddBlastRing(position);
                rumbleTimer = 200;
            }
            game.audioEngine.Play3D("explosion1", this.position);
            Targetable = false;
            position += Vector3.Down * 100;
            // Once shot is set, Update no longer moves or re-explodes the bomb, and Action ignores
            // every later action.
            shot = true;
        }

        public override void Update(float dt)
        {
            if (!shot)
            {
                base.Update(dt);
                if (!airborne)
                {
                    Explode();                    
                }
                else if (game.Fields.HitShield(ref position))
                {
                    Explode();
                }
            }
            else
            {
                rumbleTimer -= dt;
                if (rumbleTimer < 0)
                {
                    Dead = true;
                }
                else            
                {
                    // During the rumble, each frame adds a random offset of game.Random(10) - 5 in
                    // X and Y to the camera position.
                    Vector3 off = new Vector3(game.Random(10) - 5, game.Random(10) - 5, 0);                    
                    game.graphicsEngine.cameraPosition += off;
                }
            }
        }

        public override void Action(string action)
        {
            if (shot)
            {
                return;
            }
            base.Action(action);
            switch(action)
            {
            case "shot":
                Explode();
                break;
            }
        }

        protected override Actor GetClone()
        {
            return new BigBomb();
        }

        public BigBomb()
        {
        }

        public BigBomb(string AssetPath, FieldsGame game)
            : base(AssetPath, game)
        {
        }
    }
}
