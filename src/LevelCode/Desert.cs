using Microsoft.Xna.Framework;
using Fields.Actors;

namespace Fields.LevelCode
{
    /// <summary>
    /// The Desert level: worms rising under the player, and a boss whose plague must be ducked.
    /// </summary>
    public class Desert : LevelClass
    {
        float wormTimer = 6000;

        public Desert(FieldsGame game)
            : base(game)
        {
            game.graphicsEngine.CloudSpeed = 4;
            game.graphicsEngine.BackSpeed = 10;
            game.graphicsEngine.BackBottom = 450;
            game.graphicsEngine.LightDirection = new Vector3(0.2f, 1f, 0.2f);
            game.graphicsEngine.LightColor = new Vector3(0.9f, 0.85f, 0.7f);
            game.graphicsEngine.Ambient = 0.4f;

            neededScore = 5000;
            bossName = "Plague Lord";
            bossTrigger = 10500;
            music = "Desert";
            nextLevel = "Jungle";
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
            // A worm gives up after each bite or miss; every 6 s one is sent back under player one
            // until the boss is shot.
            wormTimer -= dt;
            if (wormTimer < 0 && sceneUpto < 10)
            {
                wormTimer = 6000;
                foreach (Actor a in game.actorEngine.Actors)
                    if (a is Worm && ((Worm)a).GiveUp)
                    {
                        ((Worm)a).Initialize(game.Players[0].position);
                        break;
                    }
            }
        }
    }
}
