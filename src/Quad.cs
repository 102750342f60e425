using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Fields
{
    /// <summary>
    /// A textured rectangle of two triangles centred on origin, facing normal, with its height
    /// along up.
    /// </summary>
    public class Quad
    {
        public VertexPositionNormalTexture[] Vertices;
        public int[] Indexes;

        public Quad(Vector3 origin, Vector3 normal, Vector3 up, float width, float height)
        {
            Vector3 left = Vector3.Cross(normal, up) * (width / 2);
            Vector3 top = up * (height / 2);
            // Lower left, upper left, lower right, upper right.
            Vector3[] corners = { left - top, left + top, -left - top, -left + top };
            Vertices = new VertexPositionNormalTexture[4];
            for (int i = 0; i < 4; i++)
            {
                Vertices[i].Position = origin + corners[i];
                Vertices[i].Normal = normal;
                Vertices[i].TextureCoordinate = new Vector2(i / 2, 1 - i % 2);
            }
            Indexes = new int[] { 0, 1, 2, 2, 1, 3 };
        }
    }
}
