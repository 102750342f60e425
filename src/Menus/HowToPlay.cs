using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Fields.Menus
{
    /// <summary>
    /// The controls page, drawn over the title screen until A or B is pressed.
    /// </summary>
    public class HowToPlay : SelectorControl
    {
        public bool Showing;
        SpriteFont font;
        // The controls as play reads them.
        string[] lines = {
            "Left Stick - Turn, push fully to run",
            "A - Jump",
            "B - Duck",
            "Right Trigger - Fire",
            "Right Bumper - Reload",
            "Left Trigger - Temporal field: slows time around you",
            "Start - Pause, or get up again after being shot",
            "Back - Pause",
            "Start on a second controller - Player 2 joins" };

        public HowToPlay(FieldsGame game)
            : base(game)
        {
            font = game.Content.Load<SpriteFont>("Fonts/Menu");
        }

        public void Show()
        {
            Showing = true;
            // Reads the pads so the A that chose this page does not close it.
            UpdateControls();
        }

        public void Update()
        {
            UpdateControls();
            if (JustPressed(Buttons.A) || JustPressed(Buttons.B))
                Showing = false;
        }

        public void Draw()
        {
            SpriteBatch batch = game.graphicsEngine.spriteBatch;
            batch.Begin();
            batch.Draw(game.graphicsEngine.FlameParticle, new Rectangle(0, 0, 1280, 720), new Color(0, 0, 0, 200));
            for (int i = 0; i < lines.Length; i++)
                batch.DrawString(font, lines[i], new Vector2(150, 120 + i * 55), Color.Orange);
            batch.End();
        }
    }
}
