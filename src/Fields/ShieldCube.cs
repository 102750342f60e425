using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Fields.Fields
{
    /// <summary>
    /// A perspex cube that blocks everything while closed; Turn opens it toward RotationY, and then
    /// it closes again.
    /// </summary>
    public class ShieldCube : Field
    {
        /// <summary>
        /// 0 closed, 1 fully open; below 0.5 it blocks from every side.
        /// </summary>
        public float Rotation;
        public float RotationY;
        public bool ReachedOpen;
        float turning;
        Model cube;

        public ShieldCube(float radius, Vector3 center, FieldsGame game)
            : base(radius, center, game)
        {
            cube = LoadModel(game);
        }

        public void Turn()
        {
            ReachedOpen = false;
            turning = 1;
        }

        public override void Update(float dt)
        {
            base.Update(dt);
            // Opens over a second, then closes again over the next.
            Rotation += turning * dt * 0.001f;
            if (Rotation >= 1)
            {
                Rotation = 1;
                ReachedOpen = true;
                turning = -1;
            }
            else if (Rotation <= 0)
            {
                Rotation = 0;
                turning = 0;
            }
        }

        public override void Draw()
        {
            DrawModel(game, cube, Matrix.CreateScale(Radius) * Matrix.CreateRotationY(RotationY + Rotation * MathHelper.PiOver2) *
                Matrix.CreateTranslation(Center), new Vector4(0, 0.5f, 1, 0.4f), LifeTime);
        }

        /// <summary>
        /// The cube model with the shield effect on every part: every field shows as a glowing
        /// cube, like the portal.
        /// </summary>
        internal static Model LoadModel(FieldsGame game)
        {
            Model model = game.Content.Load<Model>("models/cube");
            foreach (ModelMesh mesh in model.Meshes)
                foreach (ModelMeshPart part in mesh.MeshParts)
                    part.Effect = game.graphicsEngine.ShieldEffect;
            return model;
        }

        /// <summary>
        /// Draws a field's cube additively without depth writes, so it glows over the scene and
        /// over the other fields.
        /// </summary>
        internal static void DrawModel(FieldsGame game, Model model, Matrix world, Vector4 color, float lifeTime)
        {
            GraphicsDevice device = game.graphicsEngine.device;
            device.RenderState.AlphaBlendEnable = true;
            device.RenderState.SourceBlend = Blend.SourceAlpha;
            device.RenderState.DestinationBlend = Blend.One;
            device.RenderState.DepthBufferWriteEnable = false;
            device.RenderState.CullMode = CullMode.None;
            foreach (ModelMesh mesh in model.Meshes)
            {
                foreach (Effect effect in mesh.Effects)
                {
                    effect.Parameters["Color"].SetValue(color);
                    effect.Parameters["World"].SetValue(world);
                    effect.Parameters["View"].SetValue(game.graphicsEngine.viewMatrix);
                    effect.Parameters["Projection"].SetValue(game.graphicsEngine.projectionMatrix);
                    effect.Parameters["Plasma"].SetValue(game.graphicsEngine.Plasma);
                    effect.Parameters["LifeTime"].SetValue(lifeTime);
                }
                mesh.Draw();
            }
            device.RenderState.CullMode = CullMode.CullCounterClockwiseFace;
            device.RenderState.DepthBufferWriteEnable = true;
            device.RenderState.DestinationBlend = Blend.InverseSourceAlpha;
            device.RenderState.AlphaBlendEnable = false;
        }
    }
}
