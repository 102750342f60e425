/*
 * A falling actor that cannot be targeted explodes when it lands or is shot, and starts a temporal
 * field for any player not yet shot that it passes close above. Explode sets shot, after which
 * Update and Action do nothing. It also moves the bomb far out of the scene instead of removing
 * it.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SkinnedModel;

namespace Fields.Actors
{
    class Bomb : Actor
    {
        protected override void InitParams()
        {
            base.InitParams();

            boundingSphere = new BoundingSphere(new Vector3(0, 9, 0), 10.0f);

            Automation.Alignment = "nuetral";

            scale = 1.4f;

            airborne = true;

            velocity.Y = -100;

            Targetable = false;
        }

        #region Explode
        private void Explode()
        {
            if (game.graphicsEngine.OnScreen(position))
            {
                game.particleEngine.AddExplosion(position + Vector3.Up * 15, 50, 30, 200);
                game.particleEngine.AddDirtCloud(position + Vector3.Up * 15);
            }

            game.audioEngine.Play3D("explosion1", position);

            Targetable = false;
            position = new Vector3(-1000f, -1000f, 1000f);

            shot = true;

            Dead = true;
        }
        #endregion

        public override void Update(float dt)
        {
            if (!shot)
            {
                base.Update(dt);

                // The rest of this update still runs after a landing explosion, using the far-off
                // position.
                if (!airborne)
                    Explode();

                // Hitting a shield only marks the bomb Dead, with no explosion and without setting
                // shot.
                if (game.Fields.HitShield(ref position))
                    Dead = true;
                  

                foreach (Actor a in game.actorEngine.Actors)
                {
                    if (a is Player && !a.shot)
                        if (Vector3.Distance(position, a.position + Vector3.Up * 300) < 150)
                        {
                            game.Fields.StartTemporal(a.position);
                        }

                }
              
            } // if alive
        }

        public override void Action(string action)
        {
            // Once shot, every action is ignored, including a second "shot", so Explode runs at
            // most once through this path.
            if (shot)
                return;

            base.Action(action);

            switch (action)
            {
                case "shot":
                    Explode();
                    break;
                default:
                    break;
            }
        }

        protected override Actor GetClone()
        {
            return new Bomb();
        }

        public Bomb(string AssetPath, FieldsGame game)
            : base(AssetPath, game)
        {

        }

        public Bomb()
        {
        }
    }
}
