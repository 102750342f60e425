/*
 * Plays whole levels, and the menus around them, through TestGame with scripted button presses,
 * reading both the printed frames and the game's state. ShootBoss skips boss fights by marking the
 * current level's boss shot once that level has been in play for 100 frames. Screens splits the
 * printed output into frames, so an assertion can pick one frame by its number. Several hooks are
 * chained on AfterUpdate with +=, and they run every frame in the order they were added.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Fields.LevelCode;
using Xunit;

namespace Fields.Tests
{
    /// <summary>
    /// Tests of the levels and the screens around play: the tutorial, level endings and the tally,
    /// Try Again, NoPass, pause, how to play and the credits.
    /// </summary>
    public class LevelTests
    {
        static string Repeat(string commands, int times)
        {
            return string.Concat(Enumerable.Repeat(commands, times));
        }

        /// <summary>
        /// The printed frames, each starting with its number.
        /// </summary>
        static string[] Screens(string screen)
        {
            // RemoveEmptyEntries drops the empty piece before the first "frame ", so each entry
            // starts with its frame's number.
            return screen.Split(new string[] { "frame " }, StringSplitOptions.RemoveEmptyEntries);
        }

        /// <summary>
        /// In AfterUpdate: the boss falls once a level is 100 frames old and in play; the level script
        /// reads only Boss.shot, and some bosses die by their own rules, not by Action("shot").
        /// </summary>
        static Action<TestGame> ShootBoss(Action<TestGame> atShot)
        {
            LevelClass level = null;
            int since = 0;
            return g =>
            {
                // A new levelClass object restarts the count, so a restarted level waits its own
                // 100 frames.
                if (g.levelClass != level)
                {
                    level = g.levelClass;
                    since = g.Frames;
                }
                // Fires once for each level object: once the boss's shot is set, this test stays
                // false.
                if (g.Frames - since >= 100 && !g.CutSceneManager.InCutScene && !level.Boss.shot)
                {
                    // atShot runs before the shot is set, so callers see the level as it was at
                    // that moment.
                    atShot(g);
                    g.levelClass.Boss.shot = true;
                }
            };
        }

        [Fact]
        public void BOnTheTutorialsOpeningOptionSkipsToHome()
        {
            TestGame game = new TestGame();
            // A is pressed at frame 3, then the opening option is given 100 frames to appear
            // before B is pressed.
            string screen = game.Play("wait 2\npress A\nwait 100\npress B\nwait 5\n");

            Assert.Contains("text: Skip Tutorial", screen);
            Assert.Equal("Home", game.Level);
            Assert.IsType<Home>(game.levelClass);
        }

        [Fact]
        public void WalkingPastX9174EndsTheTutorialAndLoadsHome()
        {
            TestGame game = new TestGame();
            game.AfterUpdate = g =>
            {
                // Once in play, player one is moved to X 9200 whenever he is behind 9000, which
                // puts him past the end point.
                if (g.Level == "Tutorial" && g.Frames > 110 && !g.CutSceneManager.InCutScene && g.Players[0].position.X < 9000)
                    g.Players[0].position.X = 9200;
            };
            string screen = game.Play(TestGame.StartTutorial + "wait 75\npress A\nwait 5\n");

            Assert.Contains("text: Tutorial Complete!", screen);
            Assert.Equal("Home", game.Level);
            Assert.IsType<Home>(game.levelClass);
        }

        [Fact]
        public void FinishingEachLevelWithItsBossShotTalliesAndLoadsTheNext()
        {
            TestGame game = new TestGame();
            string order = "";
            int score = -1;
            game.AfterUpdate = g =>
            {
                // Runs on the first frame of each new level: the level's name is recorded, and the
                // final score must have risen since the last one, from a start of -1.
                if (!order.EndsWith(g.Level + " "))
                {
                    order += g.Level + " ";
                    Assert.True(g.CutSceneManager.FinalScore > score);
                    score = g.CutSceneManager.FinalScore;
                    // The run ends once SeaSide loads, so its own tally never comes.
                    if (g.Level == "SeaSide")
                        g.Exit();
                }
            };
            game.AfterUpdate += ShootBoss(g => { });
            game.StartIn("Home");
            // 200 A presses, 20 frames apart, are more than enough to pass every tally and story
            // screen.
            string screen = game.Play("wait 2\npress A\n" + Repeat("wait 20\npress A\n", 200));

            Assert.Equal("Home Night Desert Jungle SeaSide ", order);
            Assert.Contains("music/Night", screen);
            Assert.Contains("music/Desert", screen);
            Assert.Contains("Lives Remaining: 50,000 Points", screen);
            Assert.Contains("text: To Continue", screen);
            // A tally starts where a Time Bonus line follows a frame without one, and its time stands still.
            string[] times = Screens(screen).Select(s => s.Split('\n').FirstOrDefault(l => l.StartsWith("text: Time Bonus"))).ToArray();
            int tallies = 0;
            // For example, frames null, X, X, null, Y count two tallies, and both X lines must
            // match exactly.
            for (int i = 1; i < times.Length; i++)
            {
                if (times[i] != null && times[i - 1] == null)
                    tallies++;
                else if (times[i] != null)
                    Assert.Equal(times[i - 1], times[i]);
            }
            // Four tallies: Home, Night, Desert and Jungle are finished, while SeaSide exits on
            // arrival.
            Assert.Equal(4, tallies);
        }

        [Fact]
        public void NoLivesLeftAtTheTallyAsksToTryAgainAndARestartsTheLevelPastItsIntro()
        {
            TestGame game = new TestGame();
            LevelClass first = null;
            game.AfterUpdate = ShootBoss(g =>
            {
                first = g.levelClass;
                // With no lives left at the moment the boss falls, the tally shows the Try Again
                // message instead.
                g.MetaGamePlay.LivesLeft = 0;
            });
            game.StartIn("Home");
            string screen = game.Play("wait 2\npress A\nwait 400\npress A\nwait 5\n");

            // The last time the message appears, so the search for the next frame starts after it.
            int message = screen.LastIndexOf("text: You must finish the level with 1 or more lives to pass!");
            Assert.True(message > 0);
            Assert.DoesNotContain("Lives Remaining", screen);
            // A frame after the message's names the restarted song among the sounds started in it, which
            // may come after a worker thread's cue.
            Assert.Contains(screen.Substring(screen.IndexOf("frame ", message)).Split('\n'), line => line.StartsWith("sounds: ") && line.Substring(8).Split(", ").Contains("music/Home"));
            Assert.Equal("Home", game.Level);
            Assert.NotSame(first, game.levelClass);
            Assert.False(game.levelClass.Boss.shot);
            // The restart gives back 3 lives, clears the boss's shot and returns to play with the
            // normal camera.
            Assert.Equal(3, game.MetaGamePlay.LivesLeft);
            Assert.False(game.CutSceneManager.InCutScene);
            Assert.Equal("normal", game.cameraControl.Mode);
        }

        [Fact]
        public void ATallyBelowTheNeededScoreOpensNoPassWhoseItemsRestartOrLeave()
        {
            TestGame game = new TestGame();
            System.Collections.Generic.List<LevelClass> shot = new System.Collections.Generic.List<LevelClass>();
            bool introAgain = false;
            game.AfterUpdate = g =>
            {
                // An hour and a thousand lives lost: 1,709 points.
                g.MetaGamePlay.Timer = 3600000;
                g.MetaGamePlay.LivesUsed = 1000;
                // Set if, after the first boss shot, a new level object plays a cut scene; Try
                // Again must restart without the intro.
                if (shot.Count == 1 && g.levelClass != shot[0] && g.CutSceneManager.InCutScene)
                    introAgain = true;
            };
            game.AfterUpdate += ShootBoss(g => shot.Add(g.levelClass));
            game.StartIn("Night");
            // B, Start and Back, which leave other menus, do not leave this one.
            string screen = game.Play("wait 2\npress A\nwait 600\npress A\nwait 3\npress B\npress Start\npress Back\npress A\n"
                + "wait 600\npress A\nwait 3\npress DPadDown\npress A\nwait 3\n");

            Assert.Contains("text: You need a higher score to pass the level!", screen);
            Assert.Contains("text: Try Again\ntext: Main Menu\n", screen);
            // One boss shot for each attempt, on two different Night objects.
            Assert.Equal(2, shot.Count);
            Assert.NotSame(shot[0], shot[1]);
            Assert.IsType<Night>(shot[1]);
            Assert.False(introAgain);
            Assert.True(game.MainMenu.InMenu);
            Assert.False(game.NoPassMenu.InMenu);
            Assert.Equal("Menu", game.Level);
            Assert.Contains("text: Start Game", Screens(screen).Last());
        }

        [Fact]
        public void PauseThenResumeGoesBackToPlayAndPauseThenMainMenuGoesToTheTitle()
        {
            TestGame game = new TestGame();
            // Frames with the menu open and the level clock still, and frames of play after it.
            int frozen = 0, played = 0, last = 0;
            game.AfterUpdate = g =>
            {
                // A frame counts as frozen when the pause menu is open and Timer is unchanged
                // since the last frame. It counts as played only after a freeze, outside the
                // title, with the clock moving.
                if (g.InGameMenu.InMenu && g.MetaGamePlay.Timer == last)
                    frozen++;
                else if (frozen > 0 && !g.MainMenu.InMenu && g.MetaGamePlay.Timer > last)
                    played++;
                // The timer is kept after both checks, for comparison on the next frame.
                last = g.MetaGamePlay.Timer;
            };
            string screen = game.Play(TestGame.StartTutorial + "press Start\nwait 5\npress A\nwait 5\n"
                + "press Back\nwait 5\npress DPadDown\npress A\nwait 3\n");

            Assert.Contains("text: Resume\ntext: Main Menu\n", screen);
            Assert.Equal(5 + 6, frozen);
            // Five after Resume, and the frame whose Back opens the menu again.
            Assert.Equal(6, played);
            Assert.True(game.MainMenu.InMenu);
            Assert.False(game.InGameMenu.InMenu);
            Assert.Equal("Menu", game.Level);
            Assert.Contains("text: Start Game", Screens(screen).Last());
        }

        [Fact]
        public void HowToPlayShowsTheControlsOverTheTitleUntilBOrA()
        {
            TestGame game = new TestGame();
            string[] screens = Screens(game.Play("wait 2\npress DPadDown\npress A\nwait 3\npress B\nwait 3\npress A\nwait 3\npress A\nwait 3\n"));

            // A opens the page at frames 4 and 12; B at 8 and A at 16 close it.
            Assert.Contains("text: A - Jump", screens.First(s => s.StartsWith("4\n")));
            Assert.DoesNotContain("text: Start Game", screens.First(s => s.StartsWith("4\n")));
            Assert.Contains("text: Start Game", screens.First(s => s.StartsWith("8\n")));
            Assert.Contains("text: A - Jump", screens.First(s => s.StartsWith("12\n")));
            // Frame 16 is the last printed, since later frames look the same.
            Assert.StartsWith("16\n", screens.Last());
            Assert.Contains("text: Start Game", screens.Last());
            Assert.DoesNotContain("text: A - Jump", screens.Last());
            Assert.True(game.MainMenu.InMenu);
            Assert.Equal("Menu", game.Level);
        }

        [Fact]
        public void AfterSeaSideTheFinalStoryAndCreditsLeadBackToTheTitle()
        {
            TestGame game = new TestGame();
            bool credits = false;
            game.AfterUpdate = ShootBoss(g => { });
            game.AfterUpdate += g =>
            {
                if (g.Level == "Menu")
                    credits = true;
                // The title's Start Game ends the run.
                if (credits && g.Level == "Tutorial")
                    g.Exit();
            };
            game.StartIn("SeaSide");
            string screen = game.Play("wait 2\npress A\n" + Repeat("wait 44\npress A\n", 40));

            int story = screen.IndexOf("It's done!");
            // N0 adds group separators, so a score of 50000 is matched as "50,000".
            int final = screen.IndexOf("Final Score....  " + game.CutSceneManager.FinalScore.ToString("N0"));
            int end = screen.IndexOf("text: The End\ntext: Thanks for playing!");
            int title = screen.LastIndexOf("text: Start Game");
            // The story, the final score, the credits' end and the title must appear in that
            // order.
            Assert.True(story > 0 && final > story && end > final && title > end);
            Assert.Equal("Tutorial", game.Level);
        }

        [Fact]
        public void CreditsEndByThemselvesOnceScrolledPast()
        {
            TestGame game = new TestGame();
            game.AfterUpdate = g =>
            {
                if (g.Frames == 1)
                    g.MainMenu.StartCredits(false);
            };
            // 1101 frames in all: one, then 1000, then 100.
            string[] screens = Screens(game.Play("wait 1\nwait 1000\nwait 100\n"));

            // 720 + 2 lines of 80 at 0.05 per ms: about 1056 frames; a screen prints when it changes.
            Assert.Equal(2, screens.Length);
            Assert.StartsWith("1\n", screens[0]);
            Assert.Contains("text: The End", screens[0]);
            Assert.StartsWith("1101\n", screens[1]);
            Assert.Contains("text: Start Game", screens[1]);
        }

        [Fact]
        public void InFullModeTheTitleListsThreeItems()
        {
            // The trial flag is static and outlives this test, so it is set back to true even if
            // an assert throws.
            Guide.SimulateTrialMode = false;
            try
            {
                string screen = new TestGame().Play("wait 2\n");
                Assert.Contains("text: Start Game\ntext: How To Play\ntext: Back 2 Indie Games\n", screen);
                Assert.DoesNotContain("Unlock Full Game", screen);
            }
            finally
            {
                Guide.SimulateTrialMode = true;
            }
        }

        [Fact]
        public void PastTheBossTriggerTheMeterShowsTheBossAndTheNightIsDark()
        {
            TestGame game = new TestGame();
            bool hiddenAtStart = false;
            float startLight = 0;
            game.AfterUpdate = g =>
            {
                if (g.Level != "Night")
                    return;
                // A start light of 0 marks the first Night frame, which records whether the meter
                // was hidden and how bright the light was.
                if (startLight == 0)
                {
                    hiddenAtStart = !g.graphicsEngine.lifeMeters.Visible;
                    startLight = g.graphicsEngine.LightColor.Length();
                }
                // Player one is held past the boss trigger on every frame.
                g.Players[0].position.X = 11250;
            };
            game.StartIn("Night");
            game.Play("wait 2\npress A\nwait 10\n");

            Assert.True(hiddenAtStart);
            Assert.True(startLight > 0.9f);
            Assert.True(game.graphicsEngine.LightColor.Length() < 0.1f);
            Assert.True(game.graphicsEngine.lifeMeters.Visible);
            Assert.Equal("Ninja Master", game.graphicsEngine.lifeMeters.Name);
            // The meter shows the boss's current life.
            Assert.Equal(game.levelClass.Boss.Life, game.graphicsEngine.lifeMeters.Life);
            Assert.Equal("NinjaBoss", game.levelClass.Boss.GetType().Name);
        }

        [Fact]
        public void TheNextLevelStartsWithItsOwnLightAndNoBossMeterLeftFromTheLast()
        {
            TestGame game = new TestGame();
            bool meterInDesert = true;
            Vector3 desertLight = Vector3.Zero;
            game.AfterUpdate = g =>
            {
                // In Night, player one is moved past the trigger, once in play, so the boss meter
                // is shown there.
                if (g.Level == "Night" && g.Players[0].position.X < 11250 && !g.CutSceneManager.InCutScene)
                    g.Players[0].position.X = 11250;
                // A zero light marks the first Desert frame, and both the meter and the light are
                // read there.
                if (g.Level == "Desert" && desertLight == Vector3.Zero)
                {
                    meterInDesert = g.graphicsEngine.lifeMeters.Visible;
                    desertLight = g.graphicsEngine.LightColor;
                }
            };
            game.AfterUpdate += ShootBoss(g => { });
            game.StartIn("Night");
            game.Play("wait 2\npress A\n" + Repeat("wait 20\npress A\n", 40));

            Assert.False(meterInDesert);
            // An exact match for the Desert's light values.
            Assert.Equal(new Vector3(0.9f, 0.85f, 0.7f), desertLight);
        }

        [Fact]
        public void DesertSendsAWormThatGaveUpUnderPlayerOneEverySixSeconds()
        {
            TestGame game = new TestGame();
            int start = -1, sent = -1;
            game.AfterUpdate = g =>
            {
                // start is the first frame the hook sees; the worm's time counts from there.
                if (start < 0)
                    start = g.Frames;
                foreach (Actor a in g.actorEngine.Actors)
                    if (sent < 0 && a.GetType().Name == "Worm" && a.position.X == g.Players[0].position.X)
                        sent = g.Frames - start;
            };
            game.StartIn("Desert");
            game.Play("wait 2\npress A\nwait 380\n");

            // 6000 ms is 360 frames of play.
            Assert.InRange(sent, 359, 361);
        }
    }
}
