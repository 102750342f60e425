/*
 * Drives real levels through TestGame with scripted pad input and checks the AI through a callback
 * run after every update, which places or prods actors on chosen frames and records what it sees;
 * the assertions then run on those records once the script ends. Actors are reached by their index
 * in the actor engine's list, so every test depends on the order in which its level places actors.
 * Every move goes through Place, which sets Y from the terrain so a moved actor stands on the
 * ground.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Xunit;
using Fields.Actors;
using Fields.AI;

namespace Fields.Tests
{
    /// <summary>
    /// Tests of the AI: each behaviour's job through the game's own actors, and Automation's
    /// targeting rules.
    /// </summary>
    public class AiTests
    {
        /// <summary>
        /// Starts the level and runs the script, calling each with the frame of play from 1. Player
        /// one's life is topped up every frame, so being shot at never ends a run early.
        /// </summary>
        static TestGame Play(string level, string script, Action<TestGame, int> each)
        {
            TestGame game = new TestGame();
            int frame = 0;
            // The hook is set before StartIn and Play so it sees every update; frame is
            // incremented before each is called, so the first call gets 1.
            game.AfterUpdate = g =>
            {
                g.Players[0].Life = 100;
                each(g, ++frame);
            };
            game.StartIn(level);
            // Two waiting frames and an A press come ahead of every test's own script, so the
            // frames a test names count from the start of this combined script.
            game.Play("wait 2\npress A\n" + script);
            return game;
        }

        /// <summary>
        /// Index into the actor list as it stands at the call; the tests read it again on each
        /// frame instead of keeping an index across frames.
        /// </summary>
        static Actor A(TestGame g, int index)
        {
            return g.actorEngine.Actors[index];
        }

        /// <summary>
        /// Sets X and Z, then looks up the ground height at that spot (the Y passed to
        /// GetFineHeight is 0 here) so the actor is not left floating or buried.
        /// </summary>
        static void Place(TestGame g, Actor actor, float x, float z)
        {
            actor.position = new Vector3(x, 0, z);
            actor.position.Y = g.terrain.GetFineHeight(actor.position);
        }

        /// <summary>
        /// An actor counts as having fired once its rounds drop below a full magazine; one that
        /// shot and then reloaded back to MaxRounds reads as not fired.
        /// </summary>
        static bool Fired(Actor actor)
        {
            return actor.RoundsLeft < actor.MaxRounds;
        }

        [Fact]
        public void EnemyHoldsGroundTurnsToThePlayerInRangeAndShoots()
        {
            Actor enemy = null;
            // On frame 1 the enemy is moved to (900, 540) and turned to pi/2; it is then left
            // alone for 150 frames.
            TestGame game = Play("Desert", "wait 150\n", (g, f) =>
            {
                enemy = A(g, 1);
                if (f == 1)
                {
                    Place(g, enemy, 900, 540);
                    enemy.rotationY = MathHelper.PiOver2;
                }
            });
            Vector3 toPlayer = game.Players[0].position - enemy.position;
            Assert.Equal(0, enemy.TargetedActor);
            // An exact X match: holding ground means not a single step along X in the whole run.
            Assert.Equal(900, enemy.position.X);
            // Heading is taken as atan2(X, Z), the convention rotationY follows in these tests;
            // WrapAngle brings the difference into -pi..pi, so a heading near plus or minus pi is
            // not read as a full turn off.
            Assert.True(Math.Abs(MathHelper.WrapAngle((float)Math.Atan2(toPlayer.X, toPlayer.Z) - enemy.rotationY)) < 0.1f);
            Assert.True(Fired(enemy));
        }

        [Fact]
        public void PatrolThatSeesThePlayerCallsItsAllyOutOfSightAndTheyShoot()
        {
            float callDistance = 0;
            bool fired = false;
            Play("Jungle", "wait 360\n", (g, f) =>
            {
                Actor near = A(g, 1), far = A(g, 2);
                // Until the far actor gets a target, both are placed again every frame, so neither
                // can close in. The first frame after the call stores the far actor's distance,
                // and after that neither branch runs again.
                if (far.TargetedActor == -1 && callDistance == 0)
                {
                    // Held 150 and 550 units from where the intro leaves the player until the call.
                    Place(g, near, 550, 540);
                    Place(g, far, 950, 540);
                }
                else if (callDistance == 0)
                    callDistance = Vector3.Distance(far.position, g.Players[0].position);
                // Shots come only while ducking between runs and rolls, at random times.
                fired |= Fired(near) || Fired(far);
            });
            // A jungle patrol drops a quiet target beyond 200 units itself, so only the call sets it.
            Assert.True(callDistance > 200);
            // Shots are checked across the whole run, since they come at random times.
            Assert.True(fired);
        }

        [Fact]
        public void CrewFollowThePlayerToAPostInsideTheEdgesAndShootEnemiesFromAFullMagazine()
        {
            Comrade crew = null;
            int rounds = 0;
            bool fired = false;
            TestGame game = Play("Home", "wait 240\n", (g, f) =>
            {
                // Actor 2 on Home is cast to Comrade; a level that placed something else there
                // would throw here.
                crew = (Comrade)A(g, 2);
                if (f == 1)
                {
                    // Skips the crew intro, which pauses play for 2 s.
                    crew.DoneIntro = true;
                    // The round count is taken before any shooting, so a later drop below it must
                    // come from this run.
                    rounds = crew.RoundsLeft;
                    Place(g, crew, 900, 450);
                    // Actor 3 is put 300 units along X from the crew as the enemy to be shot.
                    Place(g, A(g, 3), 1200, 450);
                }
                // After the intro the player steps to the far Z edge, so the first post lies beyond it.
                if (f == 90)
                    g.Players[0].position.Z = 590;
                // A shot counts only while the crew is aimed at actor 3 and holds fewer rounds
                // than at frame 1.
                fired |= crew.TargetedActor == 3 && crew.RoundsLeft < rounds;
                // Runs on every frame, so any count outside 0..MaxRounds fails the test at the
                // frame where it happens.
                Assert.InRange(crew.RoundsLeft, 0, crew.MaxRounds);
            });
            Assert.True(fired);
            // At the end the crew must stand within 160 units of the player it followed.
            Assert.True(Vector3.Distance(crew.position, game.Players[0].position) < 160);
        }

        [Fact]
        public void StatueStandsStillAndTargetsNothing()
        {
            Actor statue = null;
            Play("SeaSide", "wait 150\n", (g, f) =>
            {
                statue = A(g, 8);
                if (f == 1)
                    Place(g, statue, 500, 450);
            });
            Assert.Equal(500, statue.position.X);
            Assert.Equal(450, statue.position.Z);
            // -1 means no target.
            Assert.Equal(-1, statue.TargetedActor);
            Assert.False(Fired(statue));
        }

        [Fact]
        public void WokenWarriorChasesThePlayerAndStrikes()
        {
            Actor warrior = null;
            float nearest = float.MaxValue;
            Play("SeaSide", "wait 200\n", (g, f) =>
            {
                if (f == 1)
                {
                    // The level's last actor gets the animate_warrior action; Find then gives null
                    // if no TerraCotta is targetable yet, and Place would throw, so the action
                    // must take effect on this same frame.
                    A(g, g.actorEngine.Actors.Count - 1).Action("animate_warrior");
                    warrior = g.actorEngine.Actors.Find(a => a is TerraCotta && a.Targetable);
                    Place(g, warrior, 600, 450);
                }
                // The closest approach is kept rather than the final distance, so the check holds
                // wherever the warrior ends up.
                nearest = Math.Min(nearest, Vector3.Distance(warrior.position, g.Players[0].position));
            });
            // The behaviour is read at the end of the run, so the warrior must still be on
            // SwordAttack then.
            Assert.IsType<SwordAttack>(warrior.Automation.currentBehaviour);
            Assert.True(nearest < 100);
            Assert.True(Fired(warrior));
        }

        [Fact]
        public void NinjaBossTakesNoHitWhileLiftingHisSwordAndHisNinjasFleeWhenHeDies()
        {
            Actor ninja = null;
            float startX = 0, lifeBefore = 0, lifeAfter = 0;
            Play("Night", "wait 140\n", (g, f) =>
            {
                Actor boss = A(g, 7);
                if (f == 1)
                {
                    // Far off screen the boss is not invulnerable, but his sword is up.
                    boss.Action("liftsword");
                    // Life is read after the sword goes up and before the tracer is added, so any
                    // hit would show as a drop by frame 20.
                    lifeBefore = boss.Life;
                    Vector3 body = boss.ragDoll.Parts[0].Position;
                    // A tracer owned by player one, from 40 units along -X to the boss's first
                    // rag-doll part.
                    g.particleEngine.AddTracer(body - new Vector3(40, 0, 0), body, Vector3.One, g.Players[0]);
                }
                if (f == 20)
                {
                    // Life is read again before the boss is stopped and killed, so only the
                    // lifted-sword frames are measured.
                    lifeAfter = boss.Life;
                    ninja = A(g, 2);
                    startX = ninja.position.X;
                    boss.Action("stop");
                    // One life left, then the shot action, so this single shot downs the boss.
                    boss.Life = 1;
                    boss.Action("shot");
                }
            });
            Assert.Equal(lifeBefore, lifeAfter);
            Assert.Equal("run", ninja.CurrentAction);
            // Fleeing ninjas face -pi/2 (to 3 decimal places), which is -X under the atan2(X, Z)
            // heading, and by the end are more than 100 units further along -X than at frame 20.
            Assert.Equal(-MathHelper.PiOver2, ninja.rotationY, 3);
            Assert.True(ninja.position.X < startX - 100);
        }

        [Fact]
        public void NinjaMovingInWhoseTargetIsShotAndLostReturns()
        {
            Actor ninja = null;
            float distanceAtShot = 0;
            Play("Night", "wait 200\n", (g, f) =>
            {
                ninja = A(g, 2);
                Actor p = g.Players[0];
                if (f == 1)
                {
                    // 700 units along +X from player one, facing -pi/2, which is toward him.
                    Place(g, ninja, p.position.X + 700, p.position.Z);
                    ninja.rotationY = -MathHelper.PiOver2;
                }
                // Past the 1.5 s gathering the ninja is moving in; then the player goes down and a
                // retarget finds nobody.
                if (f == 100)
                {
                    distanceAtShot = Vector3.Distance(ninja.position, p.position);
                    p.Life = 0;
                    p.Action("shot");
                    // Retargeting right after the player goes down finds no live target, so it
                    // gives -1.
                    ninja.Automation.NextTarget();
                }
            });
            // Having started 700 away, the ninja must have closed in, yet still be more than 100
            // units off, by frame 100.
            Assert.InRange(distanceAtShot, 100, 650);
            Assert.Equal(-1, ninja.TargetedActor);
            // An exact float match: 1.6 rather than pi/2, about +X, which is away from where the
            // player fell.
            Assert.Equal(1.6f, ninja.rotationY);
            Assert.Equal("run", ninja.CurrentAction);
        }

        [Fact]
        public void DesertBossFacesThePlayerAndCallsThePlague()
        {
            Actor boss = null;
            bool called = false;
            Play("Desert", "wait 240\n", (g, f) =>
            {
                boss = A(g, g.actorEngine.Actors.Count - 1);
                if (f == 1)
                    Place(g, boss, 900, 450);
                called |= boss.CurrentAction == "call_plague";
            });
            Assert.Equal(0, boss.TargetedActor);
            Assert.True(called);
            // -1.6 faces about -X, toward the player, who is left at lower X.
            Assert.Equal(-1.6f, boss.rotationY);
        }

        [Fact]
        public void IntroEndsAtTheWaypointFacingExactlyTheFinalAngleThenThePadSteers()
        {
            bool seen = false, ended = false;
            Vector3 endPosition = Vector3.Zero;
            float endRotation = 0;
            TestGame game = Play("Desert", "wait 90\nstick 1 0\nwait 30\n", (g, f) =>
            {
                seen |= g.CutSceneManager.InCutScene;
                // Only the first frame on which the cut scene has ended is recorded; the ended
                // flag keeps later frames from overwriting it.
                if (seen && !ended && !g.CutSceneManager.InCutScene)
                {
                    ended = true;
                    endPosition = g.Players[0].position;
                    endRotation = g.Players[0].rotationY;
                }
            });
            Assert.True(ended);
            // An exact match with 1.6, the intro's final angle, not pi/2.
            Assert.Equal(1.6f, endRotation);
            // Within 10 units of (400, 540) on the ground plane; height is ignored.
            Assert.True(Vector2.Distance(new Vector2(endPosition.X, endPosition.Z), new Vector2(400, 540)) <= 10);
            Assert.True(game.Players[0].position.X > endPosition.X + 50);
            // Then the stick pushed right turns the player to pi/2 (to 3 places) and moves him
            // more than 50 units along +X.
            Assert.Equal(MathHelper.PiOver2, game.Players[0].rotationY, 3);
        }

        [Fact]
        public void TargetingFollowsAlignmentStateRangeFacingAndTime()
        {
            List<int> got = new List<int>();
            float unstarted = 0, started = 0;
            Play("SeaSide", "wait 1\n", (g, f) =>
            {
                Actor p = g.Players[0], crew = A(g, 1), trap = A(g, 3), enemy = A(g, 4), boat = A(g, 5),
                    enemy2 = A(g, 7), statue = A(g, 8);
                Vector3 o = p.position;
                Action<Actor, float> put = (a, dx) => a.position = o + new Vector3(dx, 0, 0);
                Func<Actor, int> next = a => { a.Automation.NextTarget(); return a.TargetedActor; };
                // Actor 2 is sent 3000 units off so it takes no part.
                put(A(g, 2), 3000);
                put(crew, 50);
                put(boat, 60);
                // The boat is made targetable so that only its alignment can keep the player from
                // choosing it.
                boat.Targetable = true;
                put(statue, 70);
                put(enemy, 200);
                put(trap, 300);
                put(enemy2, 3000);
                got.Add(next(p));
                enemy.shot = true;
                got.Add(next(p));
                enemy.shot = false;
                enemy.Dead = true;
                got.Add(next(p));
                enemy.Dead = false;
                // From the enemy at 200, the trap is 100 away, the crew 150 and the player 200; it
                // picks the crew (1), so alignment outweighs distance here.
                got.Add(next(enemy));
                got.Add(next(boat));
                put(enemy, 1100);
                put(trap, 1200);
                // Enemy and trap at 1100 and 1200 from the player are out of reach, so -1.
                got.Add(next(p));

                // Pi/2 faces +X, so the enemy at -150 is behind the player and enemy2 at 400 is
                // ahead.
                p.rotationY = MathHelper.PiOver2;
                put(enemy, -150);
                put(enemy2, 400);
                got.Add(next(p));
                // With true, only actors in front count, which gives enemy2 (7) even though the
                // enemy behind is nearer.
                p.Automation.NextTarget(true);
                got.Add(p.TargetedActor);

                // The crew is moved to 1200, 800 from enemy2 at 400. A slow target is found only
                // once a temporal field starts at the crew's spot, and a plain retarget then picks
                // player one (0).
                put(crew, 1200);
                enemy2.Automation.NextSlowTarget();
                got.Add(enemy2.TargetedActor);
                g.Fields.StartTemporal(crew.position);
                enemy2.Automation.NextSlowTarget();
                got.Add(enemy2.TargetedActor);
                got.Add(next(enemy2));

                // A second Automation built for enemy2: setting flee through it leaves rotationY
                // at 0, while the enemy's own Automation turns it to -pi/2.
                Automation fresh = new Automation(enemy2, g);
                enemy2.rotationY = 0;
                fresh.SetBehaviour("flee");
                unstarted = enemy2.rotationY;
                enemy.rotationY = 0;
                enemy.Automation.SetBehaviour("flee");
                started = enemy.rotationY;
            });
            // Friendly skips friendly, "nuetral" and untargetable; then shot and Dead are skipped for
            // the "targetable" trap; enemy takes the friendly over the nearer trap; "nuetral" targets
            // nothing; out of range; nearest behind, then only in front; slow time only.
            Assert.Equal(new int[] { 4, 3, 3, 1, -1, -1, 4, 7, -1, 1, 0 }, got);
            Assert.Equal(0, unstarted);
            Assert.Equal(-MathHelper.PiOver2, started, 5);
        }
    }
}
