/*
 * Hands out crew members as indices into a fixed seven-name list, places them on a ring of
 * formation positions, and plays a two-second intro card for a chosen member. StartIntro pauses
 * actors and music. Update resumes the music after 1500 ms and unpauses actors after introTime.
 * While the intro runs, Draw slides the profile picture and name across the screen.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Media;

namespace Fields
{
public class CrewManager
{
    FieldsGame game;
    int crewCount =1;
    List<string> crewNames;
    /// <summary>
    /// Indices already handed out by GetCrewMember; the list keeps growing even after repeats
    /// start.
    /// </summary>
    List<int> used;
    int introMember;
    string introName;
    float introTimer;
    float introTime = 2000;
    Texture2D introPic;
    bool intro;
    float formationAngle;
    SoundEffect introSound;
    SpriteFont font;

    public CrewManager(FieldsGame game)
    {
        this.game = game;
        font = game.Content.Load<SpriteFont>("fonts/CrewIntro");
        introSound = game.Content.Load<SoundEffect>("sounds/scratch_long");
        Init();
    }

    public void Init()
    {
        used = new List<int>();
        crewNames = new List<string>();
        crewNames.Add("Rook");
        crewNames.Add("Flint");
        crewNames.Add("Mako");
        crewNames.Add("Dozer");
        crewNames.Add("Sarge");
        crewNames.Add("Viper");
        crewNames.Add("Ghost");
    }

    public Vector2 GetFormationPos()
    {
        // Each position is the Rot2Dir2 direction times 100. The angle advances 0.75 pi (135
        // degrees) per call, so eight calls visit 0, 135, 270, 45, 180, 315, 90 and 225 degrees
        // before the sequence repeats.
        Vector2 pos = Helper.Rot2Dir2(formationAngle) * 100;
        formationAngle += Helper.pi * 0.75f;
        return pos;
    }

    public void StartIntro(int member)
    {
        introMember = member;
        introName = crewNames[member];
        introTimer = 0;
        // The path is "textures/crew/profile" plus the index (member 3 loads profile3), read
        // through the level content manager.
        introPic = game.graphicsEngine.LevelContent.Load<Texture2D>("textures/crew/profile"+member.ToString());
        intro = true;
        game.CutSceneManager.PauseActors = true;
        introSound.Play(0.4f, 0, 0);
        MediaPlayer.Pause();
    }

    public int GetCrewMember()
    {
        int member;
        // Once all seven names have been used, picks are random and can repeat; before that, the
        // loop redraws until it hits an unused index.
        if (used.Count >= crewNames.Count)
        {
            member = game.Random(crewNames.Count);
        }
        else
        {
            do
            {
                member = game.Random(crewNames.Count);
            } while (used.IndexOf(member) != -1);
        }

        used.Add(member);
        return member;
    }

    public void Update(float dt)
    {
        if (intro)
        {
            introTimer += dt;
            if(introTimer>1500 && MediaPlayer.State == MediaState.Paused)
                MediaPlayer.Resume();
            if (introTimer > introTime)
            {
                intro = false;
                game.CutSceneManager.PauseActors = false;
            }
        }
    }

    public void Draw()
    {
        if (intro)
        {
            game.graphicsEngine.spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.SaveState);
            // alpha runs from -1 at 0 ms through 0 at 1000 ms to 1 at 2000 ms. Its cube changes
            // fast at the ends and slowly near the middle, so the picture slides in from 640 px
            // left of centre, lingers, then leaves to the right.
            float alpha = (introTimer * 2 - introTime) / introTime;
            float pos = (float)Math.Pow(alpha, 3) * 640 + (1280 - introPic.Width) / 2;
            game.graphicsEngine.spriteBatch.Draw(
                introPic, new Vector2(pos, 50), Color.White);

            // The name uses the negated offset, so it moves opposite to the picture; its black
            // copy, 5 px down and right, acts as a drop shadow.
            pos = (float)-Math.Pow(alpha, 3) * 640 + (1280 - introPic.Width) / 2;

            game.graphicsEngine.spriteBatch.DrawString(font, introName,
                new Vector2(pos + 5, 300 + 5), Color.Black);

            game.graphicsEngine.spriteBatch.DrawString(font, introName,
                new Vector2(pos, 300), Color.Orange);

            game.graphicsEngine.spriteBatch.End();
        }
    }
}
}
