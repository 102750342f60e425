/*
 * Runs the tutorial level: it sets scenery and lighting, keeps the respawn point current,
 * sprinkles phaser effects and pops up control hints as the player moves right. Hints, and the
 * Disabled flags that unlock ducking, the temporal field and shooting, are gated by X thresholds.
 * One-shot booleans show each hint once, except the reload hint. DoScenes steps a numbered scene
 * counter: an intro option that can skip to Home, then past X 9174 a slow-motion walk-out and
 * "Tutorial Complete!" before loading Home.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using Fields.AI;

namespace Fields.LevelCode
{
    public class Tutorial : LevelClass
    {
        /// <summary>
        /// One-shot flags for DoTutorial's hints; reload is re-armed when the clip is full again.
        /// </summary>
        bool death, thumb, barrel, target, target1, target2, temporal, duck, temporal2, interact, reload;
        CutScene auto;
        /// <summary>
        /// All start true; they are cleared when the player passes X 950, 2850 and 5340
        /// respectively.
        /// </summary>
        public bool DuckDisabled, TemporalDisabled, ShootDisabled;

        public Tutorial(FieldsGame game) : base(game)
        {
            neededScore = 7000;
            bossName = "Local Commander";
            bossTrigger = 11100;
            death = thumb = barrel = target = target1 = target2 = temporal = temporal2 = duck = interact = reload = false;
            DuckDisabled = TemporalDisabled = ShootDisabled = true;
            game.graphicsEngine.CloudSpeed = 8;
            game.graphicsEngine.BackSpeed = 18;
            game.graphicsEngine.BackBottom = 450;
            game.graphicsEngine.LightDirection = new Vector3(0, 1, 0);
            game.graphicsEngine.LightColor = new Vector3(0.6f, 0.6f, 0.6f);
            game.graphicsEngine.Ambient = 0.3f;
            game.graphicsEngine.GroundColor = new Color(150, 120, 80);
            // The cast throws if the player's current behaviour is not a CutScene; DoScenes uses
            // it to script the final walk.
            auto = (CutScene)game.Players[0].Automation.currentBehaviour;
			music = "heizen_sheizen";
       }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);

            Vector3 pos = game.Players[0].position;
            // The respawn point follows the player only while grounded, alive and above Y -260.
            if (!game.Players[0].airborne && !game.Players[0].shot && pos.Y > -260)
            {
                game.RezPos = pos;
            }

            // Roughly one frame in 120 spawns a phaser trail up to 300 units either side of the
            // player in X, at Y -20 and Z 600, heading +Z.
            int g = game.Random(120);
            if (g == 1)
            {
                //green, fading out!
                Vector3 phaserPos = game.Players[0].position;
                phaserPos.Y = -20;
                phaserPos += Vector3.Left * (game.Random(600) - 300);
                phaserPos.Z = 600;
                game.particleEngine.AddPhaser(phaserPos, 
					phaserPos + Vector3.Backward, new Vector3(0.5f, 1f, 1f));
            }

            // Hints are suspended during cut scenes.
            if (!cutSceneManager.InCutScene) DoTutorial(gameTime);
		}



        protected override void DoScenes(GameTime gameTime)
        {             
            if (sceneUpto == 0)
            {
                // Scene 0 queues the intro choice; scene 1 then waits for it to be skipped
                // (straight to Home) or finished (play resumes at scene 2).
                cutSceneManager.Option("player", 
					"              TUTORIAL               Instructions will pop up on the screen. Learn the controls to escape the enemy's base.");
				sceneUpto++; 
            }
			else if (sceneUpto == 1 && cutSceneManager.Skip)
			{	
				cutSceneManager.Finish();
				game.LoadLevel("Home");
			}
			else if (sceneUpto == 1 && cutSceneManager.Done)
            {
                cutSceneManager.InStory = false;
				cutSceneManager.PauseActors = false;
                cutSceneManager.Finish();
                sceneUpto++;
            } 


            // The sceneUpto < 10 guard makes this run once. It slows time to 0.2, clears the
            // target and parks the cut-scene behaviour at the current position, facing 1.6 rad.
            if (game.Players[0].position.X > 9174 && sceneUpto < 10)
            {
                cutSceneManager.SlowMo(0.2f);
                cutSceneManager.StartCutScene();
                game.Players[0].TargetedActor = -1;
                auto.waypoint1 = game.Players[0].position;
                auto.waypoint2 = auto.waypoint1;
                auto.finalAngle = 1.6f;
                auto.speed = "walk";
                auto.Initialize();
                sceneStartTime = (float)gameTime.TotalGameTime.TotalMilliseconds; 
                sceneUpto = 10;
            }
			if (sceneUpto == 10)
			{
				// Holds scene 10 for 500 ms of game time before showing the completion story.
				if (gameTime.TotalGameTime.TotalMilliseconds>sceneStartTime+500) sceneUpto++;
			}
            if (sceneUpto == 11)
            {
				cutSceneManager.Story("", "Tutorial Complete!");
				sceneUpto++;
			}
			else if (sceneUpto == 12 && cutSceneManager.Done)
			{
                cutSceneManager.Finish();
                game.LoadLevel("Home");
			}
		}    

        private void DoTutorial(GameTime gameTime)
        {
            // Reported on the first death only.
            if (!death && game.Players[0].shot)
            {
                game.graphicsEngine.Messages.AddMessage(null, "You lost a life! In the real world you must", Color.DarkOrange);
                game.graphicsEngine.Messages.AddMessage(null, "have at least 1 life remaining to pass the level.", Color.DarkOrange);
                death = true;

            }
            if (!thumb)
            {
                if (gameTime.TotalGameTime.TotalMilliseconds > 2000)
                {
                    game.graphicsEngine.Messages.AddMessage(game.graphicsEngine.Messages.LeftThumbstick,
                " Run around", Color.DarkOrange);
                    game.graphicsEngine.Messages.AddMessage(game.graphicsEngine.Messages.ButtonA, " Jump", Color.DarkOrange);
                    thumb = true;
                }
            }
			// The thresholds rise along the level: duck at X 950, temporal field at 2850,
			// targeting and firing at 5340, barrels at 5650 and the temporal tactic at 7890.
			if (!duck && game.Players[0].position.X > 950)
            {

                    game.graphicsEngine.Messages.AddMessage(game.graphicsEngine.Messages.ButtonB, " Duck", Color.DarkOrange);
                    game.graphicsEngine.Messages.AddMessage(game.graphicsEngine.Messages.LeftThumbstick, " Roll (while ducking)", Color.DarkOrange);
                    duck = true;
                    DuckDisabled = false;
            }
            if (!temporal && game.Players[0].position.X > 2850)
            {
                game.graphicsEngine.Messages.AddMessage(game.graphicsEngine.Messages.ButtonY, 
					" Temporal field- slows time around you", Color.DarkOrange);
                temporal = true;
                TemporalDisabled = false;
            }
            if (!target && game.Players[0].position.X > 5340)
            {
                game.graphicsEngine.Messages.AddMessage(game.graphicsEngine.Messages.LeftTrigger,
                    " Switch Target (designated by a red ring)", Color.DarkOrange);
                game.graphicsEngine.Messages.AddMessage(game.graphicsEngine.Messages.RightTrigger, " Fire", Color.DarkOrange);
                target = true;
                ShootDisabled = false;
            }
            if (!barrel && game.Players[0].position.X > 5650)
            {
                game.graphicsEngine.Messages.AddMessage(null, "Barrels explode when shot", Color.DarkOrange);
                barrel = true;
            }
            // Shown when fewer than 3 rounds remain and re-armed once RoundsLeft reads 6, so each
            // low clip can show it again.
            if (game.Players[0].RoundsLeft < 3 && !reload)
            {
                game.graphicsEngine.Messages.AddMessage(game.graphicsEngine.Messages.RightShoulder, 
					" Reload", Color.DarkOrange);
                    reload=true;
            }
            if (game.Players[0].RoundsLeft==6) reload = false;
            if (!temporal2 && game.Players[0].position.X > 7890)
            {
                game.graphicsEngine.Messages.AddMessage(game.graphicsEngine.Messages.ButtonY, 
					" Use your temporal field ", Color.DarkOrange);
                game.graphicsEngine.Messages.AddMessage(null, " while you pick off enemies", Color.DarkOrange);
                temporal2 = true;
            }

            // Accuracy is the percentage of shots that hit.
            float accuracy = game.MetaGamePlay.Hits * 100f / (game.MetaGamePlay.ShotsFired + 1);
            if (game.MetaGamePlay.ShotsFired > 40 && accuracy < 40 && !target2)
            {
                game.graphicsEngine.Messages.AddMessage(game.graphicsEngine.Messages.LeftTrigger, 
					" Left trigger targets an enemy", Color.LightCyan);                
                target2 = true;
            }
        }

    }
}
