/*
 * An actor that stays 5 units above the terrain and starts a fire particle effect at its position
 * on its first update, with a bounding sphere raised 9 units above its origin.
 */
using Microsoft.Xna.Framework;

namespace Fields.Actors
{
    class CampFire : Actor
    {
        protected override void InitParams()
        {
            base.InitParams();
            boundingSphere = new BoundingSphere(new Vector3(0, 9, 0), 10);
            scale = 1.9f;
        }

        public override void Update(float dt)
        {
            base.Update(dt);
            position.Y = game.terrain.GetHeight(ref position) + 5;
            // createdFire allows one AddFire call per instance, so the fire stays where the actor
            // was on that first frame.
            if (!createdFire)
            {
                game.particleEngine.AddFire(position);
                createdFire = true;
            }
        }

        protected override Actor GetClone()
        {
            return new CampFire();
        }

        public bool Hide;

        bool createdFire;

        public CampFire()
        {
        }

        public CampFire(string AssetPath, FieldsGame game)
            : base(AssetPath, game)
        {
        }
    }
}
