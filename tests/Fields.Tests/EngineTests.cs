/*
 * Runs the whole game through TestGame with scripted input, then asserts on what it printed or on
 * the state it left behind. Each test hooks AfterUpdate to move actors, force deaths or sample
 * values on fixed frame numbers. These hooks rely on the tutorial opening having reached play by
 * those frames. The last test runs the game's Program.Run through reflection, with console input
 * and output swapped for strings.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Media;
using Xunit;

namespace Fields.Tests
{
    /// <summary>
    /// Tests of the engines as the game runs them: drawing, sound, actors, hits, the tally counts,
    /// and ExceptionGame.
    /// </summary>
    public class EngineTests
    {

        [Fact]
        public void GameplayFrameShowsLifeBarMessagesCutSceneTextAndTheBossMeterOnceTheBossIsFound()
        {
            TestGame game = new TestGame();
            game.AfterUpdate = g =>
            {
                // Puts player one past the Tutorial's boss trigger (X 11100).
                if (g.Frames == 230)
                {
                    Actor p = g.Players[0];
                    p.position.X = 11200;
                    p.position.Y = g.terrain.GetFineHeight(p.position);
                }
            };
            string screen = game.Play(TestGame.StartTutorial + "wait 30\nwait 70\nwait 60\n");
            // Splits at the last printed frame: the tutorial text and life bar must show before
            // it, and the boss meter and name in it.
            int last = screen.LastIndexOf("frame ");
            string before = screen.Substring(0, last), after = screen.Substring(last);

            Assert.Contains("TUTORIAL ", before);
            Assert.Contains("image: textures/lifebar/4", before);
            Assert.Contains("text:  Run around", before);
            Assert.DoesNotContain("text: Local Commander", before);
            Assert.Contains("image: Textures/LifeMeter", after);
            Assert.Contains("text: Local Commander", after);
        }

        [Fact]
        public void ShotCueAndTheLevelSongPlayTheSongOnlyAfterTheIntro()
        {
            TestGame game = new TestGame();
            // Stays null until the first frame on which a song is playing, then holds whether a
            // cut scene was on at that moment; Assert.False on a bool? also fails on null, so a
            // song that never starts fails the test.
            bool? songInIntro = null;
            game.AfterUpdate = g =>
            {
                if (songInIntro == null && MediaPlayer.State == MediaState.Playing)
                    songInIntro = g.CutSceneManager.InCutScene;
            };
            game.StartIn("Home");
            // The script waits out the intro, then pulls the right trigger once near the end.
            string screen = game.Play("wait 2\npress A\nwait 120\ntrigger right 1\nwait 2\n");

            // Picks out the "sounds: " lines Screen prints after the frames in which cues started.
            string[] sounds = screen.Split('\n').Where(l => l.StartsWith("sounds: ")).ToArray();
            Assert.Contains(sounds, l => l.Contains("music/Home"));
            // The shot is the last thing the script does, so its cue lands in the final sounds
            // line.
            Assert.Contains("shot1", sounds.Last());
            Assert.False(songInIntro);
        }

        [Fact]
        public void EachLevelPlacesItsActorsFromItsDataWithPlayerOneFirstAndTheBossLast()
        {
            TestGame game = new TestGame();
            string[] levels = { "Tutorial", "Night", "Desert", "Jungle", "SeaSide", "Home" };
            Actor patrol = null;
            float patrolX = 0;
            game.AfterUpdate = g =>
            {
                // The whole check runs once, on frame 5.
                if (g.Frames != 5)
                    return;
                foreach (string level in levels)
                {
                    // The Tutorial is already loaded (and paused in its opening story); no crew is
                    // carried into the others, so each list starts with the level's data alone.
                    if (level != g.Level)
                    {
                        g.actorEngine.Actors.Clear();
                        g.LoadLevel(level);
                    }
                    // The level's actors.xml is read from the test output folder. Each
                    // LevelActor's Class, X and Z must match the actor at the same index, so
                    // placement keeps the file's order.
                    XElement[] data = XDocument.Load(Path.Combine(AppContext.BaseDirectory, "Content/Levels", level, "actors.xml"))
                        .Root.Elements("LevelActor").ToArray();
                    List<Actor> actors = g.actorEngine.Actors;
                    // Levels may add actors of their own (the Jungle's trees) after the placed ones.
                    Assert.InRange(actors.Count, data.Length, 100);
                    for (int i = 0; i < data.Length; i++)
                    {
                        Assert.Equal((string)data[i].Attribute("Class"), actors[i].GetType().Name);
                        Assert.Equal((float)data[i].Attribute("X"), actors[i].position.X);
                        Assert.Equal((float)data[i].Attribute("Z"), actors[i].position.Z);
                    }
                    // Players holds exactly actor 0, which controller 0 drives. The boss is the
                    // last actor placed from the data, not the last in the list.
                    Assert.Equal(new[] { actors[0] }, g.Players);
                    Assert.Same(actors[0], g.Controllers[0].Player);
                    Assert.Same(actors[data.Length - 1], g.levelClass.Boss);
                }
                // Actors stand on the fine height, which blends into the next cell all across a cell.
                byte[,] map = g.terrain.map;
                // Raises the cell next along X by 40 and probes a quarter of the way into cell
                // (1000, 60), with 6 units to a cell: X 6001.5, Z 360. A height of 100 at cell
                // 1000 gives (100 + 10) * 1.3 - 338 = -195, checked to 3 places.
                map[1001, 60] = (byte)(map[1000, 60] + 40);
                Assert.Equal(MathHelper.Lerp(map[1000, 60], map[1001, 60], 0.25f) * 1.3f - 338,
                    g.terrain.GetFineHeight(new Vector3(1000.25f * 6, 0, 360)), 3);
                // Puts the cell back so the edit does not change the rest of the run.
                map[1001, 60] = map[1000, 60];
                // The first actor on the Patrol behaviour in the last level loaded; its X is
                // compared after 60 more frames.
                patrol = g.actorEngine.Actors.First(a => a.Automation.currentBehaviour is AI.Patrol);
                patrolX = patrol.position.X;
            };
            game.Play("wait 2\npress A\nwait 60\n");

            // The patrol walks: the actor engine updates and moves it.
            Assert.NotEqual(patrolX, patrol.position.X);
        }

        [Fact]
        public void AShotThatHitsAnEnemyDownsItAndCountsTheShotAndTheHit()
        {
            TestGame game = new TestGame();
            Actor enemy = null;
            game.AfterUpdate = g =>
            {
                // On frame 122 actor 3 is moved 300 units along +X from player one, onto the
                // ground, after the stick has turned him that way.
                if (g.Frames == 122)
                {
                    Actor p = g.Players[0];
                    enemy = g.actorEngine.Actors[3];
                    enemy.position = p.position + new Vector3(300, 0, 0);
                    enemy.position.Y = g.terrain.GetFineHeight(enemy.position);
                }
            };
            game.Play(TestGame.StartTutorial + "stick 1 0\nwait 5\nstick 0 0\nwait 5\n"
                + "trigger right 1\nwait 20\ntrigger right 0\nwait 2\ntrigger right 1\nwait 20\n");

            // Two pulls of the trigger, two shots; the enemy goes down at the first or the second.
            Assert.True(enemy.shot);
            // Exactly two shots: the trigger is released for 2 frames between the pulls, so
            // holding it does not fire again.
            Assert.Equal(2, game.MetaGamePlay.ShotsFired);
            Assert.InRange(game.MetaGamePlay.Hits, 1, 2);
        }

        [Fact]
        public void StickWhileDuckingRollsThePlayerThatWayOnceUntilTheyStandUp()
        {
            TestGame game = new TestGame();
            List<string> actions = new List<string>();
            float startX = 0, rollEndX = 0;
            game.AfterUpdate = g =>
            {
                // Before a level loads there is no player, so the hook returns at once.
                if (g.Players.Count == 0)
                    return;
                Actor p = g.Players[0];
                // Only changes of action are recorded, so a held action appears once.
                if (actions.Count == 0 || actions[actions.Count - 1] != p.CurrentAction)
                    actions.Add(p.CurrentAction);
                // Holds the last position while ducking before any roll, and the roll's last
                // position, so their difference is the length of the roll.
                if (p.CurrentAction == "duck" && !actions.Contains("roll"))
                    startX = p.position.X;
                if (p.CurrentAction == "roll")
                    rollEndX = p.position.X;
            };
            game.Play(TestGame.StartTutorial + "hold B\nwait 5\nstick 1 0\nwait 40\nstick 0 0\nwait 2\nstick 1 0\nwait 40\n");

            // Counting from the first duck the list is exactly duck, roll, duck. B stays held, so
            // the second push of the stick, after it was let go, starts no new roll.
            Assert.Equal(new[] { "duck", "roll", "duck" }, actions.SkipWhile(a => a != "duck"));
            Assert.True(rollEndX > startX + 50);
            Assert.Equal("duck", game.Players[0].CurrentAction);
        }

        [Fact]
        public void MetaGamePlayCountsLevelTimeAndLivesUsedAndLeftNeverBelowZero()
        {
            TestGame game = new TestGame();
            // Starting killed at -100 lets the 20-frame spacing pass on the first check, so only
            // the frame-120 limit holds off the first death.
            int played = 0, killed = -100, deaths = 0, timerError = 0;
            game.AfterUpdate = g =>
            {
                // Time counts in play, not in the tutorial's opening option or other cut scenes.
                if (g.Level == "Tutorial" && !g.CutSceneManager.InCutScene)
                    played++;
                // Timer counts milliseconds, so 60 frames of play should read 1000. The largest
                // gap seen is kept and must stay at 17 or less, about one frame.
                timerError = Math.Max(timerError, Math.Abs(g.MetaGamePlay.Timer - (int)(played * 1000.0 / 60)));
                // Player one is shot every 20 frames from frame 120, and Start brings him back.
                Actor p = g.Players.Count > 0 ? g.Players[0] : null;
                // At most four deaths, at least 20 frames apart, none before frame 120, and each
                // only while he is up.
                if (p != null && !p.shot && deaths < 4 && g.Frames >= killed + 20 && g.Frames >= 120)
                {
                    p.Life = 0;
                    p.Action("shot");
                    deaths++;
                    killed = g.Frames;
                }
            };
            // Four rounds of 19 waiting frames and a Start press, one for each death.
            game.Play(TestGame.StartTutorial + string.Concat(Enumerable.Repeat("wait 19\npress Start\n", 4)));

            Assert.Equal(4, deaths);
            Assert.Equal(4, game.MetaGamePlay.LivesUsed);
            // Four deaths leave LivesLeft at 0 and no lower.
            Assert.Equal(0, game.MetaGamePlay.LivesLeft);
            Assert.InRange(timerError, 0, 17);
        }

        [Fact]
        public void PlayerOneShotTurnsTheCameraToDieInAOnePlayerGameOnly()
        {
            // With two players, the normal camera follows player two while player one is down.
            TestGame game = new TestGame();
            List<string> modes = new List<string>();
            game.AfterUpdate = g =>
            {
                // Player one is downed at frame 120 with one player, and at 140 after the second
                // Start, on pad 1, adds player two. The camera mode is read on the frame after
                // each death.
                if (g.Frames == 120 || g.Frames == 140)
                {
                    g.Players[0].Life = 0;
                    g.Players[0].Action("shot");
                }
                else if (g.Frames == 121 || g.Frames == 141)
                    modes.Add(g.cameraControl.Mode);
            };
            game.Play(TestGame.StartTutorial + "wait 15\npress Start\npress Start 1\nwait 10\n");

            Assert.Equal(new[] { "die", "normal" }, modes);
            Assert.True(game.TwoPlayer);
        }

        [Fact]
        public void CallReachesOnlyActorsOfTheGivenAlignmentWithinTheRadius()
        {
            TestGame game = new TestGame();
            int[] targets = null;
            game.AfterUpdate = g =>
            {
                if (g.Frames != 120)
                    return;
                List<Actor> a = g.actorEngine.Actors;
                // The call goes out from (7000, 0, 400) with radius 500, so actor 1 is 100 away,
                // actor 2 is 600 away and actor 3 is 100 away.
                Vector3 origin = new Vector3(7000, 0, 400);
                // Enemies 1 (near), 2 (far) and 3 (near, but friendly) all patrol, so each would take a call.
                float[] xs = { 7100, 7600, 6900 };
                for (int i = 1; i < 4; i++)
                {
                    a[i].position = new Vector3(xs[i - 1], 0, 400);
                    a[i].Automation.SetBehaviour("patrol");
                    // Targets are cleared first, so only the call can set them.
                    a[i].TargetedActor = -1;
                }
                a[3].Automation.Alignment = "friendly";
                g.actorEngine.BroadcastEvent("call", "0", "enemy", origin, 500);
                targets = new[] { a[1].TargetedActor, a[2].TargetedActor, a[3].TargetedActor };
            };
            game.Play(TestGame.StartTutorial + "wait 10\n");

            // Only the near enemy answers, taking the "0" given in the call as its target.
            Assert.Equal(new[] { 0, -1, -1 }, targets);
        }

        [Fact]
        public void ClearDeadKeepsEveryTargetOnTheSameActorAndClearsTargetsOfTheRemoved()
        {
            TestGame game = new TestGame();
            Dictionary<Actor, Actor> targetOf = new Dictionary<Actor, Actor>();
            Actor removed = null;
            int countBefore = 0;
            Dictionary<Actor, int> after = null;
            game.AfterUpdate = g =>
            {
                List<Actor> a = g.actorEngine.Actors;
                if (g.Frames == 120)
                {
                    // Tutorial: 0 player, 1-3 enemies with their AI off so nothing retargets
                    // by itself, 4-5 props without AI.
                    for (int i = 1; i < 4; i++)
                        a[i].Automation.currentBehaviour = null;
                    // Two Contraptions are added at 6 and 7, after the props.
                    g.actorEngine.AddActor("Contraption", new Vector3(5700, -179, 300));
                    g.actorEngine.AddActor("Contraption", new Vector3(5750, -179, 500));
                    // Targets for actors 1 to 5 are 4, 3, 2, 2, 4, and actor 3 is marked Dead.
                    // Once it is gone, actor 1 must point at index 3 (old 4), actor 2 at -1, actor
                    // 4 at 2, and actor 5 at 3.
                    int[] target = { -1, 4, 3, 2, 2, 4 };
                    for (int i = 1; i < 6; i++)
                    {
                        a[i].TargetedActor = target[i];
                        targetOf[a[i]] = a[target[i]];
                    }
                    removed = a[3];
                    removed.Dead = true;
                    countBefore = a.Count;
                }
                else if (g.Frames == 121)
                    after = targetOf.Keys.Where(k => k != removed).ToDictionary(k => k, k => k.TargetedActor);
            };
            game.Play(TestGame.StartTutorial + "wait 10\n");

            List<Actor> actors = game.actorEngine.Actors;
            Assert.Equal(countBefore - 1, actors.Count);
            Assert.DoesNotContain(removed, actors);
            foreach (KeyValuePair<Actor, int> pair in after)
            {
                Actor target = targetOf[pair.Key];
                // Each remaining actor must aim at the new index of its old target, or at -1 if
                // that target was removed.
                Assert.Equal(target == removed ? -1 : actors.IndexOf(target), pair.Value);
            }
        }

        [Fact]
        public void CollideSkipsTheIgnoredActorAndReturnsTheFirstHit()
        {
            TestGame game = new TestGame();
            Actor first = null, second = null, hit = null, hitIgnoring = null, miss = null;
            game.AfterUpdate = g =>
            {
                if (g.Frames != 120)
                    return;
                first = g.actorEngine.AddActor("Contraption", new Vector3(5700, -179, 300));
                // Both stand on the same spot, so a ray that meets one meets both. The hit goes to
                // the one added first, and to the second when the first is ignored.
                second = g.actorEngine.AddActor("Contraption", first.position);
                // Not targetable still collides: shots thud on scenery.
                first.Targetable = false;
                Vector3 probe = first.position + first.boundingSphere.Center;
                hit = g.actorEngine.Collide(probe, Vector3.Left, null, 0);
                hitIgnoring = g.actorEngine.Collide(probe, Vector3.Left, first, 0);
                // The same ray, shifted 500 along Z, passes both and gives null.
                miss = g.actorEngine.Collide(probe + new Vector3(0, 0, 500), Vector3.Left, null, 0);
            };
            game.Play(TestGame.StartTutorial + "wait 10\n");

            Assert.Same(first, hit);
            Assert.Same(second, hitIgnoring);
            Assert.Null(miss);
            // Collide only reports a hit; it downs neither actor.
            Assert.False(first.shot || second.shot);
        }

        /// <summary>
        /// A Game whose every Update throws, used to drive Program.Run into its failure screen.
        /// </summary>
        public class ThrowingGame : Game
        {
            public ThrowingGame()
            {
                // XNA's GraphicsDeviceManager registers itself with the game it is given, so the
                // instance need not be kept.
                new GraphicsDeviceManager(this);
            }

            protected override void Update(GameTime gameTime)
            {
                throw new InvalidOperationException("broken in update");
            }
        }

        [Fact]
        public void ProgramShowsTheExceptionOfAFailedGameUntilBackOrTheEndOfInput()
        {
            // Program is internal to the game, so only reflection reaches Run<T>.
            MethodInfo run = typeof(FieldsGame).Assembly.GetType("Fields.Program")
                .GetMethod("Run").MakeGenericMethod(typeof(ThrowingGame));
            // Two runs: one presses Back partway through the input, the other does not.
            foreach (string rest in new[] { "wait 5\npress Back\nwait 5\n", "wait 5\n" })
            {
                StringReader input = new StringReader("wait 1\n" + rest);
                TextReader oldIn = Console.In;
                TextWriter oldOut = Console.Out;
                StringWriter screen = new StringWriter();
                Console.SetIn(input);
                Console.SetOut(screen);
                // Console input and output are restored even if Run throws, since both are
                // process-wide.
                try
                {
                    run.Invoke(null, null);
                }
                finally
                {
                    Console.SetIn(oldIn);
                    Console.SetOut(oldOut);
                }
                Assert.Contains("text: broken in update", screen.ToString());
                // Back ends it there; otherwise it runs to the end of input.
                Assert.Equal(rest.Contains("Back") ? "wait 5" : null, input.ReadLine());
            }
        }
    }
}
