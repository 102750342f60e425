/*
 * Full-screen trial-mode purchase prompt drawn from one of three images. Show opens it either as
 * an exit prompt, which B cannot close and where A quits the game after 1000 ms, or as a plain
 * prompt that B dismisses. X from any pad opens the Marketplace for a player signed in to Live who
 * may buy content. Otherwise X shows a no-account image, which B closes first. Update hides
 * everything once the game is no longer in trial mode.
 */
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.GamerServices;

namespace Fields
{
    public class MessageBox : Menus.SelectorControl
    {
        private bool visible;
        public bool Visible
        {
            get
            {
                return visible;
            }
        }

        Texture2D purchaseImage;
        Texture2D purchaseImage2;
        Texture2D noAccountImage;

        bool noAccountVisible;
        /// <summary>
        /// Set by Show; when true, B cannot hide the box and A exits the game.
        /// </summary>
        bool exiting;
        /// <summary>
        /// Milliseconds since Show; A is ignored until this passes 1000.
        /// </summary>
        float timer;

        public MessageBox(FieldsGame game)
            : base(game)
        {
            noAccountImage = game.Content.Load<Texture2D>(@"textures/NoAccount");
            purchaseImage = game.Content.Load<Texture2D>(@"textures/Purchase");
            purchaseImage2 = game.Content.Load<Texture2D>(@"textures/Purchase2");
            visible = false;
            noAccountVisible = false;
        }

        public void Show(bool exiting)
        {
            visible = true;
            this.exiting = exiting;
            this.UpdateControls();
            timer = 0;
        }

        public void Update(float dt)
        {
            this.timer += dt;
            UpdateControls();
            if (JustPressed(Buttons.B))
            {
                // B first closes the no-account image, and only a later press closes the box
                // itself.
                if (noAccountVisible)
                {
                    noAccountVisible = false;
                }
                else
                {
                    if (exiting == false)
                    {
                        visible = false;
                    }
                }
            }

            // Once trial mode ends, both the box and the no-account image are cleared on every
            // update.
            if (Guide.IsTrialMode == false)
            {
                visible = false;
                noAccountVisible = false;
            }

            if (exiting && JustPressed(Buttons.A) && timer > 1000)
            {
                game.Exit();
            }

            // WhoJustPressed returns -1 when no pad pressed X; otherwise the result is cast to
            // that pad's PlayerIndex.
            int player = WhoJustPressed(Buttons.X);
            if (player != -1)
            {
                PlayerIndex playerIndex = (PlayerIndex)player;
                // Stays true unless the pad has a gamer signed in to Live with purchase rights.
                // The Marketplace opens only when the guide is not already showing.
                bool showNoLive = true;

                SignedInGamer gamer = Gamer.SignedInGamers[playerIndex];

                if (gamer != null)
                {
                    if (gamer.IsSignedInToLive)
                    {
                        if (gamer.Privileges.AllowPurchaseContent)
                        {
                            if (!Guide.IsVisible)
                            {
                                Guide.ShowMarketplace(gamer.PlayerIndex);
                            }
                            showNoLive = false;
                        }
                    }
                }

                if (showNoLive)
                {
                    this.noAccountVisible = true;
                }
            }
        }

        public void Draw()
        {
            game.graphicsEngine.spriteBatch.Begin();
            // The no-account image takes precedence; otherwise the exit prompt and the plain
            // prompt use different images.
            if (noAccountVisible == false)
            {
                if (exiting)
                {
                    game.graphicsEngine.spriteBatch.Draw(purchaseImage, Vector2.Zero, Color.White);
                }
                else
                {
                    game.graphicsEngine.spriteBatch.Draw(purchaseImage2, Vector2.Zero, Color.White);
                }
            }
            else
            {
                game.graphicsEngine.spriteBatch.Draw(noAccountImage, Vector2.Zero, Color.White);
            }
            game.graphicsEngine.spriteBatch.End();
           
        }
    }
}
