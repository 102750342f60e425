/*
 * Reads one gamepad per frame and turns it into player actions, finding new presses by comparing
 * against the previous frame's state. lastState must therefore be saved on every path out of
 * Update. It also handles the menu, counts a life and picks a revive point when the player is
 * shot, revives on Start, and rumbles whenever life drops. Player must be assigned before Update
 * is called. While the player is shot, Update stops after the revive logic.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.GamerServices;

using Fields.Actors;

namespace Fields
{
    public class Controls
    {
        /// <summary>
        /// Previous frame's pad state, used by NewPress and the trigger edge checks.
        /// </summary>
        private GamePadState lastState;
        /// <summary>
        /// Latches the frame Player.shot turns true, so each death is counted once.
        /// </summary>
        private bool playerShot;

        //game reference
        private FieldsGame game;

        //who is using the controller
        private PlayerIndex ActiveController;
       
        public Actor Player;
        public int PlayerNum;

        /// <summary>
        /// Milliseconds of rumble left, counted down by DoVibrate.
        /// </summary>
        private float vibrateTimer;
        private float vibrateSpeed;

        private bool rollReset = true;
        /// <summary>
        /// Cleared by a jump and re-armed only when A is released while the player is grounded.
        /// Holding A therefore gives one jump.
        /// </summary>
        public bool jumpReset = true;

        /// <summary>
        /// Life seen last frame; any drop from it triggers rumble.
        /// </summary>
        private float oldLife = 100;
        private bool noPass;

        public Controls(FieldsGame game, int playerNum)
        {            
            this.game = game;
            // Player numbers 0 to 3 map directly onto PlayerIndex One to Four.
            ActiveController = (PlayerIndex)playerNum;
            lastState = GamePad.GetState(ActiveController);
            PlayerNum = playerNum;
        }

        public void AddVibrate(float length, float speed)
        {
            // A longer request replaces the current rumble, while a shorter one is ignored even if
            // it is stronger.
            if (vibrateTimer < length)
            {
                vibrateTimer = length;
                vibrateSpeed = speed;
            }
        }

        public void ClearVibrate()
        {
            vibrateTimer = 0;
            vibrateSpeed = 0;
            GamePad.SetVibration(this.ActiveController, 0, 0);
        }

        bool NewPress(ButtonState current, ButtonState previous)
        {
            // True only on the frame the button changes from released to pressed.
            return current != previous && current == ButtonState.Pressed;
        }

        /// <summary>
        /// Updates the state of Input Devices
        /// (gamepad)
        /// </summary>
        public void Update()
        {

            DoVibrate();

            GamePadState gamePadState = GamePad.GetState(this.ActiveController);

            // If the system guide opens while the in-game menu is not active, the menu is started.
            if (Guide.IsVisible && game.InGameMenu.InMenu == false)
            {
                game.InGameMenu.Start();
            }

            game.Fields.GetPlayerElapsedTime(Player.position);

            bool NoCrouch = false;
            bool NoShoot = false;

            //Start pause game
            if (NewPress(gamePadState.Buttons.Back, lastState.Buttons.Back))
            {
               game.InGameMenu.Start();
            }
          
            if (gamePadState.Buttons.Start == ButtonState.Pressed &&
                lastState.Buttons.Start != ButtonState.Pressed)
            {
                // Start revives a shot player; otherwise it opens the menu.
                if (Player.shot)
                {
                    playerShot = false;
                    Player.shot = false;
                    Player.airborne = false;
                    Player.CurrentAction = "";
                    Player.Action("stop");
                    Player.TargetedActor = -1;
                    Player.Life = 100;
                    Player.ragDoll.Reset();
                    Player.LifeTimer = 0;
                    if (game.TwoPlayer)
                    {
                        // In two-player games, the player always reappears at RezPos, which
                        // Player.Update keeps at the last grounded spot.
                        Player.position = game.RezPos;
                    }
                    else
                    {
                        // In single-player, RezPos is used once and then cleared. In both modes Y
                        // is snapped to the terrain height.
                        if (game.RezPos != Vector3.Zero)
                        {
                            Player.position = game.RezPos;
                            game.RezPos = Vector3.Zero;
                        }
                        Player.position.Y = game.terrain.GetFineHeight(Player.position);
                    }
                }
                else
                {
                    game.InGameMenu.Start();
                }
            }

            if (!playerShot && Player.shot == true)
            {
                playerShot = true;
                game.MetaGamePlay.LivesUsed++;
                game.MetaGamePlay.LivesLeft--;
                // A revive point is picked only when none is stored. It is 300 units toward
                // Vector3.Left, with X at least 500, Z fixed at 400 and Y taken from the terrain
                // if below -200. For example, dying at X 600 gives X 300, which is raised to 500.
                if (game.RezPos == Vector3.Zero)
                {
                    game.RezPos = Player.position + Vector3.Left * 300;
                    if (game.RezPos.X < 500)
                    {
                        game.RezPos.X = 500;
                    }
                    game.RezPos.Z = 400;
                    if (game.RezPos.Y < -200)
                    {
                        game.RezPos.Y = game.terrain.GetHeight(ref game.RezPos);
                    }
                }
            }

            // While shot, only Start is acted on, but lastState is still saved so the next press
            // is detected.
            if (Player.shot)
            {
                lastState = gamePadState;
                return;
            }


             
            if (gamePadState.Buttons.A != ButtonState.Pressed &&
                !Player.airborne)
            {
                jumpReset = true;
            }


            

            if (gamePadState.Buttons.A == ButtonState.Pressed && jumpReset)
            {
                Player.Action("jump");
                jumpReset = false;
            }

            

            if (!NoCrouch)
            {
                if (gamePadState.Buttons.B == ButtonState.Pressed)
                {
                    Player.Action("duck");
                }

                // Releasing B stands the player up only if the action is still duck, so it does
                // not cancel a roll.
                if (gamePadState.Buttons.B != ButtonState.Pressed &&
                    Player.CurrentAction == "duck")
                {
                    Player.Action("stop");
                }
            }

            //Using TemporalRift
            if (gamePadState.Triggers.Left > 0.5f &&
                lastState.Triggers.Left < 0.5f)
            {
                // Toggles once per pull: the trigger must pass 0.5 on this frame after being below
                // it.
                game.Fields.ToggleTemporal(Player.position + Player.boundingSphere.Center);
            }

            //Firing
            if (!NoShoot)
            {
                // Reload is requested on every frame the shoulder button is held and the player is
                // not already reloading.
                if (gamePadState.Buttons.RightShoulder == ButtonState.Pressed &&
                    !Player.Reloading)
                {
                    Player.Action("reload");
                }

                if (gamePadState.Triggers.Right > 0.5f && 
                    lastState.Triggers.Right <= 0.5f)
                {
                    // ShotsFired counts only shots that used a round, detected by comparing
                    // RoundsLeft before and after.
                    int roundsBefore = Player.RoundsLeft;
                    Player.Action("shoot");
                    if (roundsBefore != Player.RoundsLeft)
                    {
                        game.MetaGamePlay.ShotsFired++;
                    }

                    // game.Unaimed records whether this shot lacked a target in front of the
                    // player.
                    if (Player.TargetedActor == -1)
                    {
                        game.Unaimed = true;
                    }
                    else
                    {
                        if (Player.Automation.InFront(game.actorEngine.Actors[Player.TargetedActor].position))
                        {
                            game.Unaimed = false;
                        }
                        else
                        {
                            game.Unaimed = true;
                        }
                    }
                    
                }
            }

           

            // Y is negated before Atan2(x, y), so pushing the stick up gives rotation pi and
            // pushing it right gives halfPi.
            float x = gamePadState.ThumbSticks.Left.X,
                  y = -gamePadState.ThumbSticks.Left.Y;

           

             
             

            if (Player.CurrentAction != "duck" &&
                Player.CurrentAction != "roll")
            {
                // Below 0.3 the stick counts as centred. From 0.3 to 0.8 it only turns the player,
                // and above 0.8 the player runs.
                if (gamePadState.ThumbSticks.Left.Length() > 0.3f)
                {
                    Player.rotationY = (float)Math.Atan2(x, y);
                    if (gamePadState.ThumbSticks.Left.Length() > 0.8f)
                    {
                        Player.Action("run");
                    }
                    else
                    {
                        Player.Action("stop");
                    }
                }
                else
                {
                    Player.Action("stop");
                }

                rollReset = true;
            }
            else if (Player.CurrentAction == "duck" && rollReset &&
                gamePadState.ThumbSticks.Left.Length() > 0.3f)
            {
                // One roll per duck: standing up re-arms it.
                Player.RollDirection = (float)Math.Atan2(x, y);
                Player.Action("roll");
                rollReset = false;
            }

           

            lastState = gamePadState;
        }

        /// <summary>
        /// Any life loss since the last frame requests 250 ms of full-strength rumble. Each frame,
        /// the motors are then driven or silenced according to the remaining timer.
        /// </summary>
        private void DoVibrate()
        {
            if (oldLife > Player.Life)
            {
                AddVibrate(250, 1);
            }
            oldLife = Player.Life;

            // Counts down by the frame's elapsed game time in milliseconds.
            vibrateTimer -= (float)game.gameTime.ElapsedGameTime.TotalMilliseconds;

            if (vibrateTimer > 0)
            {
                GamePad.SetVibration(ActiveController, vibrateSpeed, vibrateSpeed);
            }
            else
            {
                GamePad.SetVibration(this.ActiveController, 0, 0);
            }
        }

        

    }
}
