using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Fields.Menus
{
    /// <summary>
    /// The closing credits: lines rise up a black screen until they are gone or A, B or Start is
    /// pressed.
    /// </summary>
    public class Credits : SelectorControl
    {
        public bool Done;
        SpriteFont font;
        float scroll;
        float fade;
        string[] lines = { "The End", "Thanks for playing!" };

        public Credits(FieldsGame game)
            : base(game)
        {
            font = game.Content.Load<SpriteFont>("Fonts/Menu");
        }

        /// <summary>
        /// fadeOn fades the text in, following a level that faded to black.
        /// </summary>
        public void Initialize(bool fadeOn)
        {
            Done = false;
            scroll = game.graphicsEngine.ScreenHeight;
            fade = fadeOn ? 0 : 1;
            UpdateControls();
        }

        public void Update(GameTime gameTime)
        {
            float dt = (float)gameTime.ElapsedGameTime.TotalMilliseconds;
            UpdateControls();
            fade = Math.Min(fade + dt / 2000, 1);
            scroll -= dt * 0.05f;
            if (scroll < -lines.Length * 80 || JustPressed(Buttons.A) || JustPressed(Buttons.B) || JustPressed(Buttons.Start))
                Done = true;
        }

        public void Draw()
        {
            game.graphicsEngine.device.Clear(Color.Black);
            SpriteBatch batch = game.graphicsEngine.spriteBatch;
            batch.Begin();
            for (int i = 0; i < lines.Length; i++)
            {
                Vector2 pos = new Vector2((1280 - font.MeasureString(lines[i]).X) / 2, scroll + i * 80);
                batch.DrawString(font, lines[i], pos, new Color(255, 180, 20, (byte)(fade * 255)));
            }
            batch.End();
        }
    }
}
