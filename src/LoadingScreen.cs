using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Fields
{
    /// <summary>
    /// A "Loading" screen drawn and presented at once, outside the frame loop, while content loads.
    /// </summary>
    public class LoadingScreen
    {
        FieldsGame game;
        SpriteFont font;

        public LoadingScreen(FieldsGame game)
        {
            this.game = game;
            // Loaded here because the first Draw comes before any other content is loaded.
            font = game.Content.Load<SpriteFont>("Fonts/Menu");
        }

        public void Draw()
        {
            GraphicsDevice device = game.graphicsEngine.device;
            SpriteBatch batch = game.graphicsEngine.spriteBatch;
            device.Clear(Color.Black);
            batch.Begin();
            batch.DrawString(font, "Loading", new Vector2(560, 330), Color.White);
            batch.End();
            device.Present();
        }
    }
}
