/*
 * Runs cinematic overlays: letterbox bars, a full-screen fade, story and option text revealed a
 * few characters at a time with A/B prompts, and an end-of-level score tally. Callers switch modes
 * with StartCutScene, Story, Option and ScoreTally. Update advances them once per frame, and Draw
 * renders them in one sprite batch. Button edges set Done and Skip, which are consumed both inside
 * Update and by callers. Finish clears every flag and restores the camera and global speed.
 * LoadContent must run before Story, because the story font is used for wrapping, and before Draw.
 */
using Fields.Menus;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Fields.AI;
using Microsoft.Xna.Framework.Input;

namespace Fields
{
    public class CutSceneManager : SelectorControl
    {
        public bool InCutScene = false;
        public bool InStory = false;
        public bool InOption = false;
        /// <summary>
        /// A fraction of the full bar height, where 1 means full bars. Update grows it while in a
        /// cut scene and shrinks it otherwise, and Draw multiplies the bar height by it.
        /// </summary>
        public float BarPos = 0.0f;
        public bool PauseActors = false;

        // CutScene controls
        float fade = 0.0f;
        bool fadingIn = false;
        bool fadingOut = false;
        Texture2D currentImage;
        float imageFade = 0.0f;

        /// <summary>
        /// The story text already wrapped to width, with storyLength counting how many of its
        /// characters are shown so far.
        /// </summary>
        string currentStory = "";
        int storyLength = 0;
        /// <summary>
        /// A fractional accumulator, so the reveal can advance by a non-integer number of
        /// characters per update.
        /// </summary>
        float storyLengthCounter = 0;
        int lineLength = 0;

        SpriteFont storyFont;
        Texture2D buttonA;
        Texture2D buttonB;
        bool displayA = false;
        bool displayB = false;

        /// <summary>
        /// Done comes from an accepted A press and Skip from an accepted B press while the B prompt
        /// is shown.
        /// </summary>
        public bool Done = false, Skip = false;
        /// <summary>
        /// Latches that accept a press only if the previous update saw no press. Setting one to
        /// false makes a press on the very next update be ignored.
        /// </summary>
        bool buttonAReset = false, buttonBReset = false;

        // Tally controls
        SpriteFont scoreFont;
        bool tallying = false;
        bool needRestart = false;
        string scoreString = "";
        /// <summary>
        /// Moves through start, lives, crew, time and done, and each step adds one score component
        /// to wantedScore.
        /// </summary>
        string tallyStage;
        int crewCount, crewScore, livesScore, timeScore, wantedScore;
        /// <summary>
        /// The score shown on screen, which counts up toward wantedScore.
        /// </summary>
        int scoreUpto;
        float tallyTimer, ditTimer;
        /// <summary>
        /// Accumulates over every ScoreTally call and is not reset by Finish.
        /// </summary>
        int finalScore = 0;
        public int FinalScore { get { return finalScore; } }

        //Faff controls
        float barHeightFraction = 0.1f;

        public CutSceneManager(FieldsGame game) : base(game) { }

        public void LoadContent()
        {
            storyFont = game.Content.Load<SpriteFont>("Fonts/story");
            scoreFont = game.Content.Load<SpriteFont>("Fonts/Menu");
            buttonA = game.Content.Load<Texture2D>("Textures/Icons/xboxControllerButtonA");
            buttonB = game.Content.Load<Texture2D>("Textures/Icons/xboxControllerButtonB");
        }
        
        /// <summary>
        /// Fading Methods
        /// </summary>
        public void FadeIn()
        {
            // Fade-in starts from black (1.0), and Update lowers the fade by 0.01 per update,
            // which takes about 100 updates to clear.
            fade = 1.0f;
            fadingIn = true;
            fadingOut = false;
        }
        public void FadeOut()
        {
            // Fade-out starts from clear, and Update raises the fade by 0.005 per update, which
            // takes about 200 updates to reach black.
            fade = 0.0f;
            fadingIn = false;
            fadingOut = true;
        }

        public void ZoomOnPlayer()
        {
            game.cameraControl.Mode = "zoom_player";
        }

        public void SlowMo(float speed)
        {
            game.Fields.GlobalSpeed = speed;
        }

        /// <summary>
        /// Finish CutScene
        /// </summary>
        public void Finish()
        {
            game.cameraControl.Mode = "normal";
            game.cameraControl.ZoomOffset = Vector3.Zero;
            game.Fields.GlobalSpeed = 1.0f;
            // Player one's current behaviour must be a CutScene, otherwise this cast throws.
            CutScene playerCutScene = (CutScene)game.Players[0].Automation.currentBehaviour;
            playerCutScene.speed = "walk";

            InCutScene = false;
                InStory = false;
                InOption = false;
                tallying = false;
                needRestart = false;
                PauseActors = false;
                fadingIn = false;
                fadingOut = false;
                fade = 0.0f;
                
                Done = false;
                Skip = false;
        }

        /// <summary>
        /// Score/Tally Methods
        /// </summary>
        public void ScoreTally()
        {
            Done = false;
            buttonAReset = false;
            // With no lives left, scoring is skipped, and Update waits for A to restart the level.
            if (game.MetaGamePlay.LivesLeft == 0)
            {
                needRestart = true;
                return;
            }
            // Timer is in milliseconds. The bonus is 10000 per minute-reciprocal, truncated and
            // then multiplied by 10. For example, 120000 ms (2 minutes) gives 5000 × 10 = 50000.
            timeScore = (int)((1.0f / (game.MetaGamePlay.Timer / 60000.0f)) * 10000.0f) * 10;
            crewCount = 0;
            foreach (Actor actor in game.actorEngine.Actors)
            {
                if (actor is Actors.Comrade && actor.shot == false)
                    crewCount++;
            }
            crewScore = crewCount * 10000;
            // For example, 0 lives used gives 50000, 1 gives 25000 and 3 gives 12500.
            livesScore = (int)(50000.0f / (game.MetaGamePlay.LivesUsed + 1.0f));
            if (livesScore < 0)
                livesScore = 0;

            // The stages later add the same three parts to wantedScore, so the displayed count
            // ends at this frame's total.
            finalScore += timeScore + crewScore + livesScore;

            wantedScore = 0;
            scoreUpto = 0;
            
            tallying = true;
            tallyStage = "start";
            // An 800 ms pause before the first stage is added.
            tallyTimer = 800;

            displayA = false;
        }

        /// <summary>
        /// Start Cut Scene
        /// </summary>
        public void StartCutScene()
        {
            // Bars start at 0 and grow in over the following updates.
            InCutScene = true;
            BarPos = 0.0f;
            foreach(Controls ctrl in game.Controllers)
                ctrl.ClearVibrate();
        }
        public void Story(string image, string story)
        {
            // A non-empty image is loaded from the current level's CutScenes folder and freezes
            // the actors. An empty string clears the image and unpauses them.
            if (image != "")
            {
                currentImage = game.Content.Load<Texture2D>("Levels/" + game.Level + "/CutScenes/" + image);
                PauseActors = true;
            }
            else
            {
                PauseActors = false;
                currentImage = null;
            }

            // The text is wrapped to 900 pixels, and the reveal restarts from zero characters.
            currentStory = Helper.WrapText(story, storyFont, 900);
            storyLengthCounter = 0;
            storyLength = 0;
            lineLength = 0;

            InStory = true;
            InCutScene = true;
            // Unlike StartCutScene, bars appear at full height at once.
            BarPos = 1.0f;
            imageFade = 0.0f;
            displayA = false;
            displayB = false;
            Done = false;
            // Makes an A press on the very next update not count as Done.
            buttonAReset = false;
            tallying = false;
        }
        public void Option(string image, string story)
        {
            Story(image, story);
            // Resets the B latch the same way, and InOption makes the B prompt appear once the
            // text starts.
            buttonBReset = false;
            InOption = true;
        }
        
        /// <summary>
        /// Update
        /// </summary>
        /// <param name="gameTime"></param>
        public void Update(GameTime gameTime)
        {
            // dt is in milliseconds and drives the tally timers.
            float dt = (float)gameTime.ElapsedGameTime.TotalMilliseconds;

            if (InCutScene == false)
            {
                // Bars retract by 0.1 per update outside a cut scene and extend by 0.05 per update
                // inside one.
                BarPos -= 0.1f;
            }
            if(InCutScene && BarPos < 1.0f)
            {
                BarPos += 0.05f;
            }

            if(fadingIn)
                fade -= 0.01f;
            if(fadingOut)
                fade += 0.005f;
            // Keeps fade within [0, 1] after either direction moves it.
            if (fade < 0)
                fade = 0;
            if (fade > 1.0f)
                fade = 1.0f;


            UpdateControls();

            #region Button Press
            // If player pushes A button
            if (JustPressed(Buttons.A))
            {
                // A press counts only if the previous update had no press.
                if (buttonAReset == true)
                    Done = true;
                buttonAReset = false;
            }
            else
                buttonAReset = true;

            // If player pushes B button, if skip on
            if (JustPressed(Buttons.B) && displayB)
            {
                if (buttonBReset == true)
                    Skip = true;
                buttonBReset = false;
            }
            else
                buttonBReset = true;
            #endregion

            #region Tally

            // On the zero-lives screen, A finishes the cut scene, rebuilds the level and skips its
            // intro.
            if (needRestart && Done == true)
            {
                Finish();
                game.InitLevel();
                game.levelClass.SkipIntro();
            }

            if (tallying)
            {
                tallyTimer -= dt;
                // Pressing A mid-tally snaps the count to the current target with a ding and waits
                // 800 ms again. The press is consumed here, but not once the tally reaches done.
                if (Done && tallyStage != "done")
                {
                    if (scoreUpto != wantedScore)
                    {
                        scoreUpto = wantedScore;
                        game.audioEngine.Play("ding");
                        tallyTimer = 800;
                    }
                    Done = false;
                }
                // When the count has reached the target and the pause is over, the next component
                // is added. If it added nothing, as for a zero component or the step to done, the
                // wait is 800 ms; otherwise counting starts after 100 ms.
                if (scoreUpto == wantedScore && tallyTimer < 0)
                {
                    switch (tallyStage)
                    {
                        case "start":
                            wantedScore += livesScore;
                            tallyStage = "lives";
                            game.audioEngine.Play("crunch");
                            break;
                        case "lives":
                            wantedScore += crewScore;
                            tallyStage = "crew";
                            game.audioEngine.Play("crunch");
                            break;
                        case "crew":
                            wantedScore += timeScore;
                            tallyStage = "time";
                            game.audioEngine.Play("crunch");
                            break;
                        case "time":
                            tallyStage = "done";
                            break;
                        default: break;
                    }
                    if (scoreUpto == wantedScore)
                        tallyTimer = 800;
                    else
                        tallyTimer = 100;
                }
                else if (tallyTimer < 0)
                {
                    // tallyTimer stays negative while counting, so this adds 250 on every update.
                    // For example, 25000 lives points take 100 updates.
                    scoreUpto += 250;
                    if (scoreUpto >= wantedScore)
                    {
                        scoreUpto = wantedScore;
                        game.audioEngine.Play("ding");
                        tallyTimer = 800;
                    }
                    // The tick sound repeats every 100 ms of dt while counting.
                    ditTimer -= dt;
                    if (ditTimer < 0)
                    {
                        game.audioEngine.Play("dit");
                        ditTimer = 100;
                    }
                }
                // Once done, A is offered as "To Continue" and Done is left for the caller.
                if (tallyStage == "done")
                {
                    displayA = true;
                    scoreString = "To Continue";
                }
            }
            #endregion
            #region InStory
            if (InStory)
            {
                // The darkening overlay rises by 0.01 per update to about 0.3, which takes about
                // 30 updates, before any text appears.
                if (imageFade < 0.3)
                    imageFade += 0.01f;
                else
                {
                    displayA = true;
                    if(InOption)
                        displayB = true;
                    if (storyLength < currentStory.Length)
                    {
                        // Reveals 1.2 characters per update on average. For example, after 5
                        // updates the counter totals 6.0, so 6 characters are shown.
                        storyLengthCounter += 1.2f;
                        while (storyLengthCounter >= 1)
                        {
                            storyLength++;
                            storyLengthCounter = storyLengthCounter - 1;
                        }
                        if(storyLength > currentStory.Length)
                            storyLength = currentStory.Length;
                        // A while text is still revealing shows it in full and consumes the press.
                        // A press after that stays set for the caller.
                        if (Done)
                        {
                            while (storyLength < currentStory.Length)
                            { storyLength++; }
                            Done = false;
                        }
                    }
                }
            }
            #endregion
        }

        /// <summary>
        /// Draw
        /// </summary>
        public void Draw()
        {
            GraphicsDevice graphicsDevice = game.graphicsEngine.device;
            SpriteBatch spriteBatch = game.graphicsEngine.spriteBatch;

            int width = graphicsDevice.PresentationParameters.BackBufferWidth;
            int height = graphicsDevice.PresentationParameters.BackBufferHeight;

            spriteBatch.Begin();

            // Scales the bars by BarPos, so they slide in and out.
            float barHeight = height * barHeightFraction * BarPos;

            // Lives left (if zero) message
            if (needRestart)
            {
                // The particle texture stretched over the screen with a translucent black tint
                // dims everything behind the message.
                spriteBatch.Draw(game.graphicsEngine.FlameParticle, new Rectangle(0, 0, width, height), new Color(0, 0, 0, 50));
                // Each line is drawn first in black, offset by 2 pixels, as a shadow, and then in
                // colour on top.
                spriteBatch.DrawString(scoreFont, "You must finish the level with 1 or more lives to pass!", new Vector2(100 + 2, 150 + 2), Color.Black);
                spriteBatch.DrawString(scoreFont, "You must finish the level with 1 or more lives to pass!", new Vector2(100, 150), Color.Orange);
                spriteBatch.Draw(buttonA, new Vector2(width - 250, height - barHeight - 50), Color.White);
                spriteBatch.DrawString(game.graphicsEngine.arial12, "Try Again", new Vector2(width - 200, height - barHeight - 50), Color.White);
            }

            if (tallying)
            {
                spriteBatch.Draw(game.graphicsEngine.FlameParticle, new Rectangle(0, 0, width, height), new Color(0, 0, 0, 50));
                // Lines build up with the stage: lives appear after start, crew after lives, and
                // time after crew.
                if (tallyStage != "start")
                {
                    spriteBatch.DrawString(scoreFont, game.MetaGamePlay.LivesLeft + " Lives Remaining: " + livesScore.ToString("N0") + " Points", new Vector2(100 + 3, 150 + 3), Color.Black);
                    spriteBatch.DrawString(scoreFont, game.MetaGamePlay.LivesLeft + " Lives Remaining: " + livesScore.ToString("N0") + " Points", new Vector2(100, 150), Color.Orange);
                    if (tallyStage != "lives")
                    {
                        spriteBatch.DrawString(scoreFont, crewCount.ToString("0.#") + " Crew Saved: " + crewScore.ToString("N0") + " Points", new Vector2(100 + 3, 250 + 3), Color.Black);
                        spriteBatch.DrawString(scoreFont, crewCount.ToString("0.#") + " Crew Saved: " + crewScore.ToString("N0") + " Points", new Vector2(100, 250), Color.Orange);

                        if (tallyStage != "crew")
                        {
                            // Splits the milliseconds into minutes and seconds. For example,
                            // 125000 gives 2 and 5, shown as "2:05".
                            int min = game.MetaGamePlay.Timer / 60000;
                            int sec = (game.MetaGamePlay.Timer / 1000) - (min * 60);
                            spriteBatch.DrawString(scoreFont, "Time Bonus " + min + ":" + sec.ToString("00.#") + " " + timeScore.ToString("N0") + " Points", new Vector2(100 + 3, 350 + 3), Color.Black);
                            spriteBatch.DrawString(scoreFont, "Time Bonus " + min + ":" + sec.ToString("00.#") + " " + timeScore.ToString("N0") + " Points", new Vector2(100, 350), Color.Orange);
                        }
                    }
                }

                spriteBatch.DrawString(scoreFont, "Score: " + scoreUpto.ToString("N0"), new Vector2(258, 453), Color.Black);
                spriteBatch.DrawString(scoreFont, "Score: " + scoreUpto.ToString("N0"), new Vector2(255, 450), Color.Red);

                if (displayA)
                {
                    spriteBatch.Draw(buttonA, new Vector2(width - 250, height - barHeight - 50), Color.White);
                    spriteBatch.DrawString(game.graphicsEngine.arial12, scoreString, new Vector2(width - 200, height - barHeight - 50), Color.White);
                }
            }

            if (InStory)
            {
                if (currentImage != null)
                {
                    int imageHeight = game.graphicsEngine.ScreenHeight;
                    // Fills the screen height at a 1280:720 aspect. For example, a height of 1080
                    // gives a width of 1920.
                    int imageWidth = (int)((imageHeight / 720.0f) * 1280.0f);

                    spriteBatch.Draw(currentImage, new Rectangle(0, 0, imageWidth, imageHeight), Color.White);

                    // Darkens the image by up to about 30% as imageFade grows.
                    spriteBatch.Draw(game.graphicsEngine.FlameParticle, new Rectangle(0, 0, width, height), new Color(0, 0, 0, (byte)(imageFade*255)));
                }

                int storyPosX = width / 2 - 490;
                Vector2 textPos = new Vector2(storyPosX, barHeight + 40);
                Vector2 delta = new Vector2(1.0f, 1.0f);
                // delta runs (1,1), (-1,1), (1,-1), (-1,-1), so four white copies 4 pixels out on
                // each diagonal form an outline behind the black text.
                for (int i = 0; i < 4; i++)
                {
                    spriteBatch.DrawString(storyFont, currentStory.Substring(0, storyLength), textPos + delta * 4.0f, Color.White);
                    delta.X = delta.X * -1;
                    if (delta.X == 1)
                        delta.Y = delta.Y * -1;
                }                
                
                spriteBatch.DrawString(storyFont, currentStory.Substring(0, storyLength), textPos, Color.Black);

                // Options show both Continue and Skip Tutorial prompts, while plain stories show
                // only the A icon.
                if (displayB)
                {
                    spriteBatch.Draw(buttonA, new Vector2(width - 250, height - barHeight - 100), Color.White);
                    spriteBatch.DrawString(game.graphicsEngine.arial12, "Continue", new Vector2(width - 200, height - barHeight - 90), Color.White);
                    spriteBatch.Draw(buttonB, new Vector2(width - 250, height - barHeight - 50), Color.White);
                    spriteBatch.DrawString(game.graphicsEngine.arial12, "Skip Tutorial", new Vector2(width - 200, height - barHeight - 40), Color.White);
                }
                else if (displayA)
                {
                    spriteBatch.Draw(buttonA, new Vector2(width - 155, height - barHeight - 50), Color.White);
                }
            }

            // Upper and lower bars

            spriteBatch.Draw(game.graphicsEngine.FlameParticle, new Rectangle(0, 0, width, (int)barHeight), Color.Black);
            // The lower bar keeps full height plus 5 and only its top edge moves with BarPos, so
            // it slides off the bottom edge.
            spriteBatch.Draw(game.graphicsEngine.FlameParticle, new Rectangle(0, (int)(height - barHeight), width, (int)(height * barHeightFraction + 5)), Color.Black);

            // Drawn last, so the fade also covers the bars and text.
            spriteBatch.Draw(game.graphicsEngine.FlameParticle, new Rectangle(0, 0, width, height), new Color(0, 0, 0, (byte)(fade * 255)));

            spriteBatch.End();
        }
    }
}
