using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Fields.Menus
{
    /// <summary>
    /// List menu: the selected index wraps, and Back, Start or B leave the menu.
    /// </summary>
    public class Menu : SelectorControl
    {
        public bool InMenu;
        protected SpriteFont font;
        SpriteFont bold;
        protected Texture2D background;
        int selected;
        protected int itemCount;
        protected String[] items;
        protected Vector2 position;
        protected float itemGap = 70f;

        /// <summary>
        /// Constructor for menu.
        /// </summary>
        public Menu(FieldsGame game)
            : base(game)
        {
        }

        /// <summary>
        /// Menu init. This is separate to the normal game init because
        /// it is fairly light weight
        /// </summary>
        public virtual void Initialize()
        {
            font = game.Content.Load<SpriteFont>("Fonts/Menu");
            bold = game.Content.Load<SpriteFont>("Fonts/MenuBold");
            position = new Vector2(100, 100);
        }

        public virtual void Start()
        {
            InMenu = true;
            selected = 0;
            // Reads the pads again so a press that opened the menu does not count as a fresh press
            // in the first Update.
            UpdateControls();
        }

        protected virtual void Select(int selected, int player)
        {

        }

        public virtual void Update(GameTime gameTime)
        {
            UpdateControls();
            if (JustPressedDown())
                selected++;
            if (JustPressedUp())
                selected--;
            if (JustPressed(Buttons.Back))
                InMenu = false;
            if (JustPressed(Buttons.Start))
                InMenu = false;
            if (JustPressed(Buttons.B))
                InMenu = false;

            if (JustPressed(Buttons.A))
            {
                int who = WhoJustPressed(Buttons.A);
                // WhoJustPressed returns the highest pad index that pressed A, so with two
                // simultaneous presses the higher player wins.
                Select(selected, who);
            }
            //selection wraps at top and bottom
            while (selected < 0)
                selected += itemCount;
            while (selected >= itemCount)
                selected -= itemCount;
        }

        public virtual void Draw()
        {
            GraphicsDevice device = game.graphicsEngine.device;
            SpriteBatch batch = game.graphicsEngine.spriteBatch;

            device.Clear(Color.Black);
            batch.Begin();
            batch.Draw(background, new Vector2(0, 0), Color.White);
            batch.End();
            DrawMenuItems();
        }

        /// <summary>
        /// Controls the drawing of items in the main menu. This was separated
        /// so that the draw call of the derived class could call this instead
        /// of the background
        /// </summary>
        public virtual void DrawMenuItems()
        {
            SpriteBatch batch = game.graphicsEngine.spriteBatch;
            batch.Begin();
            for (int i = 0; i < itemCount; i++)
            {
                SpriteFont useFont = (i == selected) ? bold : font;
                Vector2 pos = position + new Vector2(0, i * itemGap);
                // The X from position is overridden so every item is centred across a
                // 1280-pixel-wide screen; only the Y steps by itemGap.
                pos.X = (1280 - useFont.MeasureString(items[i]).X) / 2; //Center on screen

                // Shadow drawn 3 pixels down-right first so the coloured text lands on top.
                batch.DrawString(useFont, items[i], pos + new Vector2(3, 3), Color.Black);
                batch.DrawString(useFont, items[i], pos,
                    i == selected ? new Color(255, 180, 20) : new Color(230, 120, 0));
            }
            batch.End();
        }
    }
}
