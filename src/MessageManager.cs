/*
 * Owns the on-screen hint messages and the controller icons they use. Every message lives in
 * messages, which Update ages with real elapsed time and prunes, and which Draw renders. Messages
 * from the short AddMessage also go into scrollBox, which keeps those hints stacked at least 70
 * units apart.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Storage;
using Microsoft.Xna.Framework.Net;

namespace Fields
{
    public class MessageManager
    {
        List<Message> messages;
        /// <summary>
        /// The messages added by the short AddMessage, oldest first; dead messages are removed from
        /// both lists together.
        /// </summary>
        List<Message> scrollBox;

        public SpriteFont Pescab20;
        public Texture2D LeftThumbstick;
        public Texture2D LeftTrigger;
        public Texture2D RightTrigger;
        public Texture2D RightShoulder;
        public Texture2D Start;
        public Texture2D Back;
        public Texture2D ButtonA;
        public Texture2D ButtonB;
        public Texture2D ButtonX;
        public Texture2D ButtonY;

        FieldsGame game;
		public MessageManager(FieldsGame game)
        {
            this.game = game;
            messages = new List<Message>();
            scrollBox = new List<Message>();

            Pescab20 = game.Content.Load<SpriteFont>("Fonts/Menu");
            LeftThumbstick = game.Content.Load<Texture2D>("Textures/Icons/xboxControllerLeftThumbstick");
            LeftTrigger = game.Content.Load<Texture2D>("Textures/Icons/xboxControllerLeftTrigger");
            RightTrigger = game.Content.Load<Texture2D>("Textures/Icons/xboxControllerRightTrigger");
            RightShoulder = game.Content.Load<Texture2D>("Textures/Icons/xboxControllerRightShoulder");
            ButtonA = game.Content.Load<Texture2D>("Textures/Icons/xboxControllerButtonA");
            ButtonB = game.Content.Load<Texture2D>("Textures/Icons/xboxControllerButtonB");
            ButtonX = game.Content.Load<Texture2D>("Textures/Icons/xboxControllerButtonX");
            ButtonY = game.Content.Load<Texture2D>("Textures/Icons/xboxControllerButtonY");
        }

        public void ClearMessages()
        {
            messages.Clear();
            scrollBox.Clear();
        }

        /// <summary>
        /// Full-control overload: the message is drawn and aged but not stacked with the scrollBox
        /// hints.
        /// </summary>
        public void AddMessage(Vector2 position, Texture2D icon, string text, 
			Color color, SpriteFont font, int lifeSpan, bool shadow)
        {
			messages.Add(new Message(position, icon, text, color, font, lifeSpan, shadow, game));
		}
		public void AddMessage(Texture2D icon, string text, Color color)
		{
			// Every hint from this overload starts at (160, 325), lasts 6500 ms and has a shadow.
			Vector2 position = new Vector2(160,325);
			SpriteFont font = Pescab20;
			int lifeSpan = 6500;
			
			Message message = new Message(position, icon, text, color, font, lifeSpan, true, game);
			
			messages.Add(message);
			
			float diff = -1;
			// diff is how far the newest stacked hint has drifted above the spawn point. If it is
			// under 70, every stacked hint moves up by the shortfall: a hint added 750 ms earlier
			// has drifted 25 units, so all move up 45, and one added just now gives a full 70.
			if (scrollBox.Count > 0)  diff = position.Y - scrollBox[scrollBox.Count - 1].Position.Y;

			if (scrollBox.Count > 0 && diff < 70)
            for (int i = scrollBox.Count - 1; i >= 0; i--)
			{
                scrollBox[i].Position.Y -= 70 - diff;
			}
			scrollBox.Add(message);
			
		}

        public void Update()
        {
            float dt = game.Fields.GetRealElapsedTime();
            // Walks backwards so that removing the current message leaves the unvisited indices
            // unchanged.
            for (int i = messages.Count - 1; i >= 0; i--)
            {
                Message message = messages[i];
                message.Update(dt);
                if (message.Dead)
                {
                    messages.Remove(message);
                    scrollBox.Remove(message);
                }
            }
        }
        public void Draw()
        {
            foreach (Message message in messages)
            {
                // Each message opens and closes its own sprite batch.
                message.Draw();
            }
        }
    }
}
