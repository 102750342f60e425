/*
 * Player-controlled friendly actor that starts in the cut_scene behaviour. A shot costs 25 life,
 * or 100 when it arrives during Explosion. It regenerates after 2500 ms unhurt and keeps a target
 * that is in front and within 1000 units. Plague bites cost 5 life, and they and low-life hits
 * start the temporal effect at the body centre. In two-player games, its grounded position becomes
 * the revive point.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Fields.Actors
{
    class Player : Friendly
    {

        

        private float hitTimer;
        /// <summary>
        /// True only while Explosion runs its base call, so any shot action raised inside that call
        /// costs 100 instead of 25.
        /// </summary>
        private bool explosionHit = false;
        public bool Black = false;
        /// <summary>
        /// Accumulates the player elapsed time that Fields reports. PlagueBite only lands once this
        /// reaches 100, then sets it back to zero.
        /// </summary>
        private float plagueTimer;

        protected override void InitParams()
        {
            base.InitParams();
            Automation.Alignment = "friendly";
            Automation.SetBehaviour("cut_scene");
            shootSound = "shot1";
            Accuracy = 90f;
            firingRate = 0f;
            MaxRounds = 100000;
            Replicated = true;
            plagueTimer = 2000.0f;
        }

        protected override Actor GetClone()
        {
            return new Player();
        }

        public Player()
        {
        }

        public Player(string AssetPath, FieldsGame game)
            : base(AssetPath, game)
        {
            
        }

        public void MakeBlack()
        {
            modelTextures[1] = game.Content.Load<Texture2D>(@"textures/crew/textureP2");
            Black = true;
        }

        public override void Action(string action)
        {
            switch (action)
            {
                case "shot":
                    if (explosionHit)
                    {
                        Life -= 100;
                    }
                    else
                    {
                        Life -= 25;
                    }
                    if (Life <= 0)
                    {
                        base.Action(action);
                    }
                    else
                    {
                        ragDoll.Reset();
                        if (Life <= 25)
                        {
                            // Surviving a hit with 25 life or less starts the temporal effect at
                            // the bounding-sphere centre.
                            game.Fields.StartTemporal(this.position + this.boundingSphere.Center);
                        }
                    }
                    hitTimer = 0;
                    break;

                case "shoot":
                    base.Action(action);
                    // After each shot the player looks for a new target, keeping the old one if
                    // none is found.
                    TryNextTarget();
                    break;
                default:
                    base.Action(action);
                    break;
            }
        }

        public void PlagueBite()
        {
            if (plagueTimer >= 100.0f)
            {
                plagueTimer = 0.0f;
                Life -= 5;
                hitTimer = 0;
                if (Life <= 0)
                {
                    // A fatal bite calls Collision at the body centre with Vector3.Left and 60
                    // instead of going through Action.
                    Collision(this.position + this.boundingSphere.Center, Vector3.Left, 60);
                }
                game.Fields.StartTemporal(this.position + this.boundingSphere.Center);
            }
        }

        public override void Explosion(Vector3 pos, Vector3 dir, float force, Explosion explosion)
        {
            explosionHit = true;
            base.Explosion(pos, dir, force, explosion);
            explosionHit = false;
            
        }

        public override void Update(float dt)
        {
            base.Update(dt);
            // The player retargets when there is no target, when the current one is shot, or when
            // it is no longer in front.
            if (TargetedActor == -1 ||
                game.actorEngine.Actors[TargetedActor].shot ||
                !Automation.InFront(game.actorEngine.Actors[TargetedActor].position))
            {
                TryNextTarget();
            }

            if (TargetedActor != -1)
            {
                // Targets farther than 1000 units are dropped, and the -1 makes the next frame
                // search again.
                if (Vector3.Distance(position, game.actorEngine.Actors[TargetedActor].position) > 1000)
                {
                    TargetedActor = -1;
                }
            }

            hitTimer += dt;
            if (hitTimer > 2500)
            {
                if (!shot)
                {
                    Life += dt * 0.07f;
                }
            }
            if (Life > 100)
            {
                Life = 100;
            }
            if (game.TwoPlayer)
            {
                if (!airborne && !shot)
                {
                    // Only a grounded player who is not shot updates RezPos, which Controls uses
                    // when reviving in two-player games.
                    game.RezPos = position;
                }
            }

            plagueTimer += game.Fields.GetPlayerElapsedTime(position);

        }

        private void TryNextTarget()
        {
            int oldTarget = TargetedActor;
            Automation.NextTarget(true);
            if (TargetedActor == -1)
            {
                // If the search leaves no target, the previous one is restored, which may itself
                // be -1.
                TargetedActor = oldTarget;
            }
        }
    }


}
