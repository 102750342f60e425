using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Fields
{
    /// <summary>
    /// Draws a texture over the whole screen as one quad inside the caller's running effect pass,
    /// so the caller's shader does the work.
    /// </summary>
    public class SpriteBatch3
    {
        GraphicsDevice device;
        VertexDeclaration declaration;
        VertexPositionTexture[] vertices;

        public SpriteBatch3(Game game)
        {
            device = game.GraphicsDevice;
            declaration = new VertexDeclaration(device, VertexPositionTexture.VertexElements);
            vertices = new VertexPositionTexture[] {
                new VertexPositionTexture(new Vector3(-1, 1, 0), new Vector2(0, 0)),
                new VertexPositionTexture(new Vector3(1, 1, 0), new Vector2(1, 0)),
                new VertexPositionTexture(new Vector3(-1, -1, 0), new Vector2(0, 1)),
                new VertexPositionTexture(new Vector3(1, -1, 0), new Vector2(1, 1)) };
        }

        public void Begin()
        {
            device.VertexDeclaration = declaration;
        }

        public void Draw(Texture2D texture)
        {
            device.Textures[0] = texture;
            device.DrawUserPrimitives(PrimitiveType.TriangleStrip, vertices, 0, 2);
        }

        public void End()
        {
            // Unbinds the scene copy, which the next frame resolves into again.
            device.Textures[0] = null;
        }
    }
}
