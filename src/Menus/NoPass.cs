using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Fields.Menus
{
    /// <summary>
    /// Shown when a level ends below its needed score: play the level again, or leave for the title
    /// screen.
    /// </summary>
    public class NoPass : Menu
    {
        public NoPass(FieldsGame game)
            : base(game)
        {
        }

        public override void Initialize()
        {
            base.Initialize();
            background = game.Content.Load<Texture2D>("Textures/title/mountain");
            position = new Vector2(100, 250);
            items = new string[] { "Try Again", "Main Menu" };
            itemCount = items.Length;
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
            // Back, Start and B would resume a level that was not passed, so only an item leaves.
            if (!JustPressed(Buttons.A))
                InMenu = true;
        }

        protected override void Select(int selected, int player)
        {
            InMenu = false;
            if (items[selected] == "Try Again")
            {
                game.CutSceneManager.Finish();
                game.InitLevel();
                game.levelClass.SkipIntro();
            }
            else
            {
                game.audioEngine.StopMusic();
                game.MainMenu.Start();
            }
        }

        public override void Draw()
        {
            base.Draw();
            SpriteBatch batch = game.graphicsEngine.spriteBatch;
            batch.Begin();
            batch.DrawString(font, "You need a higher score to pass the level!", new Vector2(100, 150), Color.Orange);
            batch.End();
        }
    }
}
