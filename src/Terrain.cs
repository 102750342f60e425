/*
 * Heightfield terrain with one grid cell per 6 world units. LoadContent reads a texture into a
 * byte height grid, then builds the index and vertex buffers that Draw uses. GetHeight does a
 * nearest-cell lookup and GetFineHeight a bilinear one; both map a byte v to v*1.3 - 338 and
 * return -1000 for very low points. Outside the grid they return -260 when the parallax plane is
 * on and -1000 otherwise. Draw renders only a band of visibleWidth columns around the camera's X.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace Fields
{
    public class Terrain
    {
        /// <summary>
        /// Indexed [x, z]; each byte is the low 8 bits of the matching pixel.
        /// </summary>
        public byte[,] map;
        private int width;
        private int height;
        /// <summary>
        /// Number of grid columns drawn around the camera: 300 columns of 6 units, or 1800 world
        /// units.
        /// </summary>
        private int visibleWidth = 300;
        private Effect TerrainEffect;
        private VertexPositionNormalTexture[] vertices;
        private VertexBuffer vertexBuffer;
        private IndexBuffer indexBuffer;
        private VertexDeclaration vertexDec;
        int[] indices;
        FieldsGame game;

        public Terrain(FieldsGame game)
        {
            this.game = game;
        }

        public float GetHeight(ref Vector3 pos)
        {
            float value;
            // 12240/6 is 2040 and 746/6 is about 124, so points that pass this test index inside
            // the grid.
            if (pos.X > 12 && pos.X < 12240 && pos.Z > 12 && pos.Z < 746)
            {
                // Truncating X/6 and Z/6 picks the cell corner; X 605, Z 100 reads map[100, 16].
                float v = map[(int)(pos.X / 6), (int)(pos.Z / 6)];
                value = v * 1.3f - 338;
                // Bytes 0 to 29 land below -300 (29*1.3 - 338 = -300.3) and are treated as -1000;
                // byte 30 gives -299.
                if (value < -300)
                    value = -1000;
                return value;
            }
            else
            {
                if (game.graphicsEngine.parallaxPlane)
                {
                    value = -260;
                }
                else
                {
                    value = -1000;
                }
            }
            return value;
        }

        public bool IsUnder(ref Vector3 pos)
        {
            // True when the point is below the ground height at its cell.
            return GetHeight(ref pos) > pos.Y;
        }

        public float GetFineHeight(Vector3 pos)
        {
            // The bounds are on grid coordinates, so x2 and z2, one past x1 and z1, stay inside
            // the map.
            if (pos.X / 6 > 2 && pos.X / 6 < 2040 && pos.Z / 6 > 2 && pos.Z / 6 < 126)
            {

                float c1, c2, c3, c4;

                int x1 = (int)(pos.X / 6);
                int x2 = x1 + 1;
                int z1 = (int)(pos.Z / 6);
                int z2 = z1 + 1;


                c1 = map[x1, z1];
                c2 = map[x2, z1];
                c3 = map[x1, z2];
                c4 = map[x2, z2];

                // Interpolates along X on both rows, then along Z; X 15 gives grid 2.5, halfway
                // between columns 2 and 3.
                float a = MathHelper.Lerp(c1, c2, (pos.X / 6 - x1));
                float b = MathHelper.Lerp(c3, c4, (pos.X / 6 - x1));

                float v = MathHelper.Lerp(a, b, pos.Z / 6 - z1);

                float value = v * 1.3f - 338;
                if (value < -300)
                    value = -1000;
                return value;
            }
            else
            {
                if (game.graphicsEngine.parallaxPlane)
                {
                    return -260;
                }
                else
                {
                    return -1000;
                }
            }
        }

        public bool IsUnderFine(Vector3 pos)
        {
            return GetFineHeight(pos) > pos.Y;
        }

        public bool NearbyIsland(Vector3 position, float angle)
        {
            // The heading uses sin for X and cos for Z. The start skips 20 units, then 20 steps of
            // 4 test distances from 24 to 100 ahead.
            Vector3 delta = new Vector3((float)Math.Sin(angle), 0, (float)Math.Cos(angle));
            position += delta * 4 * 5;
            for (int i = 0; i < 20; i++)
            {
                position += delta * 4;
                // Any sample above -200 counts as land.
                if (this.GetHeight(ref position) > -200)
                {
                    return true;
                }
            }
            return false;
        }

        public void LoadContent(string resource, ContentManager Content)
        {
            TerrainEffect = Content.Load<Effect>(@"effects\Terrain");
            Texture2D CelMap = game.Content.Load<Texture2D>("Textures/CellShader");
            TerrainEffect.Parameters["CelMap"].SetValue(CelMap);

            Texture2D terrain = Content.Load<Texture2D>(resource);

            width = terrain.Width;
            height = terrain.Height;

            uint[] pixels = new uint[width * height];
            terrain.GetData<uint>(pixels);

            // The first dimension is fixed at 2048 columns regardless of the texture width; only
            // width x height entries are filled.
            map = new byte[2048, height];

            for (int z = 0; z < height; z++)
            {
                for (int x = 0; x < width; x++)
                {
                    map[x, z] = (byte)(pixels[x + z * width] & 0xFF);
                }
            }
            // Indices must exist before SetUpVertices runs, because it calls SetUpNormals, which
            // walks the index array.
            SetUpIndices();
            SetUpVertices();
        }

        void SetUpVertices()
        {
            vertices = new VertexPositionNormalTexture[width * height];

            float textureScale = 0.03f;
            for (int z = 0; z < height; z++)
            {
                for (int x = 0; x < width; x++)
                {
                    Vector3 pos = new Vector3(x * 6, map[x, z], z * 6);
                    pos.Y = pos.Y * 1.3f - 338;
                    // Vertices are stored column by column (z + x*height), so all vertices of one
                    // X column are contiguous; Draw relies on this and starts a band at
                    // column*height.
                    vertices[z + x * height].Position = pos;
                    // Texture coordinates grow 0.03 per cell, so the textures repeat about every
                    // 33 cells.
                    vertices[z + x * height].TextureCoordinate = new Vector2(x, z) * textureScale;
                }
            }

            SetUpNormals();

            vertexDec = new VertexDeclaration(
            game.graphicsEngine.device, VertexPositionNormalTexture.VertexElements);
            vertexBuffer = new VertexBuffer(game.graphicsEngine.device, vertexDec.GetVertexStrideSize(0) * width * height, BufferUsage.None);
            vertexBuffer.SetData<VertexPositionNormalTexture>(vertices);
        }

        void SetUpIndices()
        {
            // The array is sized for width*height cells, but only (width-1)*(height-1)*6 entries
            // are written; the rest stay 0 and form triangles with three equal corners.
            indices = new int[(width) * (height) * 6];
            int counter = 0;
            for (int x = 0; x < width - 1; x++)
            {
                for (int z = 0; z < height - 1; z++)
                {
                    int lowerLeft = z + x * height;
                    int lowerRight = (z + 1) + x * height;
                    int topLeft = z + (x + 1) * height;
                    int topRight = (z + 1) + (x + 1) * height;

                    // Each cell is split into two triangles that share the topLeft to lowerRight
                    // diagonal and have the same winding.
                    indices[counter++] = topLeft;
                    indices[counter++] = lowerRight;
                    indices[counter++] = lowerLeft;

                    indices[counter++] = topLeft;
                    indices[counter++] = topRight;
                    indices[counter++] = lowerRight;
                }
            }
            indexBuffer = new IndexBuffer(game.graphicsEngine.device, typeof(int), width * height * 6, BufferUsage.None);
            indexBuffer.SetData(indices);
        }

        void SetUpNormals()
        {
            // Face normals from the cross product are added unnormalized into each corner, so
            // larger faces weigh more. The zero-filled index tail gives zero vectors and adds
            // nothing. Vertex normals start at zero in the new array.
            for (int i = 0; i < indices.Length / 3; i++)
            {
                int i1 = indices[i * 3];
                int i2 = indices[(i * 3) + 1];
                int i3 = indices[(i * 3) + 2];

                Vector3 side1 = vertices[i1].Position - vertices[i3].Position;
                Vector3 side2 = vertices[i1].Position - vertices[i2].Position;

                Vector3 normal = Vector3.Cross(side1, side2);

                vertices[i1].Normal += normal;
                vertices[i2].Normal += normal;
                vertices[i3].Normal += normal;

            }
            for (int i = 0; i < vertices.Length; i++)
            {
                // Normalizing last turns each summed normal into the smooth average direction.
                vertices[i].Normal.Normalize();
            }
        }

        public void Draw()
        {
            game.graphicsEngine.device.VertexDeclaration = this.vertexDec;

            game.graphicsEngine.device.Vertices[0].SetSource(vertexBuffer, 0, vertexDec.GetVertexStrideSize(0));
            game.graphicsEngine.device.Indices = indexBuffer;

            Matrix viewProjection = game.graphicsEngine.viewMatrix * game.graphicsEngine.projectionMatrix;

            TerrainEffect.CurrentTechnique = TerrainEffect.Techniques["Textured"];
            TerrainEffect.Parameters["CameraX"].SetValue(game.graphicsEngine.cameraPosition.X);

            TerrainEffect.Parameters["WVPmatrix"].SetValue(viewProjection);
            TerrainEffect.Parameters["Ambient"].SetValue(game.graphicsEngine.Ambient);
            TerrainEffect.Parameters["LightDirection"].SetValue(game.graphicsEngine.LightDirection);
            TerrainEffect.Parameters["LightColor"].SetValue(game.graphicsEngine.LightColor);
            TerrainEffect.Parameters["PointPosition"].SetValue(game.graphicsEngine.PointPosition);
            TerrainEffect.Parameters["PointColor"].SetValue(game.graphicsEngine.PointColor);
            TerrainEffect.Parameters["VerticalTexture"].SetValue(game.graphicsEngine.verticalTexture);
            TerrainEffect.Parameters["HorizontalTexture"].SetValue(game.graphicsEngine.horizontalTexture);
       
            TerrainEffect.Parameters["ShadowTexture"].SetValue(game.graphicsEngine.ShadowMap);
            int start;
            int vertexCount;

            int x = (int)game.graphicsEngine.cameraPosition.X;
            // The start vertex is the column 150 left of the camera's, times height; camera X 3000
            // is column 500, so drawing starts at column 350. Near the left edge it is clamped to
            // 0.
            start = ((x / 6) - visibleWidth / 2) * (height);
            if (start < 0)
                start = 0;
            vertexCount = (visibleWidth) * (height);

            // Near the right edge the count is cut, so the band ends 5 columns short of the last
            // vertex.
            if (start + vertexCount > vertices.Length - (height * 5))
            {
                vertexCount = vertices.Length - start - (height * 5);
            }
            TerrainEffect.Begin();
            foreach (EffectPass pass in TerrainEffect.CurrentTechnique.Passes)
            {
                pass.Begin();

                // start is passed as the base vertex, so the index list, built from column 0,
                // addresses columns from start onward. vertexCount*2 triangles matches the two
                // triangles each grid cell adds.
                game.graphicsEngine.device.DrawIndexedPrimitives(PrimitiveType.TriangleList,
                    start, 0, vertexCount, 0, vertexCount * 2);

                pass.End();
            }
            TerrainEffect.End();

        }
    }
}
