using Microsoft.Xna.Framework;

namespace Fields.LevelCode
{
    /// <summary>
    /// The first level, in the city: the crew joins here, and the Commander waits behind his shield
    /// cube.
    /// </summary>
    public class Home : LevelClass
    {
        public Home(FieldsGame game)
            : base(game)
        {
            game.graphicsEngine.CloudSpeed = 8;
            game.graphicsEngine.BackSpeed = 18;
            game.graphicsEngine.BackBottom = 450;
            game.graphicsEngine.LightDirection = new Vector3(0.3f, 0.8f, 0.3f);
            game.graphicsEngine.LightColor = new Vector3(0.7f, 0.7f, 0.7f);
            game.graphicsEngine.Ambient = 0.3f;

            neededScore = 5000;
            bossName = "The Commander";
            bossTrigger = 11000;
            music = "Home";
            nextLevel = "Night";
        }
    }
}
