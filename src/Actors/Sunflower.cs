/*
 * Static scenery actor with a small bounding sphere, drawn at 0.8 scale and turned half a turn
 * from rotationY.
 */
using Microsoft.Xna.Framework;

namespace Fields.Actors
{
    class Sunflower : Actor
    {
        protected override void InitParams()
        {
            base.InitParams();
            boundingSphere = new BoundingSphere(new Vector3(0, 9, 0), 10);
            scale = 0.8f;
        }

        /// <summary>
        /// Skips base.Update; only the facing is refreshed each frame.
        /// </summary>
        public override void Update(float dt)
        {
            rotation = Matrix.CreateRotationY(rotationY + Helper.pi);
        }

        protected override Actor GetClone()
        {
            return new Sunflower();
        }


        public Sunflower()
        {

        }

        public Sunflower(string AssetPath, FieldsGame game)
            : base(AssetPath, game)
        {

        }

    }
}
