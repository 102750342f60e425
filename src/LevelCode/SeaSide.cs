/*
 * Scripts the final seaside level. The constructor sets lighting, scoring targets, rain and a
 * shield cube, and marks the first Contraption actor as an explosive, targetable object. Update
 * drops the shield and turns comrades friendly once that contraption is destroyed, moves the
 * player's respawn point through the level, and repeats a hint while the boss keeps costing lives.
 * DoScenes is a numbered state machine on sceneUpto: states 0–3 play the opening story, and a shot
 * on the boss before state 10 jumps to the ending. States 10–17 then tally the score, tell the
 * closing story, fade out and start the credits.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Fields.Actors;
using Fields.Fields;
using Fields.AI;

namespace Fields.LevelCode
{
    public class SeaSide : LevelClass
    {
        RocketBoss boss;
        float timer;
        Contraption trap;
        ShieldCube cube;
        bool resetRezPos;
        CutScene auto;
        Rain rain;
        int bossLifeCount = -1;

        public SeaSide(FieldsGame game)
            : base(game)
        {
            game.graphicsEngine.CloudSpeed = 0;
            game.graphicsEngine.BackSpeed = 8;
            game.graphicsEngine.BackBottom = 750;
            game.graphicsEngine.LightDirection = new Vector3(0.7f, 0.8f, 0.4f);
            game.graphicsEngine.LightColor = new Vector3(0.6f, 0.6f, 0.6f);
            game.graphicsEngine.Ambient = 0.3f;

            // Set up conditions
            neededScore = 5000;
            bossTrigger = 11000;
            bossName = "Emperor Xumala";

            rain = game.particleEngine.AddRain(10000);

            // Picks the first Contraption in the actor list; the loop needs one to exist and
            // indexes past the end of the list otherwise.
            int i = 0;
            do
            {
                trap = game.actorEngine.Actors[i] as Contraption;
                i++;
            }
            while (trap == null);

            trap.Explosive = true;
            trap.Automation.Alignment = "targetable";

            // The perspex cube
            cube = new ShieldCube(150f, new Vector3(1000f, 0f, 350f), game);
            game.Fields.AddShieldCube(cube);

            // The player's automation, used for cut-scenes.
            auto = (CutScene)game.Players[0].Automation.currentBehaviour;

            // Every comrade is flagged as having done its intro.
            foreach (Actor member in game.actorEngine.Actors)
            {
                if (member is Comrade)
                {
                    ((Comrade)member).DoneIntro = true;
                }
            }

            music = "Reverso";
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);

            // The boss is taken to be the last actor in the list, cast to RocketBoss on the first
            // Update.
            if (boss == null)
                boss = (RocketBoss)game.actorEngine.Actors[game.actorEngine.Actors.Count - 1];

            // Destroying the contraption removes the cube and switches every comrade to "support"
            // behaviour with "friendly" alignment. The cube's Dead flag makes this run only once.
            if (trap == null || trap.Dead)
            {
                if (!cube.Dead)
                {
                    cube.Dead = true;

                    foreach (Actor member in game.actorEngine.Actors)
                    {
                        if (member is Comrade)
                        {
                            member.Automation.SetBehaviour("support");
                            member.Automation.Alignment = "friendly";
                        }
                    }
                }
            }

            // Some stuff for making the player rez in certain areas / not rez after the boss
            Vector3 p = game.Players[0].position;
            // Between X 5226 and 5958 the respawn point follows the player while grounded and
            // above Y -200.
            if (p.X > 5226 && p.X < 5958)
            {
                if (!game.Players[0].airborne && p.Y > -200)
                {
                    game.RezPos = p;
                }
            }
            else if (p.X > 5958 && !resetRezPos)
            {
                // Crossing X 5958 clears the respawn point once in single player, while two-player
                // games keep theirs. resetRezPos stops this branch from repeating.
                if (!game.TwoPlayer)
                {
                    game.RezPos = Vector3.Zero;
                }
                resetRezPos = true;
            }
            else if (game.Players[0].position.X > 11100 && game.RezPos != Vector3.Zero)
            {
                // Only reached once resetRezPos is set, and only while RezPos is non-zero; it pins
                // respawning to this fixed spot beyond X 11100.
                game.RezPos = new Vector3(11796, 0, 438);
            }

            if (foundBoss)
            {
                if (bossLifeCount == -1)
                {
                    // If 2 lives are used when the boss is found, this becomes 3. The hint then
                    // appears when LivesUsed reaches 6, and again at 9, 12 and so on.
                    bossLifeCount = game.MetaGamePlay.LivesUsed + 1;
                }
                if (game.MetaGamePlay.LivesUsed == bossLifeCount + 3)
                {
                    game.graphicsEngine.Messages.AddMessage(null, "You need to weaken his invulnerability.", Color.Orange);
                    game.graphicsEngine.Messages.AddMessage(null, "Destroy his stone warriors!", Color.Orange);
                    bossLifeCount += 3;
                }
            }
        }

        protected override void DoScenes(GameTime gameTime)
        {
            if (sceneUpto == 0)
            {
                // State 0 runs once. It starts the music, walks the player to a waypoint, zooms,
                // and fades in at half speed with the actors unpaused.
                game.audioEngine.PlayMusic(music);

                auto.waypoint1 = new Vector3(400f, 0f, 540f);
                auto.waypoint2 = new Vector3(400f, 0f, 540f);
                auto.finalAngle = 1.6f;
                auto.Initialize();

                cutSceneManager.ZoomOnPlayer();
                cutSceneManager.FadeIn();
                cutSceneManager.PauseActors = false;
                cutSceneManager.SlowMo(0.5f);

                sceneUpto++;
            }
            else if (sceneUpto == 1)
            {
                cutSceneManager.StartCutScene();

                cutSceneManager.Story("", "You've almost reached the invading army's emporer. He's on the other side of this outcrop waiting for you.");
                
                sceneUpto++;
            }
            else if (sceneUpto == 2 && cutSceneManager.Done)
            {
                // States 2 and 3 wait for the current story panel to report Done before moving on.
                cutSceneManager.Story("", "The rest of your crew are being held captive just up ahead. Free them and finish this thing for good!");
                sceneUpto++;
            }
            else if (sceneUpto == 3 && cutSceneManager.Done)
            {
                // Ends the opening cut scene and leaves sceneUpto at 4, where no numbered branch
                // fires until the boss is shot.
                cutSceneManager.Finish();
                sceneUpto++;
            }
            // Checked apart from the chain above so that a boss shot can interrupt the opening;
            // setting sceneUpto to 10 makes it fire only once.
            if (Boss.shot && sceneUpto < 10)
            {
                cutSceneManager.StartCutScene();
                cutSceneManager.SlowMo(0.2f);

                game.Players[0].TargetedActor = -1;
                game.Unaimed = false;

                // The player's cut-scene automation walks to the boss's position.
                auto.waypoint1 = Boss.position;
                auto.waypoint2 = auto.waypoint1;
                auto.finalAngle = 1000f;
                auto.Initialize();

                // The timer is in milliseconds of total game time; state 10 waits 2500 of them
                // before the score tally.
                timer = (float)gameTime.TotalGameTime.TotalMilliseconds;
              
                sceneUpto = 10;
            }
            // A separate if, so the wait for state 10 is already checked on the same call that
            // entered it.
            if (sceneUpto == 10)
            {
                if (gameTime.TotalGameTime.TotalMilliseconds > timer + 2500)
                {
                    cutSceneManager.ScoreTally();
                    sceneUpto++;
                }
                
            }            
            else if (sceneUpto == 11 && cutSceneManager.Done)
            {
                rain.MakeRain = false;
                cutSceneManager.Story("", "It's done! You and your crew have shut down an entire army and taken out their emporer!");
                sceneUpto++;
            }
            else if (sceneUpto == 12 && cutSceneManager.Done)
            {
                cutSceneManager.Story("city", "You never actually thought this day would come, but your city is safe once again. And the next army will think twice before messin' with you.");
                sceneUpto++;
            }
            else if (sceneUpto == 13 && cutSceneManager.Done)
            {
                cutSceneManager.Story("blockParty", "It's finally time to get back to the streets where you belong...");
                sceneUpto++;
            }
            else if (sceneUpto == 14 && cutSceneManager.Done)
            {
                cutSceneManager.Story("blockParty", "\n\r\n\r       Final Score.... \n\r" + game.CutSceneManager.FinalScore.ToString("N0"));
                sceneUpto++;
            }   
            else if (sceneUpto == 15 && cutSceneManager.Done)
            {
                // Restarts the timer for the 5000 ms wait after the fade-out.
                timer = (float)gameTime.TotalGameTime.TotalMilliseconds;
                cutSceneManager.FadeOut();
                sceneUpto++;
            }
            else if (sceneUpto == 16)
            {
                if (gameTime.TotalGameTime.TotalMilliseconds > timer + 5000)
                {
                    sceneUpto++;
                }
            }
            else if (sceneUpto == 17)
            {
                // State 17 never advances, so each later call of DoScenes starts the credits and
                // calls Finish again.
                game.MainMenu.StartCredits(true);
                cutSceneManager.Finish();
            }
        }
    }
}
