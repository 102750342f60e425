using Microsoft.Xna.Framework;

namespace Fields.LevelCode
{
    /// <summary>
    /// The Night level: the light fades on the way to the ninja boss, who fights best in the dark.
    /// </summary>
    public class Night : LevelClass
    {
        Vector3 light = new Vector3(0.5f, 0.5f, 0.6f);

        public Night(FieldsGame game)
            : base(game)
        {
            game.graphicsEngine.CloudSpeed = 2;
            game.graphicsEngine.BackSpeed = 4;
            game.graphicsEngine.BackBottom = 350;
            game.graphicsEngine.LightDirection = new Vector3(-0.5f, 0.7f, 0.3f);
            game.graphicsEngine.LightColor = light;
            game.graphicsEngine.Ambient = 0.1f;

            neededScore = 5000;
            bossName = "Ninja Master";
            bossTrigger = 11200;
            music = "Night";
            nextLevel = "Desert";
        }

        public override void Update(GameTime gameTime)
        {
            // Full light at the start, darkest from X 10000; under 0.1 in length the ninja boss
            // retargets the players onto slowed enemies. Set before the scenes, which may load the
            // next level with its own light.
            float x = game.Players[0].position.X;
            game.graphicsEngine.LightColor = light * MathHelper.Clamp((10500 - x) / 10000, 0.05f, 1);
            base.Update(gameTime);
        }
    }
}
