/*
 * Drives the game through scripted input while an AfterUpdate callback, run after each frame,
 * counts frames, moves actors with Place, adds tracers, rockets and plague straight to the
 * particle engine, and records values at chosen frames for the asserts that follow Play. The frame
 * numbers in each callback must line up with the waits in its script, so changing Start or a wait
 * shifts every timed step. PlayCatchingErrors runs a script on a worker task with standard error
 * redirected, so that anything written there during play can be asserted on.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Fields.Actors;
using Microsoft.Xna.Framework;
using Xunit;

namespace Fields.Tests
{
    /// <summary>
    /// Tests of particles and fields in play: shots, explosions, the time, speed and immune fields,
    /// shield cubes, the plague and level effects.
    /// </summary>
    public class ParticleTests
    {
        /// <summary>
        /// Prefix of every script; its wait and press take three frames, so a step after "wait 100"
        /// lands on frame 104.
        /// </summary>
        const string Start = "wait 2\npress A\n";

        /// <summary>
        /// Counts from zero among actors whose exact runtime type name matches, since nth is
        /// decremented only on a match; subclasses of the named type are not found, and null comes
        /// back when fewer than nth+1 exist.
        /// </summary>
        static Actor Find(TestGame g, string type, int nth)
        {
            foreach (Actor a in g.actorEngine.Actors)
                if (a.GetType().Name == type && nth-- == 0)
                    return a;
            return null;
        }

        static void Place(TestGame g, Actor a, float x, float z)
        {
            a.position = new Vector3(x, 0, z);
            // The height comes from the terrain at the new X and Z, so the actor stands on the
            // ground whatever the relief; the rag doll is reset only after the position is
            // complete.
            a.position.Y = g.terrain.GetFineHeight(a.position);
            a.ragDoll.Reset();
        }

        static Vector3 Centre(Actor a)
        {
            // The bounding sphere's centre is relative to the actor's position, so the two are
            // added to get a world point.
            return a.position + a.boundingSphere.Center;
        }

        static Vector3 Body(Actor a)
        {
            // The first rag doll part serves as the aim point for tracers and targets.
            return a.ragDoll.Parts[0].Position;
        }

        static bool Slowed(TestGame g, Vector3 p)
        {
            // True when the field clock at p runs behind the real frame time; p is a copy, so
            // passing it by ref leaves the caller's vector alone.
            return g.Fields.GetElapsedTime(ref p) < g.Fields.GetRealElapsedTime();
        }

        /// <summary>
        /// Runs the script with standard error caught, so throws on the particle threads show.
        /// </summary>
        static string PlayCatchingErrors(TestGame game, string script)
        {
            // The old writer is restored in finally, so a timeout or a throw from Play still
            // leaves standard error as it was for later tests.
            TextWriter old = Console.Error;
            StringWriter err = new StringWriter();
            Console.SetError(err);
            try
            {
                // Play runs on a worker task so that a hung game fails the assert after 60 s
                // instead of blocking the test run; a throw from Play surfaces from Wait.
                Task run = Task.Run(() => game.Play(script));
                Assert.True(run.Wait(60000), "the game stopped answering");
            }
            finally
            {
                Console.SetError(old);
            }
            return err.ToString();
        }

        [Fact]
        public void PlayerShotDownsAnEnemyAndCountsAHitButNotIntoTheGroundOrAClosedShieldCube()
        {
            TestGame game = new TestGame();
            // hitsBlocked starts at -1 and downedBehindShield at true, so if their frame is never
            // reached the asserts fail rather than pass.
            int f = 0, hitsBlocked = -1;
            bool downedBehindShield = true, groundTracerDead = false;
            float lifeBefore = 0;
            Tracer ground = null;
            Actor player = null, enemy = null;
            game.AfterUpdate = g =>
            {
                f++;
                player = g.Players[0];
                enemy = Find(g, "Enemy", 0);
                if (f == 1)
                    Place(g, enemy, 1000, 350); // inside SeaSide's closed perspex cube
                if (f == 20)
                {
                    // A tracer from the player's body aimed 100 right and 200 down, owned by the
                    // player; by frame 30 it must be dead, having met the ground.
                    ground = g.particleEngine.AddTracer(Body(player), Body(player) + new Vector3(100, -200, 0), Vector3.One, player);
                    player.Target = Body(enemy);
                    player.Action("shoot");
                }
                if (f == 30)
                    groundTracerDead = ground.Dead;
                // The intro runs at half speed: by now an unblocked shot would be well past the enemy.
                if (f == 80)
                {
                    // Still 0 here means the first shot, fired at the enemy inside the cube, never
                    // reached him.
                    hitsBlocked = g.MetaGamePlay.Hits;
                    downedBehindShield = enemy.shot;
                    // Moves the enemy out of the cube so the second shot at frame 85 can reach
                    // him.
                    Place(g, enemy, 700, 450);
                }
                if (f == 85)
                {
                    player.Target = Body(enemy);
                    player.Action("shoot");
                    // An enemy's shot that meets the player hurts but is no hit of the player's.
                    lifeBefore = player.Life;
                    // Owned by the second enemy and aimed from 100 right of the player into his
                    // body; it must lower Life while Hits stays at the single hit from the
                    // player's second shot.
                    g.particleEngine.AddTracer(Body(player) + new Vector3(100, 0, 0), Body(player), Vector3.One, Find(g, "Enemy", 1));
                }
            };
            game.StartIn("SeaSide");
            game.Play(Start + "wait 130\n");

            Assert.True(groundTracerDead);
            Assert.Equal(0, hitsBlocked);
            Assert.False(downedBehindShield);
            Assert.True(enemy.shot);
            Assert.Equal(1, game.MetaGamePlay.Hits);
            Assert.True(player.Life < lifeBefore);
        }

        [Fact]
        public void ShotExplosiveBarrelBlowsUpAndDownsOnlyTheActorsInRange()
        {
            TestGame game = new TestGame();
            int f = 0;
            Actor barrel = null, near = null, far = null;
            game.AfterUpdate = g =>
            {
                f++;
                if (f == 1)
                {
                    barrel = Find(g, "Contraption", 0);
                    near = Find(g, "Enemy", 0);
                    far = Find(g, "Enemy", 1);
                    // Only a barrel on screen explodes.
                    Place(g, barrel, 450, 450);
                    // The near enemy stands 40 units from the barrel and the far one 300, so only
                    // the near one is inside the blast.
                    Place(g, near, 490, 450);
                    Place(g, far, 750, 450);
                }
                if (f == 20)
                {
                    g.Players[0].Target = Centre(barrel);
                    g.Players[0].Action("shoot");
                }
            };
            game.StartIn("SeaSide");
            game.Play(Start + "wait 60\n");

            Assert.True(barrel.Dead);
            Assert.True(near.shot);
            Assert.False(far.shot);
        }

        [Fact]
        public void LeftTriggerFieldSlowsOthersToSevenPercentNotThePlayerAndEndsWhenToggledAfter500MsOrByItself()
        {
            TestGame game = new TestGame();
            Actor fire = null;
            Vector3 home = Vector3.Zero;
            float fireTime = 0, playerTime = 0, step = 0;
            bool[] slowed = new bool[5];
            game.AfterUpdate = g =>
            {
                Actor player = g.Players[0];
                Vector3 c = Centre(player);
                switch (g.Frames)
                {
                    // The field was pulled on at frame 104; the camp fire is moved 200 right of
                    // the player, inside it, and both timers are read.
                    case 108:
                        fire = Find(g, "CampFire", 0);
                        home = fire.position;
                        Place(g, fire, player.position.X + 200, player.position.Z);
                        fireTime = fire.LifeTimer;
                        playerTime = player.LifeTimer;
                        break;
                    case 109:
                        // One frame later each difference is that actor's advance over the frame,
                        // to be compared with the real step: the fire must get 0.07 of it and the
                        // player all of it.
                        fireTime = fire.LifeTimer - fireTime;
                        playerTime = player.LifeTimer - playerTime;
                        step = g.Fields.GetRealElapsedTime();
                        // The fire goes back to where it was, so it stays out of the field for the
                        // rest of the play.
                        fire.position = home;
                        break;
                    // Sampled at the player's centre: the field clock there is slowed while the
                    // field is on even though the player's own timer runs at full speed.
                    case 120: slowed[0] = Slowed(g, c); break;
                    case 200: slowed[1] = Slowed(g, c); break;
                    case 220: slowed[2] = Slowed(g, c); break;
                    // Frame 480 is still inside the field pulled on at 207; by 560 it has ended by
                    // itself with no further pull.
                    case 480: slowed[3] = Slowed(g, c); break;
                    case 560: slowed[4] = Slowed(g, c); break;
                }
            };
            game.StartIn("Night");
            // Pulls at frames 104 (on), 115 (under 500 ms: ignored), 146 (off), 207 (on, left to end).
            game.Play(Start + "wait 100\ntrigger left 1\nwait 1\ntrigger left 0\nwait 10\n" +
                "trigger left 1\nwait 1\ntrigger left 0\nwait 30\ntrigger left 1\nwait 1\ntrigger left 0\nwait 60\n" +
                "trigger left 1\nwait 1\ntrigger left 0\nwait 360\n");

            Assert.Equal(step * 0.07f, fireTime, 3);
            Assert.Equal(step, playerTime, 3);
            Assert.Equal(new[] { true, false, true, true, false }, slowed);
        }

        [Fact]
        public void ShieldCubeBlocksThePlayerWhileClosedAndLetsHimThroughWhenTheCommanderTurnsItOpenToFire()
        {
            TestGame game = new TestGame();
            Actor commander = null, player = null;
            // closedGap starts at float.MaxValue so the first Math.Min takes the real gap.
            float closedGap = float.MaxValue, lowestLife = 100;
            game.AfterUpdate = g =>
            {
                player = g.Players[0];
                if (g.Frames == 4)
                {
                    commander = Find(g, "Commander", 0);
                    // Puts the Commander 800 along X, ahead of the player, who walks toward
                    // positive X from the script's "stick 1 0".
                    Place(g, commander, 800, 536);
                    // No crew introduction pausing the actors.
                    foreach (Actor a in g.actorEngine.Actors)
                        if (a is Comrade)
                            ((Comrade)a).DoneIntro = true;
                }
                // The Commander fires, and so turns his shield, once 5 s have passed.
                if (g.Frames > 150 && g.Frames < 300)
                    closedGap = Math.Min(closedGap, commander.position.X - player.position.X);
                // Kept over every frame, so a beam that hurts the player at any point lowers it.
                lowestLife = Math.Min(lowestLife, player.Life);
            };
            game.StartIn("Home");
            game.Play(Start + "wait 100\nstick 1 0\nwait 420\n");

            // Between frames 150 and 300 the shield is closed, so the player never gets within 140
            // of the Commander; by the end he is within 100.
            Assert.True(closedGap > 140);
            Assert.True(commander.position.X - player.position.X < 100);
            Assert.False(commander.shot);
            // His beam leaves once the shield is open, and meets the player.
            Assert.True(lowestLife < 100);
        }

        [Fact]
        public void ImmuneFieldKeepsRocketBossFromDamageUntilARocketLandingBesideHimDropsIt()
        {
            TestGame game = new TestGame();
            int f = 0;
            Actor boss = null;
            float lifeWhileImmune = 0;
            game.AfterUpdate = g =>
            {
                f++;
                boss = g.levelClass.Boss;
                if (f == 1)
                    Place(g, boss, 800, 450);
                // Tracers owned by the player hit the boss from 40 to his left: the first while
                // the field is up, the second after the rocket has dropped it.
                if (f == 10 || f == 90)
                    g.particleEngine.AddTracer(Body(boss) - new Vector3(40, 0, 0), Body(boss), Vector3.One, g.Players[0]);
                if (f == 20)
                {
                    lifeWhileImmune = boss.Life;
                    // Starts 60 right of the boss and 150 above him, falling straight down to land
                    // beside him.
                    g.particleEngine.AddRocket(boss.position + new Vector3(60, 150, 0), Vector3.Down);
                }
            };
            game.StartIn("SeaSide");
            game.Play(Start + "wait 110\n");

            Assert.Equal(100, lifeWhileImmune);
            Assert.True(boss.Life < 100);
        }

        [Fact]
        public void PlagueSparesADuckingPlayerAndBitesAStandingOne()
        {
            TestGame game = new TestGame();
            float lifeAfterDucking = 0;
            game.AfterUpdate = g =>
            {
                Actor player = g.Players[0];
                // The first plague meets the player while B is held and he ducks, the second after
                // B is released and he stands.
                if (g.Frames == 110 || g.Frames == 230)
                    g.particleEngine.AddPlague(player.position + new Vector3(150, 80, 0));
                // Read before the second plague, so only the first can have lowered it.
                if (g.Frames == 225)
                    lifeAfterDucking = player.Life;
            };
            game.StartIn("Night");
            game.Play(Start + "wait 100\nhold B\nwait 120\nrelease B\nwait 40\n");

            Assert.Equal(100, lifeAfterDucking);
            Assert.True(game.Players[0].Life < 100);
        }

        [Fact]
        public void RedNinjasSpeedFieldDoublesNinjaTimeUntilTheRedNinjaIsShot()
        {
            TestGame game = new TestGame();
            int f = 0;
            float before = 0, fastest = 0, after = 0, last = 0;
            Actor red = null, ninja = null;
            game.AfterUpdate = g =>
            {
                f++;
                red = Find(g, "RedNinja", 0);
                ninja = Find(g, "Ninja", 0);
                // The ninja's timer advance since the previous frame over the real step: 1 at
                // normal speed, 2 in a field that doubles time, for example 0.0333 s of timer over
                // a real step of 0.0167 s.
                float rate = (ninja.LifeTimer - last) / g.Fields.GetRealElapsedTime();
                if (f == 1)
                    Place(g, red, 700, 450);
                if (f == 5)
                    before = rate;
                // Frame 1 is skipped because last is still 0 there, which would make the rate
                // meaningless.
                if (f > 1 && f <= 104)
                    fastest = Math.Max(fastest, rate);
                // Shot while his sword is up, before he reaches the player.
                if (f == 104)
                    g.particleEngine.AddTracer(Body(red) - new Vector3(40, 0, 0), Body(red), Vector3.One, g.Players[0]);
                if (f == 118)
                    after = rate;
                // Kept beside the red ninja, where his field would be.
                Place(g, ninja, red.position.X, red.position.Z + 60);
                last = ninja.LifeTimer;
            };
            game.StartIn("Night");
            game.Play(Start + "wait 120\n");

            Assert.Equal(1, before, 3);
            Assert.Equal(2, fastest, 3);
            Assert.Equal(1, after, 3);
            Assert.True(red.shot);
        }

        [Fact]
        public void GrassRainFireAndFlyingRocksRunWithoutErrorInTheirLevels()
        {
            TestGame game = new TestGame();
            game.AfterUpdate = g =>
            {
                if (g.Frames == 63)
                    g.LoadLevel("SeaSide");
                if (g.Frames == 70)
                    Find(g, "TerraCotta", 0).Action("explode");
                if (g.Frames == 123)
                    g.LoadLevel("Night");
            };
            game.StartIn("Jungle");
            string errors = PlayCatchingErrors(game, Start + "wait 180\n");

            Assert.Equal("", errors);
            // 183 is the 2 + 1 + 180 frames of the script, so every frame ran through both level
            // loads and the explosion.
            Assert.Equal(183, game.Frames);
        }

        /// <summary>
        /// Stands in for a fire blast without calling the base update, only counting its updates
        /// and throwing when asked.
        /// </summary>
        class ThrowingBlast : FireBlast
        {
            public int Updates;
            public bool Throws;

            public ThrowingBlast(FieldsGame game)
                : base(game)
            {
            }

            public override void Update()
            {
                Updates++;
                if (Throws)
                {
                    // Marked dead before throwing, so Updates staying at 1 shows the engine did
                    // not update it again.
                    Dead = true;
                    throw new InvalidOperationException("particle fault");
                }
            }
        }

        [Fact]
        public void ParticleThatThrowsIsReportedAndTheFramesGoOn()
        {
            TestGame game = new TestGame();
            ThrowingBlast thrower = null, counter = null;
            game.AfterUpdate = g =>
            {
                if (g.Frames == 10)
                {
                    thrower = new ThrowingBlast(g);
                    thrower.Throws = true;
                    counter = new ThrowingBlast(g);
                    // Both blasts are added on the same frame and the counter never throws, so it
                    // shows the particles go on after the other's fault.
                    g.particleEngine.AddFireBlast(thrower);
                    g.particleEngine.AddFireBlast(counter);
                }
            };
            game.StartIn("Home");
            string errors = PlayCatchingErrors(game, Start + "wait 40\n");

            Assert.Contains("particle fault", errors);
            Assert.Equal(1, thrower.Updates);
            // Frames 11 to 43 give the counter 33 updates; at least 32 are required.
            Assert.True(counter.Updates >= 32);
        }
    }
}
