/*
 * An enemy that starts in the "statue" behaviour and cannot be targeted; on the "explode" action
 * it throws up an explosion and flying rocks and ends shot and dead, and every other action goes
 * to Enemy.
 */
using System;
using Microsoft.Xna.Framework;

namespace Fields.Actors
{
    /// <summary>
    /// Stone warrior that stands as a statue until the RocketBoss wakes it; a rocket blows it
    /// apart.
    /// </summary>
    public class TerraCotta : Enemy
    {
        protected override void InitParams()
        {
            base.InitParams();
            Automation.SetBehaviour("statue");
            Targetable = false;
        }

        public override void Action(string action)
        {
            if (action == "explode")
            {
                game.particleEngine.AddExplosion(position + Vector3.Up * 50, 50, 30, 200);
                game.particleEngine.AddFlyingRocks(position);
                // Marked shot and Dead as well as untargetable, so Automation.CanTarget rejects it
                // on three counts.
                Targetable = false;
                shot = true;
                Dead = true;
                return;
            }
            base.Action(action);
        }

        protected override Actor GetClone()
        {
            return new TerraCotta();
        }

        public TerraCotta()
        {
        }

        public TerraCotta(string AssetPath, FieldsGame game)
            : base(AssetPath, game)
        {
        }
    }
}
