using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Storage;
using Microsoft.Xna.Framework.Net;


namespace Fields
{
    public class Message
    {
        public Vector2 Position;
        private string text;
        private float alpha = 1;
        private int lifeSpan;
        public float LifeTime;
        public bool Dead;
        Texture2D icon;
        Color color;
        SpriteFont font;
        FieldsGame game;
        bool shadow;


        public Message(Vector2 position, Texture2D icon, string text, Color color, SpriteFont font, int lifeSpan, bool shadow, FieldsGame game)
        {
            this.Position = position;
            this.text = text;
            this.color = color;
            this.icon = icon;
            this.font = font;
            this.lifeSpan = lifeSpan;
            this.game = game;
            this.shadow = shadow;
        }

        public void Update(float dt)
        {
            LifeTime += dt;
            if (LifeTime > lifeSpan * 0.5) alpha = 1 - (LifeTime-lifeSpan*0.5f) / (lifeSpan*0.5f);
			if (LifeTime > lifeSpan)
				Dead = true;
			Position.Y -= dt/ 30;
        }

        public void Draw()
        {
            Color fadeColour = new Color(color.R, color.G, color.B, (byte)(alpha * 255));
            Color shadowColor = new Color(0,0,0,(byte)(alpha * 255));
			Color white = new Color(255,255,255,(byte)(alpha * 255));
            SpriteBatch spriteBatch = game.graphicsEngine.spriteBatch;
#if WINDOWS
			game.graphicsEngine.device.RenderState.SeparateAlphaBlendEnabled=true; //fixes alpha blending in mono
#endif
            spriteBatch.Begin(SpriteBlendMode.AlphaBlend,
                SpriteSortMode.Deferred, SaveStateMode.SaveState);
			if (icon != null)
            	spriteBatch.Draw(icon, 
					Position - new Vector2(icon.Width, (icon.Height-40)/2), white);
            //stops the shadow blocking completely and going black
            if (shadow) spriteBatch.DrawString(font, text, Position+new Vector2(2.0f,2.0f), shadowColor);
            spriteBatch.DrawString(font, text, Position, fadeColour);
            spriteBatch.End();
#if WINDOWS
			game.graphicsEngine.device.RenderState.SeparateAlphaBlendEnabled=false; //fixes alpha blending in mono
#endif
        }
    }
}
