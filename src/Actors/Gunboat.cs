/*
 * An enemy actor that drifts toward negative X, rides 170 units above the terrain and fires a
 * phaser at the first player when close to them on X. After its second shot it starts to speed up.
 * It is marked dead once X drops below -100. While it is shot, it ignores every action.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Fields.Actors
{
    class GunBoat : Actor
    {
        float speed = 0.06f;
        /// <summary>
        /// The first shot waits 4000 time units, and each later shot waits 2000.
        /// </summary>
        float shootTimer = 4000;
        public bool Hide;

        int shotCounter = 0;

        public GunBoat()
        { }
        public GunBoat(string AssetPath, FieldsGame game) : base(AssetPath, game) { }

        protected override void InitParams()
        {
            base.InitParams();

            boundingSphere = new BoundingSphere(new Vector3(0, 9, 0), 10);
            Automation.Alignment = "nuetral";
            Targetable = false;
            scale = 1.3f;
        }

        public override void Update(float dt)
        {
            position.X -= dt * speed;
            if (position.X < -100) Dead = true;
            if (shotCounter >= 2)
            {
                // Each update multiplies speed by (1 + dt/1600), so the growth compounds. For
                // example, with dt = 16 speed rises by 1% per frame.
                speed += speed * dt / 1600;
            }
            shootTimer -= dt;
            // The gunboat only fires when its X is within 250 of player one's X.
            if (shootTimer < 0 && Math.Abs(position.X - game.Players[0].position.X) < 250)
            {
                game.particleEngine.AddPhaser(position + Vector3.Forward * 30, game.Players[0].GetPosAsTarget(), new Vector3(1, 0.45f, 0.0f));
                game.audioEngine.Play3D("phaser", position); game.audioEngine.Play3D("shot2", position);
                shootTimer = 2000; shotCounter++;
            }
   
            base.Update(dt);
            
            // The height is set after base.Update, so this terrain-relative Y is the value the
            // frame ends with.
            position.Y = game.terrain.GetHeight(ref position) + 170;
        }

        public override void Action(string action)
        {
            if (this.shot == true)
            {
                return;
            }
        	base.Action(action);
        }
        
        protected override Actor GetClone()
        {
            return new GunBoat();
        }
    }
}
