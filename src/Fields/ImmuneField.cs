using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Fields.Fields
{
    /// <summary>
    /// A boss's immunity shell. The boss itself checks On; the field only shows the shell fading on
    /// and off.
    /// </summary>
    public class ImmuneField : Field
    {
        public bool On = true;
        float alpha;
        Model cube;

        public ImmuneField(float radius, Vector3 center, FieldsGame game)
            : base(radius, center, game)
        {
            cube = ShieldCube.LoadModel(game);
        }

        // Both are called every frame, so they only set the wanted state.
        public void FadeOn()
        {
            On = true;
        }

        public void FadeOff()
        {
            On = false;
        }

        public override void Update(float dt)
        {
            base.Update(dt);
            alpha = MathHelper.Clamp(alpha + (On ? dt : -dt) * 0.002f, 0, 1);
        }

        public override void Draw()
        {
            ShieldCube.DrawModel(game, cube, Matrix.CreateScale(Radius) * Matrix.CreateTranslation(Center),
                new Vector4(1, 0.8f, 0.2f, 0.5f * alpha), LifeTime);
        }
    }
}
