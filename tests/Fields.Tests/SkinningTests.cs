/*
 * Checks skinned animation on a second "Player" actor added 100 units beside the first, once the
 * Tutorial's opening story has stopped pausing actors; a start action is applied on the frame it
 * appears and a check runs on each later frame. Moves judges a bone by whether its skin matrix
 * carries a point 10 units up by more than 0.1, so an identity skin reads as unmoved, as does a
 * pure shift of 0.05.
 */
using System;
using Microsoft.Xna.Framework;
using Xunit;

namespace Fields.Tests
{
    /// <summary>
    /// Tests of skinned animation through the game's actors: the roll, getting up, and the run
    /// clips.
    /// </summary>
    public class SkinningTests
    {
        static readonly Vector3 Head = new Vector3(0, 10, 0);

        /// <summary>Whether the skin transform moves a vertex at head height out of its bind place.</summary>
        static bool Moves(Matrix skin)
        {
            return Vector3.Distance(Vector3.Transform(Head, skin), Head) > 0.1f;
        }

        /// <summary>Plays the Tutorial with a player clone placed beside player one.</summary>
        static Actor PlayWithClone(Action<Actor> start, Action<TestGame, Actor> frame, int frames)
        {
            Actor actor = null;
            bool story = false;
            TestGame game = new TestGame();
            game.AfterUpdate = g =>
            {
                // Actors run after the opening story, which pauses them.
                story |= g.CutSceneManager.PauseActors;
                if (!story || g.CutSceneManager.PauseActors)
                    return;
                if (actor == null)
                {
                    actor = g.actorEngine.AddActor("Player", g.actorEngine.Actors[0].position + new Vector3(100, 0, 0));
                    start(actor);
                }
                else
                    frame(g, actor);
            };
            // The wait counts from the start of play, so the clone gets fewer frames than given,
            // less the story's length.
            game.Play(TestGame.StartTutorial + "wait " + frames + "\n");
            return actor;
        }

        [Fact]
        public void RollTipsTorsoAndHipsThenEndsDuckingTurnedRoundInTheBindPose()
        {
            int tipped = 0;
            Actor actor = PlayWithClone(a =>
            {
                // A roll facing Pi must leave the actor's rotationY at Pi when it ends.
                a.RollDirection = MathHelper.Pi;
                a.Action("roll");
            }, (g, a) =>
            {
                Matrix[] skin = a.animationPlayer.GetSkinTransforms();
                // Counts roll frames where the skins of bones 2, 3 and 4 all move at once; more
                // than 20 are needed.
                if (a.CurrentAction == "roll" && Moves(skin[2]) && Moves(skin[3]) && Moves(skin[4]))
                    tipped++;
            }, 60);

            Assert.True(tipped > 20, "tipped in " + tipped + " frames");
            Assert.Equal("duck", actor.CurrentAction);
            Assert.Equal(MathHelper.Pi, actor.rotationY, 3);
            Matrix[] after = actor.animationPlayer.GetSkinTransforms();
            // Every bone must end within 0.1 of its bind place, with no manipulation left.
            for (int bone = 0; bone < after.Length; bone++)
                Assert.False(Moves(after[bone]), "bone " + bone + " still manipulated");
        }

        [Fact]
        public void KnockedDownActorGetsUpThroughTheStandClipAndStopsAfter900ms()
        {
            int standing = 0;
            Actor actor = PlayWithClone(a =>
            {
                // Knocked sideways onto the ground.
                a.ragDoll.Reset();
                // With Relax set, the first three parts are pushed right with force 100, knocking
                // the doll sideways.
                a.ragDoll.Relax = true;
                for (int i = 0; i < 3; i++)
                    a.ragDoll.Parts[i].AddForce(Vector3.Right, 100);
            }, (g, a) =>
            {
                // While the doll falls, each limb stays its own length from the root.
                for (int i = 1; i < 3 && a.ragDoll.Relax; i++)
                {
                    Part limb = a.ragDoll.Parts[i];
                    Assert.InRange(Vector3.Distance(limb.Position, a.ragDoll.Parts[0].Position), limb.Length - 0.01f, limb.Length + 0.01f);
                }
                if (a.CurrentAction == "stand")
                {
                    Assert.Equal("Stand", a.animationPlayer.CurrentClip.Name);
                    standing++;
                }
            }, 240);

            // Stand frames become milliseconds at 60 frames a second with integer division: 54
            // frames give 900 and 60 give 1000.
            Assert.InRange(standing * 1000 / 60, 900, 1000);
            Assert.Equal("stop", actor.CurrentAction);
            Assert.Equal("Idle", actor.animationPlayer.CurrentClip.Name);
            Assert.False(actor.ragDoll.Relax);
        }

        [Fact]
        public void RunClipKeepsItsTimeAcrossTheRun2SwitchLoopsAndFollowsItsKeyframes()
        {
            int frames = 0, wraps = 0;
            double last = -1;
            PlayWithClone(a =>
            {
                a.rotationY = MathHelper.PiOver2;
                a.Action("run");
            }, (g, a) =>
            {
                // Unaimed with no target: AimGun turns Run into Run2 each frame, Friendly turns it back.
                g.Unaimed = true;
                if (a.CurrentAction != "run" || last < 0)
                {
                    // Seeds last on the first running frame and sets it to -1 while not running,
                    // so the step check starts only after a fresh seed.
                    last = a.CurrentAction == "run" ? a.animationPlayer.CurrentTime.TotalMilliseconds : -1;
                    return;
                }
                double time = a.animationPlayer.CurrentTime.TotalMilliseconds;
                Assert.Equal("Run2", a.animationPlayer.CurrentClip.Name);
                // The step is taken modulo an 800 ms loop: time 5 after last 785 gives (5 - 785 +
                // 800) % 800 = 20, within range across the wrap.
                Assert.InRange((time - last + 800) % 800, 20, 26);
                // Bone 5 must move in exactly the first 400 ms of the loop and rest in the second
                // half.
                Assert.Equal(time < 400, Moves(a.animationPlayer.GetSkinTransforms()[5]));
                // A time lower than the last one means the clip wrapped.
                if (time < last)
                    wraps++;
                last = time;
                frames++;
            }, 80);

            Assert.True(frames > 60, "ran " + frames + " frames");
            Assert.True(wraps >= 1);
        }
    }
}
