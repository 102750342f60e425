/*
 * Friendly crew actor scaled by 1 plus game.Random(40)/100, with its texture chosen by a crew
 * member number from CrewManager. The first time it appears on screen, it starts that member's
 * intro. It regenerates life after 2500 ms without a hit and is moved back ahead of player one if
 * it falls or lags behind.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Fields.Actors
{
    public class Comrade : Friendly
    {
        public bool DoneIntro = false;
        private int memberNum;
        private float hitTimer;

        protected override void InitParams()
        {
            base.InitParams();
            Automation.Alignment = "friendly";
            TracerColor = new Vector3(1, 0, 0);
            MaxRounds = 12;
            RoundsLeft = MaxRounds;
            Accuracy = 5;
            scale = game.Random(40) / 100f + 1f;
            // Shoulder position and arm length are multiplied by the same random scale as the
            // model.
            this.ShoulderPos = this.ShoulderPos * scale;
            this.ArmLength *= scale;
            memberNum = game.CrewManager.GetCrewMember();
            modelTextures[1] = game.Content.Load<Texture2D>(@"textures/crew/texture"+memberNum.ToString());
        }

        public override void Update(float dt)
        {
            base.Update(dt);
            if (!DoneIntro && game.graphicsEngine.OnScreen(position))
            {
                DoneIntro = true;
                game.CrewManager.StartIntro(memberNum);
                // Resetting LifeTimer here makes the 3000 check in Action count from the start of
                // the intro.
                LifeTimer = 0;
            }
            hitTimer += dt;
            if (hitTimer > 2500)
            {
                if (!shot)
                {
                    // Regenerates 0.07 life per ms of dt, so 1000 ms restores 70; the result is
                    // then capped at 100.
                    this.Life += dt * 0.07f;
                }
            }
            if (this.Life > 100)
            {
                this.Life = 100;
            }

            //guard against tripping off the edge of the map
            if (position.Y < -800 || position.X < game.Players[0].position.X - 800)
            {
                if (!shot)
                {
                    // Unless it is shot, the comrade is placed 1000 units past player one in X, at
                    // Y 0 and Z 300.
                    position = new Vector3(game.Players[0].position.X + 1000, 0, 300);
                }
            }
        }

        public override void Action(string action)
        {
            switch (action)
            {
                case "interact":
                    Automation.Alignment = "friendly";
                    Automation.SetBehaviour("support");
                    rotationY = Helper.halfPi;
                    break;
                case "shot":
                    // A hit costs 20 life only after the intro has played and LifeTimer exceeds
                    // 3000. Before that, hits only reset the rag doll.
                    if (this.LifeTimer > 3000 && DoneIntro)
                    {
                        this.Life -= 20;
                    }
                    if (Life <= 0)
                    {
                        // Only a hit that leaves life at or below zero reaches the base shot
                        // handling.
                        base.Action(action);
                    }
                    else
                    {
                        ragDoll.Reset();
                    }
                    // Every hit restarts the 2500 ms regeneration delay.
                    hitTimer = 0;
                    break;
                default:
                    base.Action(action);
                    break;
            }
        }

        protected override Actor GetClone()
        {
            return new Comrade();
        }

        public Comrade()
        {
        }

        public Comrade(string AssetPath, FieldsGame game)
            : base(AssetPath, game)
        {
        }
    }
}
