/*
 * Works out a target camera position each frame from the player or players according to a string
 * mode. It clamps that target to the level's range, except in zoom_player mode, adds ZoomOffset,
 * and then eases the graphics engine's camera toward it at a different rate on each axis. It also
 * sets two focus values from actor depths. An unknown mode leaves the target from the previous
 * frame in place.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Fields
{
    public class CameraControl
    {
        private FieldsGame game;
        private string mode = "normal";
        public string Mode
        {
            get { return mode; }
            set { mode = value; }
        }
        public Vector3 ZoomOffset = Vector3.Zero;
        float newCamX, newCamY, newCamZ;

        public CameraControl(FieldsGame game)
        {
            this.game = game;
        }

        public void MoveCamera(float x)
        {
            game.graphicsEngine.cameraPosition.X = x;
        }

        private void NormalUpdate()
        {
            if (!game.TwoPlayer)
            {
                // Shifts the camera up to 150 units toward where player one faces. For example,
                // rotationY = π/2 gives an offset of +150, and rotationY = 0 gives 0.
                float cameraOffsetX = (float)Math.Sin(game.Players[0].rotationY) * 150.0f;
                newCamX = game.Players[0].position.X + cameraOffsetX;
                newCamY = game.Players[0].position.Y / 2 + 100.0f;
            }
            else
            {
                Vector3 target;

                // In two-player mode, a downed player is dropped from framing and the camera
                // follows the other one. Otherwise it aims at the midpoint between them.
                if (game.Players[0].shot) // Player 1 is down
                    target = PosAdjust(game.Players[1].position);
                else if (game.Players[1].shot) // Player 2 is down
                    target = PosAdjust(game.Players[0].position);
                else // Neither player is down
                    target = (PosAdjust(game.Players[0].position) + PosAdjust(game.Players[1].position)) / 2;

                newCamX = target.X;
                newCamY = target.Y/2 + 100.0f;
            }
            newCamZ = 900.0f;
        }

        private Vector3 PosAdjust(Vector3 pos)
        {
            // Vector3.Left is (-1,0,0), so this adds (pos.X - camX)·(pos.Z - 240)·0.003 to X. For
            // example, X=600, camX=500 and Z=340 gives 630. At Z=240, X is unchanged.
            return pos - Vector3.Left * (pos.X - game.graphicsEngine.cameraPosition.X) * (pos.Z - 240) * 0.003f;  
        }

        private void DieUpdate()
        {
            newCamX = game.Players[0].position.X;
            newCamY = game.Players[0].position.Y - game.Players[0].position.Z / 2;
            // In die mode the camera comes closer the nearer the player's Z is: 700 below 500, 800
            // below 600, and 900 otherwise.
            if (game.Players[0].position.Z < 500.0f)
                newCamZ = 700.0f;
            else if (game.Players[0].position.Z < 600.0f)
                newCamZ = 800.0f;
            else newCamZ = 900.0f;
        }

        private void ZoomPlayerUpdate()
        {
            newCamZ = 700.0f;
            newCamX = game.Players[0].position.X;
            // With newCamZ fixed at 700, the last term is 80, so Y = playerY + 170 - 0.11·Z.
            newCamY = game.Players[0].position.Y + 250 - game.Players[0].position.Z * 0.11f -  (900 - newCamZ) * 0.4f;
        }

        public void Update()
        {
            // Leaving die mode as soon as player one is no longer shot also puts the global speed
            // back to normal.
            if (mode == "die" && !game.Players[0].shot)
            {
                game.Fields.GlobalSpeed = 1.0f;
                mode = "normal";
            }
            switch (mode)
            {
                case "normal":
                    NormalUpdate();
                    break;
                case "die":
                    DieUpdate();
                    break;
                case "zoom_player":
                    ZoomPlayerUpdate();
                    break;
                default:
                    break;
            }
            if (mode != "zoom_player")
            {
                if (newCamX < 250)
                    newCamX = 250;
                if (newCamX > 12000)
                    newCamX = 12000;
                if (newCamY > 100)
                    newCamY = 100;
                if (newCamY < -40)
                    newCamY = -40;
            }
            // ZoomOffset is added after the clamp, so an offset can push the camera past the
            // clamped range.
            newCamX += ZoomOffset.X;
            newCamY += ZoomOffset.Y;
            newCamZ += ZoomOffset.Z;
            // Each update closes 1/30 of the gap on X, 1/10 on Y and 1/50 on Z. For example, a
            // 300-unit X gap moves the camera 10 units.
            game.graphicsEngine.cameraPosition.X += (newCamX - game.graphicsEngine.cameraPosition.X) / 30;
            game.graphicsEngine.cameraPosition.Y += (newCamY - game.graphicsEngine.cameraPosition.Y) / 10;
            game.graphicsEngine.cameraPosition.Z += (newCamZ - game.graphicsEngine.cameraPosition.Z) / 50;

            // Focus values are actor depth divided by 1000. In single-player mode, Focus2 follows
            // player one's target, and falls back to 10000 when there is no target (-1) or the
            // target is shot.
            game.graphicsEngine.Focus1 = game.actorEngine.Actors[0].position.Z / 1000.0f;
            if (game.TwoPlayer)
                game.graphicsEngine.Focus2 = game.actorEngine.Actors[1].position.Z / 1000.0f;
            else
            {
                int targeted = game.actorEngine.Actors[0].TargetedActor;
                if (targeted != -1 && !game.actorEngine.Actors[targeted].shot)
                    game.graphicsEngine.Focus2 = game.actorEngine.Actors[targeted].position.Z / 1000.0f;
                else
                    game.graphicsEngine.Focus2 = 10000.0f;
            }

        }
    }
}
