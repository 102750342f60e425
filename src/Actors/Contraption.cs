using System;
using Microsoft.Xna.Framework;

namespace Fields.Actors
{
    /// <summary>
    /// An unskinned prop; an Explosive one blows up when shot.
    /// </summary>
    public class Contraption : Actor
    {
        public bool Explosive;

        /// <summary>
        /// Bomb's explosion, after which the prop is removed.
        /// </summary>
        private void Explode()
        {
            if (game.graphicsEngine.OnScreen(position))
            {
                game.particleEngine.AddExplosion(position + Vector3.Up * 15, 50, 30, 200);
                game.particleEngine.AddDirtCloud(position + Vector3.Up * 15);
            }
            game.audioEngine.Play3D("explosion1", position);
            Targetable = false;
            Dead = true;
        }

        public override void Action(string action)
        {
            // Once shot it ignores everything, so it explodes at most once.
            if (shot)
                return;
            base.Action(action);
            if (action == "shot" && Explosive)
                Explode();
        }

        protected override Actor GetClone()
        {
            return new Contraption();
        }

        public Contraption()
        {
        }

        public Contraption(string AssetPath, FieldsGame game)
            : base(AssetPath, game)
        {
        }
    }
}
