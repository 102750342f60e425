/*
 * Keeps a fixed set of drops falling at 1.2 units per unit of local time in a band around the
 * camera's X. A drop that falls below the terrain is respawned at the top while MakeRain is true;
 * otherwise it is hidden with a transparent colour. Positions and colours are kept in the sprite
 * array that Draw renders.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Fields
{
    /// <summary>
    /// Rain falling around the camera in local time; once MakeRain is off, landed drops are not
    /// renewed.
    /// </summary>
    public class Rain : ParticleParent
    {
        const float speed = 1.2f, top = 600, halfWidth = 1200;

        public bool MakeRain = true;

        FieldsGame game;
        RainDrop[] drops;
        VertexPositionColor[] sprites;
        Effect speckEffect;

        public Rain(int maxDrops, FieldsGame game)
        {
            this.game = game;
            speckEffect = game.Content.Load<Effect>("effects/Speck");
            drops = new RainDrop[maxDrops];
            sprites = new VertexPositionColor[maxDrops];
            for (int i = 0; i < maxDrops; i++)
            {
                NewDrop(i);
                // Spread over the whole fall so the rain is already falling at the start.
                drops[i].position.Y = game.Random((int)top + 340) - 340;
            }
        }

        void NewDrop(int i)
        {
            float z = game.Random(800);
            // X lies within 1200 on either side of the camera at the moment of respawn, so a drop
            // does not follow the camera after that; Z is taken in world space, not relative to
            // the camera.
            drops[i].position = new Vector3(game.graphicsEngine.cameraPosition.X + game.Random(2 * (int)halfWidth) - halfWidth, top, z);
            // Drops with Z above 500 count as close and are drawn white; the others are drawn a
            // dimmer blue-grey.
            drops[i].close = z > 500;
            sprites[i].Color = drops[i].close ? Color.White : new Color(150, 150, 180, 255);
        }

        public override void Update()
        {
            for (int i = 0; i < drops.Length; i++)
            {
                // A hidden drop is still below the terrain on later updates, so once MakeRain is
                // off it stays hidden and never moves again.
                if (game.terrain.GetHeight(ref drops[i].position) > drops[i].position.Y)
                {
                    if (!MakeRain)
                    {
                        sprites[i].Color = new Color(0, 0, 0, 0);
                        continue;
                    }
                    NewDrop(i);
                }
                drops[i].position.Y -= speed * game.Fields.GetElapsedTime(ref drops[i].position);
                sprites[i].Position = drops[i].position;
            }
        }

        public override void Draw()
        {
            Flame.DrawSprites(game, speckEffect, sprites, sprites.Length, false);
        }
    }
}
