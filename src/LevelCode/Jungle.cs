/*
 * Level script for the jungle. The constructor sets lighting, background scrolling, water, grass,
 * music and the boss, and lays out a recycled line of 16 trees. Update moves any tree that is more
 * than 800 units behind or ahead of the camera to the other end of a 1600-unit band. NewTree
 * places a tree on the terrain and pushes nearby skinned actors out of its way. DoScenes is a
 * state machine on sceneUpto: stages 0–1 play the intro cutscene, and stages 10–13 run the
 * boss-defeat sequence, which ends by loading SeaSide.
 */
using System;
using System.Collections.Generic;
using Fields.Actors;
using Fields.Fields;
using Fields.AI;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Fields.LevelCode
{
    public class Jungle : LevelClass
    {
        List<FlyBy> flybys;
        Tree[] treeLine;
        Water water;
        Random random;
        int treeCount = 16;
        float bombTimer = 2000;
        CutScene auto;

        public Jungle(FieldsGame game)
            : base(game)
        {
            //set up the background scrolling
            game.graphicsEngine.CloudSpeed = 0f;
            game.graphicsEngine.BackSpeed = 2f;
            game.graphicsEngine.BackBottom = 350f;
            game.graphicsEngine.LightDirection = new Vector3(-0.3f, 0.8f, 0.3f);
            game.graphicsEngine.LightColor = new Vector3(0.8f, 0.8f, 0.8f);
            game.graphicsEngine.Ambient = 0.2f;

            neededScore = 5000;

            bossName = "Rafa the Great";
            bossTrigger = 11000f;

            Vector3 waterPosition = new Vector3(-500f, -180f, 80f);
            water = new Water(waterPosition, 13000f, 1000f, game);

            game.particleEngine.AddGrassField(new GrassField("TuftSprite2", 50, 100f, false, game));
            game.particleEngine.AddGrassField(new GrassField("TuftSprite2", 50, 300f, false, game));
            game.particleEngine.AddGrassField(new GrassField("TuftSprite2", 50, 500f, false, game));
            music = "Kiss_of_a_lifetime";

            // The boss is whichever actor was added last before this constructor runs, so the
            // order in which the level's actors are loaded matters.
            Boss = game.actorEngine.Actors[game.actorEngine.Actors.Count - 1];

            // The fixed seed of 2 makes tree sizes, layout and rotations the same on every play.
            random = new Random(2);
            treeLine = new Tree[treeCount];
            for (int i = 0; i < treeCount; i++)
            {
                treeLine[i] = (Tree)game.actorEngine.AddActor("Tree", Vector3.Zero);
                // Next(30) gives 0..29, so scale runs from 2.0 to 4.9. The bounding sphere is
                // raised and sized to 15 times the scale.
                treeLine[i].scale = random.Next(30) / 10f + 2f;
                treeLine[i].boundingSphere = new BoundingSphere(new Vector3(0, treeLine[i].scale * 15, 0),
                    treeLine[i].scale * 15);
                NewTree(i, 0f);
            }

            // Player 0's current behaviour must be a CutScene when the level is built, otherwise
            // this cast throws.
            auto = (CutScene)this.game.Players[0].Automation.currentBehaviour;
        }

        /// <summary>
        /// Places a tree and moves actors out of its way
        /// </summary>
        private void NewTree(int i, float offset)
        {
            Tree tree = treeLine[i];
            float x, y, z;

            //if this is intialising, make it random
            if (offset == 0f)
            {
                // An offset of exactly 0 means initial layout: trees sit 100 units apart starting
                // from -800, with up to 79 units of jitter, so tree 3 lands between -500 and -421.
                // z is 0..499 and rotation is 0..6.39 radians.
                x = (i * 1600f / treeCount) - 800f + random.Next(80);
                z = random.Next(500);
                tree.rotationY = random.Next(640) * 0.01f;
            }
            else //else set it onto the end of the other tree
            {
                // Recycling keeps z and rotation and moves the tree a whole band width, which
                // preserves the line's spacing.
                x = tree.position.X + offset;
                z = tree.position.Z;
            }

            // On terrain higher than -170 the tree is buried at -1000, out of sight; elsewhere it
            // is lifted 40 units.
            y = game.terrain.GetFineHeight(new Vector3(x, 0, z));
            
            //put a bit of a flat in the middle
            if (y > -170)
                y = -1000;
            else
                y += 40;
            tree.position = new Vector3(x, y, z);

            for (int j = 0; j < game.actorEngine.Actors.Count; j++)
            {
                Actor actor = game.actorEngine.Actors[j];
                //if the actor is not one of the foliage types
                if (!actor.skinned)
                    continue;

                //if the actor is +-100 on the x (optimisation)
                if (Math.Abs(actor.position.X - tree.position.X) > 100)
                    continue;

                // Actors closer than 1.4 times the tree's radius are moved in Z: a tree in front
                // (Z below 400) sends them to 600, and a tree behind sends them to 250.
                if (Vector3.Distance(actor.position, tree.position)
                    < tree.boundingSphere.Radius * 1.4f)
                {
                    //pop the actor onto the other side of the trees
                    if (tree.position.Z < 400)
                    {
                        actor.position.Z = 600;
                    }
                    else
                    {
                        actor.position.Z = 250;
                    }
                }
            }
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
            for (int i = 0; i < treeCount; i++)
            {
                // Both sides are checked on every update, so the trees stay within ±800 of the
                // camera whichever way it moves. Each tree jumps at most once per update.
                if (treeLine[i].position.X < game.graphicsEngine.cameraPosition.X - 800)
                    NewTree(i, 1600f);
                else
                    if (treeLine[i].position.X > game.graphicsEngine.cameraPosition.X + 800)
                        NewTree(i, -1600f);
            }

            //bomb spawning
            bombTimer -= dt;
            if (bombTimer < 0)
            {
                bombTimer = 5000;
            }
            // Any non-zero RezPos is pinned to Z 580.
            if (game.RezPos != Vector3.Zero)
                game.RezPos.Z = 580;
        }

        public override void DrawMain()
        {
            water.Draw();
        }

        protected override void DoScenes(GameTime gameTime)
        {
            // The intro sends player 0's CutScene automation running to (400, 0, 540) to end
            // facing angle 1.6. The cutscene zooms on the player and fades in while the other
            // actors keep moving.
            if (sceneUpto == 0)
            {
                //start the scene with the background going away
                cutSceneManager.StartCutScene();

                //give the player all of the waypoints for auto character
                auto.waypoint1 = new Vector3(400f, 0, 540);
                auto.waypoint2 = new Vector3(400f, 0, 540);
                auto.finalAngle = 1.6f;
                auto.Initialize(); //re-add the waypoints

                cutSceneManager.ZoomOnPlayer();
                cutSceneManager.FadeIn();
                cutSceneManager.PauseActors = false;
                auto.speed = "run";
                sceneUpto++;
            }
            else if (sceneUpto == 1)
            {
                // The intro ends only when the player's rotationY equals exactly 1.6f, the
                // finalAngle given above; the music starts at that point.
                if (game.Players[0].rotationY == 1.6f)
                {
                    cutSceneManager.Finish();
                    sceneUpto++;
                    game.audioEngine.PlayMusic(music);
                }
            }

            // A boss kill overrides any stage below 10: slow motion starts, the player's target is
            // cleared, and the player jumps and runs to the boss position.
            if ((Boss.shot) && (sceneUpto < 10))
            {
                cutSceneManager.StartCutScene();
                cutSceneManager.SlowMo(0.4f);
                game.Players[0].TargetedActor = -1;

                //give the player all of the waypoints for auto character
                auto.waypoint1 = Boss.position;
                auto.waypoint2 = auto.waypoint1;
                auto.finalAngle = 1000f;
                auto.speed = "run";
                auto.Initialize(); //re-add the waypoints

                game.Players[0].Action("jump");
                // Setting the stage to 10 also stops this block from running again, because it
                // requires sceneUpto below 10.
                sceneUpto = 10;
            }

            if ((sceneUpto == 10) && (cutSceneManager.Done))
            {
                cutSceneManager.ScoreTally();
                ++sceneUpto;
                // Returning here keeps the stage 11 check below from seeing the new value in the
                // same call while Done may still be true.
                return;
            }

            if ((sceneUpto == 11) && (cutSceneManager.Done))
            {
                //give the player all of the waypoints for auto character
                auto.waypoint1 = new Vector3(12000f, 0, 200);
                auto.waypoint2 = auto.waypoint1;
                auto.finalAngle = -3.1f;
                auto.Initialize(); //re-add the waypoints

                // Records the start time for the 5000 ms wait in stage 12, measured in total game
                // time.
                sceneStartTime = (float)gameTime.TotalGameTime.TotalMilliseconds;

                cutSceneManager.FadeOut();
                ++sceneUpto;
                return;
            }

            if (sceneUpto == 12)
            {
                if (gameTime.TotalGameTime.TotalMilliseconds > (sceneStartTime + 5000))
                {
                    ++sceneUpto;
                    return;
                }
            }

            if (sceneUpto == 13)
            {
                // sceneUpto stays at 13, so this block runs on every call that still reaches this
                // level.
                game.LoadLevel("SeaSide");
                cutSceneManager.Finish();
                return;
            }
        }
    }
}
