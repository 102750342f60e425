/*
 * Title screen, with the credits and the how-to-play screen layered over it. Update sends input to
 * the credits while they run, then to the how-to-play screen while it is showing, and otherwise to
 * the base menu, whose A press reaches Select. After that it advances the intro animation by the
 * elapsed time. Draw shows the credits alone, or the title art with either the how-to-play screen
 * or the menu items on top. Initialize loads the content and the item list, and must run before
 * Start, which resets the animation.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.GamerServices;

namespace Fields.Menus
{
    public class MainMenu : Menu
    {
        bool inCredits;
        Credits credits;
        Texture2D disc, fields, reloaded, guys;
        Song music;
        SoundEffect scratchShort;
        SoundEffect scratchLong;

        /// <summary>
        /// Disc rotation is stored in units of 1/8000 radian, so a swing of ±1000 turns the disc
        /// ±0.125 radians.
        /// </summary>
        float discTurn;
        float turnDir = 1f;
        float timer;
        float mountainPos;

        bool startedMusic;

        //title position and offset
        Vector2 startPos = new Vector2(140, 190);
        /// <summary>
        /// Slide-in distance of the title art; it counts down from 1000 to 0 during the intro.
        /// </summary>
        float offset = 1000f;
        HowToPlay howToPlay;

        public MainMenu(FieldsGame game)
            : base(game)
        {
        }

        public override void Initialize()
        {
            base.Initialize();

            background = game.Content.Load<Texture2D>("Textures/title/mountain");
            disc = game.Content.Load<Texture2D>("Textures/title/disc");
            guys = game.Content.Load<Texture2D>("Textures/title/guys");
            fields = game.Content.Load<Texture2D>("Textures/title/fields");
            reloaded = game.Content.Load<Texture2D>("Textures/title/reloaded");
            music = game.Content.Load<Song>("music/Reverso_short");

            scratchShort = game.Content.Load<SoundEffect>("sounds/scratch_short");
            scratchLong = game.Content.Load<SoundEffect>("sounds/scratch_long");

            position = startPos;
            itemGap = 60;
            // Trial builds get an extra "Unlock Full Game" entry. itemCount follows the list
            // length, which lets Update detect a completed purchase.
            if (Guide.IsTrialMode)
            {
                this.items = new string[] {
                    "Start Game", "How To Play", "Unlock Full Game", "Back 2 Indie Games" };
            }
            else
            {
                this.items = new string[] {
                "Start Game", "How To Play", "Back 2 Indie Games" };
            }

            itemCount = this.items.Length;

            credits = new Credits(game);
            inCredits = false;
            
            howToPlay = new HowToPlay(game);
        }

        public override void Start()
        {
            base.Start();
            if (game.Level != "Menu")
                game.Level = "Menu";
            // The long scratch plays at volume 0.3 on every entry to the menu, and all intro
            // animation state is rewound.
            scratchLong.Play(0.3f, 0, 0);
            timer = 0;
            mountainPos = 0;
            wantedOffset = 0;
            offset = 1000f;
            discTurn = 0f;
            turnDir = 1;
        }

        protected override void Select(int selected, int player)
        {
            switch (items[selected])
            {
                // The pad that pressed A becomes the only active controller, and the game starts
                // in single player.
                case ("Start Game"):
                    game.ActiveControllers.Clear();
                    game.ActiveControllers.Add(player);
                    game.Controllers.Clear();
                    game.Controllers.Add(new Controls(game, player));
                    game.TwoPlayer = false;
                    game.StartGame();
                    InMenu = false;
                    break;

                case ("How To Play"):
                    howToPlay.Show();
                    break;

                case ("Unlock Full Game"):
                    game.PurchaseBox.Show(false);
                    break;

                case ("Back 2 Indie Games"):
                    // In trial mode, leaving shows the purchase box with true instead of exiting.
                    if (Guide.IsTrialMode)
                        game.PurchaseBox.Show(true);
                    else
                        game.Exit();
                    break;
            }
        }

        public void StartCredits(bool fadeOn)
        {
            base.Start();
            if (game.Level != "Menu")
                game.Level = "Menu";
            // Marking the music as started stops Update from starting the menu song while the
            // credits play.
            startedMusic = true;

            credits.Initialize(fadeOn);
            inCredits = true;
        }

        public override void Update(GameTime gameTime)
        {
            if (inCredits)
            {
                credits.Update(gameTime);
                if (credits.Done)
                {
                    inCredits = false;
                    // Refreshing input on the frame the credits end stops a button still held from
                    // the credits being read as a fresh press on the next menu update.
                    UpdateControls();
                }

            }
            else if (howToPlay.Showing)
            {
                howToPlay.Update();
            }
            else
            {
                // Four items while no longer in trial mode means the game was bought after
                // Initialize ran; re-initializing drops the unlock entry.
                if ((itemCount == 4) && (!Guide.IsTrialMode))
                    Initialize();
                base.Update(gameTime);
            }

            // These checks run after base.Update, which sets InMenu to false on Back, Start or B.
            // Setting it back to true here means those buttons never leave the main menu.
            if (JustPressed(Buttons.Back))
                InMenu = true;
            if (JustPressed(Buttons.Start))
                InMenu = true;
            if (JustPressed(Buttons.B))
                InMenu = true;

            float delta = (float)gameTime.ElapsedGameTime.TotalMilliseconds;

            // timer runs at 0.7 of real time, so the slide-in (timer below 1000) lasts about 1430
            // ms and the music starts after about 1000 ms.
            timer += delta * 0.7f;

            if (timer < 1000)
            {
                // offset falls by 1 per ms and is clamped at 0. Starting from 1000, it reaches 0
                // after 1000 ms, before the timer limit.
                if (offset > delta)
                    offset -= delta;
                else
                    offset = 0;
            }

            if (timer < 600)
            {
                // For the first 600 timer units (about 860 ms) the disc scratches back and forth
                // at 15 units per ms, reversing each time it passes ±1000. After that it turns
                // forward at 1 unit per ms.
                discTurn += delta * 15f * turnDir;

                if (discTurn > 1000)
                    turnDir = -1f;
                if (discTurn < -1000)
                    turnDir = 1f;
            }
            else
            {
                discTurn += delta;
            }

            // Moves the background 0.5% of the remaining distance toward -742 on each update, so
            // how fast it pans depends on the update rate.
            mountainPos += (-742f - mountainPos) * 0.005f;

            if (timer > 700)
                if (!startedMusic)
                {
                    startedMusic = true;
                    // The song starts only once, because nothing in this class clears
                    // startedMusic.
                    MediaPlayer.IsRepeating = true;
                    MediaPlayer.Play(music);
                }
        }

        float wantedOffset;

        public override void Draw()
        {
            if (inCredits)
            {
                credits.Draw();
                return;
            }

            game.graphicsEngine.device.Clear(Color.Black);
            SpriteBatch batch = game.graphicsEngine.spriteBatch;

            batch.Begin();

            batch.Draw(background, new Vector2(0, mountainPos), Color.White);

            // Using half the disc size as both the position and the origin spins the disc about
            // its centre, with its top-left corner at the screen origin when unrotated.
            Vector2 pos = new Vector2(disc.Width / 2, disc.Height / 2);
            batch.Draw(disc, pos, null, new Color(0.5f, 0.5f, 0.5f),
                discTurn / 8000, pos, 1f, SpriteEffects.None, 1f);

            Vector2 shake = new Vector2(game.Random(10f) - 5, game.Random(10f) - 5) * 0.2f;
            batch.Draw(guys, new Vector2(190, 350 + offset * 0.5f), Color.White);

            // Each title piece gets fresh jitter from game.Random, scaled by 0.2, on every frame.
            shake = new Vector2(game.Random(10f) - 5, game.Random(10f) - 5) * 0.2f;
            // As offset falls, the fields title slides in from the left, the reloaded title from
            // the right, and the guys rise from 500 units below.
            batch.Draw(fields, new Vector2(400 - offset, 28) + shake, Color.White);

            shake = new Vector2(game.Random(10f) - 5, game.Random(10f) - 5) * 0.2f;
            batch.Draw(reloaded, new Vector2(276 + offset, 520) + shake, Color.White);
            batch.End();

            // The how-to-play screen replaces the menu items but keeps the title art behind it.
            if (howToPlay.Showing)
            {
                howToPlay.Draw();
            }
            else
            {
                DrawMenuItems();
            }
            game.graphicsEngine.DrawWall(0.4f, true);
        }
    }
}
