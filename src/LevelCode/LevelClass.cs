using Microsoft.Xna.Framework;
using Fields.AI;

namespace Fields.LevelCode
{
    /// <summary>
    /// Base of the level scripts: the boss meter, the needed score, and the standard intro and boss
    /// ending.
    /// </summary>
    public class LevelClass
    {
        protected FieldsGame game;
        protected CutSceneManager cutSceneManager;
        protected int sceneUpto;
        protected float sceneStartTime;
        protected float dt;
        public int neededScore;
        protected string bossName;
        protected float bossTrigger;
        protected string music;
        protected bool foundBoss;
        public Actor Boss;
        /// <summary>
        /// Loaded after the boss ending of the standard script.
        /// </summary>
        protected string nextLevel;
        int startScore;

        public LevelClass(FieldsGame game)
        {
            this.game = game;
            cutSceneManager = game.CutSceneManager;
            Boss = game.actorEngine.Actors[game.actorEngine.Actors.Count - 1];
            game.graphicsEngine.lifeMeters.Visible = false;
            startScore = cutSceneManager.FinalScore;
        }

        public virtual void Update(GameTime gameTime)
        {
            dt = (float)gameTime.ElapsedGameTime.TotalMilliseconds;

            // ScoreTally adds the whole tally to FinalScore at once; Done after that is the A
            // that closes the shown tally, the moment the level would go on.
            if (cutSceneManager.Done && cutSceneManager.FinalScore > startScore)
            {
                int gained = cutSceneManager.FinalScore - startScore;
                startScore = cutSceneManager.FinalScore;
                if (gained < neededScore)
                {
                    cutSceneManager.Finish();
                    game.NoPassMenu.Start();
                    return;
                }
            }

            // Before the scenes, which may load the next level, so this level's meter is not shown
            // over it.
            if (game.Players[0].position.X > bossTrigger)
                foundBoss = true;
            if (foundBoss)
            {
                game.graphicsEngine.lifeMeters.Visible = true;
                game.graphicsEngine.lifeMeters.Name = bossName;
                game.graphicsEngine.lifeMeters.Life = Boss.Life;
            }

            DoScenes(gameTime);
        }

        /// <summary>
        /// Steps 0 and 1 walk the player in, 2 to 9 are play, 10 to 12 the boss ending.
        /// </summary>
        protected virtual void DoScenes(GameTime gameTime)
        {
            CutScene auto = (CutScene)game.Players[0].Automation.currentBehaviour;
            double now = gameTime.TotalGameTime.TotalMilliseconds;
            if (sceneUpto == 0)
            {
                cutSceneManager.StartCutScene();
                auto.waypoint1 = new Vector3(400f, 0, 540);
                auto.waypoint2 = auto.waypoint1;
                auto.finalAngle = 1.6f;
                auto.Initialize();
                cutSceneManager.ZoomOnPlayer();
                cutSceneManager.FadeIn();
                cutSceneManager.PauseActors = false;
                auto.speed = "run";
                sceneUpto++;
            }
            else if (sceneUpto == 1 && game.Players[0].rotationY == 1.6f)
            {
                cutSceneManager.Finish();
                game.audioEngine.PlayMusic(music);
                sceneUpto++;
            }

            if (Boss.shot && sceneUpto < 10)
            {
                cutSceneManager.StartCutScene();
                cutSceneManager.SlowMo(0.4f);
                game.Players[0].TargetedActor = -1;
                auto.waypoint1 = Boss.position;
                auto.waypoint2 = auto.waypoint1;
                auto.finalAngle = 1000f;
                auto.speed = "run";
                auto.Initialize();
                sceneStartTime = (float)now;
                sceneUpto = 10;
            }
            else if (sceneUpto == 10 && now > sceneStartTime + 2500)
            {
                cutSceneManager.ScoreTally();
                sceneUpto++;
            }
            else if (sceneUpto == 11 && cutSceneManager.Done)
            {
                sceneStartTime = (float)now;
                cutSceneManager.FadeOut();
                sceneUpto++;
            }
            else if (sceneUpto == 12 && now > sceneStartTime + 5000)
            {
                game.LoadLevel(nextLevel);
                cutSceneManager.Finish();
            }
        }

        public virtual void DrawMain()
        {
        }

        /// <summary>
        /// For "Try Again": steps 4 to 9 are idle in every level, and the skipped intro is what
        /// would have started the music.
        /// </summary>
        public void SkipIntro()
        {
            sceneUpto = 4;
            game.audioEngine.PlayMusic(music);
        }
    }
}
