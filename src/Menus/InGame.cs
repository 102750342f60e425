using Microsoft.Xna.Framework.Graphics;

namespace Fields.Menus
{
    /// <summary>
    /// The pause menu: resume play, or leave for the title screen.
    /// </summary>
    public class InGame : Menu
    {
        public InGame(FieldsGame game)
            : base(game)
        {
        }

        public override void Initialize()
        {
            base.Initialize();
            background = game.Content.Load<Texture2D>("Textures/title/mountain");
            items = new string[] { "Resume", "Main Menu" };
            itemCount = items.Length;
        }

        protected override void Select(int selected, int player)
        {
            InMenu = false;
            if (items[selected] == "Main Menu")
            {
                // The title's own song starts only once, so the level's song would play on.
                game.audioEngine.StopMusic();
                game.MainMenu.Start();
            }
        }
    }
}
