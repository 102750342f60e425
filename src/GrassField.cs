using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Fields
{
    /// <summary>
    /// A row of grass tufts at one depth, kept within 800 units either side of the camera.
    /// </summary>
    public class GrassField : ParticleParent
    {
        const float width = 1600;

        FieldsGame game;
        Tuft[] tufts;
        VertexPositionColor[] sprites;
        Texture2D texture;

        /// <summary>
        /// depth is the Z of the row. Every row in the Jungle is plain swaying grass, so flag
        /// changes nothing.
        /// </summary>
        public GrassField(string textureName, int count, float depth, bool flag, FieldsGame game)
        {
            this.game = game;
            texture = game.Content.Load<Texture2D>("textures/" + textureName);
            tufts = new Tuft[count];
            sprites = new VertexPositionColor[count];
            for (int i = 0; i < count; i++)
            {
                byte shade = (byte)(180 + game.Random(75));
                tufts[i].position = new Vector3(i * width / count + game.Random(20), 0, depth);
                tufts[i].phase = game.Random(628) * 0.01f;
                tufts[i].color = new Color(shade, shade, shade, 255);
                sprites[i].Color = tufts[i].color;
            }
        }

        public override void Update()
        {
            float dt = game.Fields.GetRealElapsedTime();
            float left = game.graphicsEngine.cameraPosition.X - width / 2;
            for (int i = 0; i < tufts.Length; i++)
            {
                // A tuft that leaves the window is moved by whole widths to the other side.
                float x = tufts[i].position.X - left;
                x -= (float)Math.Floor(x / width) * width;
                tufts[i].position.X = left + x;
                tufts[i].position.Y = game.terrain.GetFineHeight(tufts[i].position);
                // The sway runs in real time, like the water.
                tufts[i].phase += dt * 0.002f;
                sprites[i].Position = tufts[i].position + new Vector3((float)Math.Sin(tufts[i].phase) * 3, 0, 0);
            }
        }

        public override void Draw()
        {
            game.graphicsEngine.FlameEffect.Parameters["SpriteTexture"].SetValue(texture);
            Flame.DrawSprites(game, game.graphicsEngine.FlameEffect, sprites, sprites.Length, false);
        }
    }
}
