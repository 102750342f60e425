using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Fields
{
    /// <summary>
    /// Shows the message of the exception that ended the game until Back is pressed.
    /// </summary>
    class ExceptionGame : Game
    {
        string message;
        SpriteBatch spriteBatch;
        SpriteFont font;

        public ExceptionGame(Exception e)
        {
            // Runs after the failed game is disposed, so it sets up its own device and content.
            new GraphicsDeviceManager(this);
            Content.RootDirectory = "Content";
            message = e.Message;
        }

        protected override void LoadContent()
        {
            spriteBatch = new SpriteBatch(GraphicsDevice);
            font = Content.Load<SpriteFont>("Fonts/Menu");
        }

        protected override void Update(GameTime gameTime)
        {
            if (GamePad.GetState(PlayerIndex.One).Buttons.Back == ButtonState.Pressed)
                Exit();
        }

        protected override void Draw(GameTime gameTime)
        {
            GraphicsDevice.Clear(Color.Black);
            spriteBatch.Begin();
            spriteBatch.DrawString(font, message, new Vector2(100, 100), Color.White);
            spriteBatch.End();
        }
    }
}
