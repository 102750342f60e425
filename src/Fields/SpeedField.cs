using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Fields.Fields
{
    /// <summary>
    /// The red ninjas' field: inside its Radius FieldEngine runs ninja time at double speed.
    /// </summary>
    public class SpeedField : Field
    {
        Model cube;

        public SpeedField(float radius, Vector3 center, FieldsGame game)
            : base(radius, center, game)
        {
            cube = ShieldCube.LoadModel(game);
        }

        public override void Draw()
        {
            ShieldCube.DrawModel(game, cube, Matrix.CreateScale(Radius) * Matrix.CreateTranslation(Center),
                new Vector4(1, 0.2f, 0.2f, 0.3f), LifeTime);
        }
    }
}
