using Microsoft.Xna.Framework;

namespace Fields
{
    /// <summary>
    /// Per-level counts for the score tally: time taken, lives, shots and hits.
    /// </summary>
    public class MetaGamePlay
    {
        public int Timer;
        public int LivesLeft;
        public int LivesUsed;
        public int ShotsFired;
        public int Hits;
        // Kept unrounded, since a frame is not a whole number of milliseconds.
        double time;
        FieldsGame game;

        public MetaGamePlay(FieldsGame game)
        {
            this.game = game;
        }

        public void Reset()
        {
            time = 0;
            Timer = 0;
            LivesLeft = 3;
            LivesUsed = 0;
            ShotsFired = 0;
            Hits = 0;
        }

        public void Update(GameTime gameTime)
        {
            // The tally reads the time of play, which stands still from the boss's fall onwards.
            if (!game.CutSceneManager.InCutScene)
            {
                time += gameTime.ElapsedGameTime.TotalMilliseconds;
                Timer = (int)time;
            }
            // Dying goes on past the last life, but the tally tests for exactly none left.
            if (LivesLeft < 0)
                LivesLeft = 0;
            // CameraControl leaves the death view by itself once player one is up again. With two
            // players its normal view follows player two while player one is down.
            if (!game.TwoPlayer && game.Players[0].shot && game.cameraControl.Mode == "normal")
                game.cameraControl.Mode = "die";
        }
    }
}
