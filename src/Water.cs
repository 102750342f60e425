/*
 * Draws one flat, translucent water quad at a fixed position with the "effects/Water" shader. It
 * feeds the shader the camera matrices, a tint, the sky and plasma textures and a running time.
 * The time grows by the field engine's real elapsed time on each draw.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Fields
{
    public class Water
    {
        Vector3 position;
        Quad quad;
        VertexDeclaration quadVertexDecl;
        Effect effect;
        FieldsGame game;
        float elapsedTime;

        public Water(Vector3 position, float width, float height, FieldsGame game)
        {
            this.game = game;
            this.position = position;
            // Built at the origin; the world translation places it at draw time.
            quad = new Quad(Vector3.Zero, Vector3.Up, Vector3.Backward, width, height);
            quadVertexDecl = new VertexDeclaration(
                game.graphicsEngine.device,
                VertexPositionNormalTexture.VertexElements
            );

            effect = game.Content.Load<Effect>("effects/Water");
        }

        public void Draw()
        {
            game.graphicsEngine.device.VertexDeclaration = quadVertexDecl;

            game.graphicsEngine.device.RenderState.AlphaBlendEnable = true;
            game.graphicsEngine.device.RenderState.BlendFunction = BlendFunction.Add;
            // Colour blends by source alpha, while alpha uses source Zero and destination One,
            // which leaves the target's alpha unchanged.
            game.graphicsEngine.device.RenderState.SeparateAlphaBlendEnabled = true;
            game.graphicsEngine.device.RenderState.AlphaDestinationBlend = Blend.One;
            game.graphicsEngine.device.RenderState.AlphaSourceBlend = Blend.Zero;
            game.graphicsEngine.device.RenderState.CullMode = CullMode.CullCounterClockwiseFace;
            // Depth writes stay on, so the surface hides anything behind it that is drawn later.
            game.graphicsEngine.device.RenderState.DepthBufferWriteEnable = true;
            game.graphicsEngine.device.RenderState.SourceBlend = Blend.SourceAlpha;
            game.graphicsEngine.device.RenderState.DestinationBlend = Blend.InverseSourceAlpha;
            

            effect.Parameters["World"].SetValue(Matrix.CreateTranslation(position));
            effect.Parameters["View"].SetValue(game.graphicsEngine.viewMatrix);
            effect.Parameters["Projection"].SetValue(game.graphicsEngine.projectionMatrix);
            effect.Parameters["Color"].SetValue(new Vector3(0.0f, 0.3f, 0.8f));
            effect.Parameters["Texture"].SetValue(game.graphicsEngine.sky);
            effect.Parameters["Plasma"].SetValue(game.graphicsEngine.Plasma);

            // The time only advances on frames when Draw runs.
            elapsedTime += game.Fields.GetRealElapsedTime();
            effect.Parameters["Time"].SetValue(elapsedTime);

            effect.Begin();

            effect.CurrentTechnique.Passes[0].Begin();
            game.graphicsEngine.device.VertexDeclaration = quadVertexDecl;
            // Four vertices and two triangles, taken from the quad's index list.
            game.graphicsEngine.device.DrawUserIndexedPrimitives<VertexPositionNormalTexture>(
                PrimitiveType.TriangleList, quad.Vertices, 0, 4, quad.Indexes, 0, 2
            );

            effect.CurrentTechnique.Passes[0].End();
            effect.End();
            // Only the two blend-enable flags are reset; the cull mode, depth write and blend
            // functions set above stay in effect for later draws.
            game.graphicsEngine.device.RenderState.AlphaBlendEnable = false;
            game.graphicsEngine.device.RenderState.SeparateAlphaBlendEnabled = false;
        }
    }
}
