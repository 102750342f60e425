/*
 * Draws the player life bars every frame and, when Visible, a separate named meter whose Life and
 * Name are set from outside. Each player bar is one of five pre-drawn images chosen by life in
 * quarters: top left for player one, top right for player two.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;

namespace Fields
{
public class LifeMeters
{
    public bool Visible;
    public float Life = 100;
    public string Name = "";
    Vector2 position;

    Color color = new Color(150, 0,0);
    SpriteFont font;
    Texture2D sprite;
    FieldsGame game;

    Texture2D[] lifeBars;
    public LifeMeters(FieldsGame game) 
    {
        this.game = game;
        font = game.Content.Load<SpriteFont>("Fonts/Menu");
        sprite = game.Content.Load<Texture2D>("Textures/LifeMeter");
        position = new Vector2(300, game.graphicsEngine.ScreenHeight - 100);

        lifeBars = new Texture2D[5];
        lifeBars[4] = game.Content.Load<Texture2D>("textures/lifebar/4");
        lifeBars[3] = game.Content.Load<Texture2D>("textures/lifebar/3");
        lifeBars[2] = game.Content.Load<Texture2D>("textures/lifebar/2");
        lifeBars[1] = game.Content.Load<Texture2D>("textures/lifebar/1");
        lifeBars[0] = game.Content.Load<Texture2D>("textures/lifebar/0");
    }

    public void Draw()
    {
        SpriteBatch batch = game.graphicsEngine.spriteBatch;
        batch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.SaveState);
        // Life/25 picks the image: 100 gives 4, 60 gives 2, and anything at or below zero clamps
        // to 0. Life from 0 to 124 maps onto the five loaded images.
        int amount = Math.Max((int)(game.actorEngine.Actors[0].Life / 25), 0);
        batch.Draw(lifeBars[amount], new Vector2(80, 50), Color.White);
        // Actors[1] is read as player two only when two-player mode is on and more than one
        // controller is present.
        if (game.TwoPlayer && game.Controllers.Count>1)
        {
            amount = Math.Max((int)(game.actorEngine.Actors[1].Life / 25), 0);
            batch.Draw(lifeBars[amount], new Vector2(910, 50), Color.White);
        }

        batch.End();

        // The player bars draw even when Visible is false; only the named meter below is hidden.
        if (!Visible)
            return;

        // alpha is fixed at 1, so both colours are fully opaque.
        float alpha = 1.0f;
        color = new Color(color.R, color.G, color.B, (byte)(alpha * 255));
        Color black = new Color(0,0,0,(byte)(alpha * 255));

        batch.Begin();
        batch.Draw(sprite, position+new Vector2(3,3), black);
        // The fill is Life*4.9 wide (490 px at Life 100). It is drawn over the shadow and under
        // the frame sprite, so the frame borders it.
        Rectangle rect = new Rectangle((int)position.X + 15, (int)position.Y+20, (int)(Life*4.9f), 35);
        batch.Draw(game.graphicsEngine.Plasma, rect, Color.Red);
        batch.Draw(sprite, position, Color.White);
        // The name sits 45 px above the meter, with a 1 px black shadow.
        batch.DrawString(font, Name, new Vector2(position.X, position.Y-45) + new Vector2(1, 1), black);
        batch.DrawString(font, Name, new Vector2(position.X, position.Y - 45), color);
        batch.End();
    }
}
}
