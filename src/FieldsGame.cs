/*
 * Hosts the whole game: it creates the engines, menus and terrain, loads levels, and runs the
 * update and draw for each frame. A visible purchase box, then the main, in-game and no-pass
 * menus, each take over update and draw on their own, in that order. Otherwise input, simulation,
 * level logic, cutscenes, camera and meta gameplay all run. Loading a level carries unshot Comrade
 * actors over as the start crew, and a second player can join with Start. Random numbers come from
 * 10,000 values drawn once at startup.
 */
using System;
using System.Xml.Serialization;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Storage;
using SkinnedModel;
using Fields;
using Fields.Actors;
using Fields.Fields;
using Fields.LevelCode;
using Fields.Menus;

namespace Fields
{
    public class FieldsGame : Game
    {
        /// <summary>
        /// Time of the latest frame, stored by Update for other code to read.
        /// </summary>
        public GameTime gameTime = new GameTime();

        public GraphicsEngine graphicsEngine;
        public AudioEngine audioEngine;
        public ActorEngine actorEngine;
        public FieldEngine Fields;
        public ParticleEngine particleEngine;
        public LevelClass levelClass;
        public CameraControl cameraControl;
        public CutSceneManager CutSceneManager;
        public InGame InGameMenu;
        public MainMenu MainMenu;
        public NoPass NoPassMenu;
        public MessageBox PurchaseBox;
        public CrewManager CrewManager;

        public Terrain terrain;

        public string Level;
        public int InteractTarget = -1;
        public bool Unaimed = false;
        public Vector3 RezPos = Vector3.Zero;

        public List<Actor> Players;

        /// <summary>
        /// Filled in Initialize and read in a cycle by both Random overloads, with randomUpto as
        /// their shared cursor.
        /// </summary>
        int[] randomTable;
        uint randomUpto;
        int randomCount = 10000;

        public LoadingScreen loadingScreen;
        public MetaGamePlay MetaGamePlay;

        public List<int> ActiveControllers;
        public List<Controls> Controllers;

        public bool TwoPlayer = false;

        public List<Actor> startCrew;

        public FieldsGame()
        {
            Components.Add(new GamerServicesComponent(this));
            Content.RootDirectory = "Content";

            graphicsEngine = new GraphicsEngine(this);
            audioEngine = new AudioEngine(this);
            actorEngine = new ActorEngine(this);
            Fields = new FieldEngine(this);
            particleEngine = new ParticleEngine(this);
            terrain = new Terrain(this);
            CutSceneManager = new CutSceneManager(this);
            cameraControl = new CameraControl(this);
            InGameMenu = new InGame(this);
            MainMenu = new MainMenu(this);
            NoPassMenu = new NoPass(this);

            ActiveControllers = new List<int>();
            Controllers = new List<Controls>();
            Players = new List<Actor>();
            startCrew = new List<Actor>();            
        }

        public void StartGame()
        {
            // The actor list is cleared first, so LoadLevel finds no Comrade to carry over and a
            // new game starts without a crew.
            if (actorEngine.Actors != null)
                actorEngine.Actors.Clear();
            CrewManager.Init();
            startCrew.Clear();
            LoadLevel("Tutorial");
        }

        protected override void Initialize()
        {
            graphicsEngine.Initialize();
            loadingScreen = new LoadingScreen(this);
            MetaGamePlay = new MetaGamePlay(this);
            // loadingScreen is created before base.Initialize because that call runs LoadContent,
            // which draws it.
            CrewManager = new CrewManager(this);
            
            Random r = new Random();

            // The values are drawn once, so the sequence repeats every 10,000 calls.
            randomTable = new int[randomCount];
            for(int i = 0; i < randomCount; ++i)
                randomTable[i] = r.Next();

            base.Initialize();
            PurchaseBox = new MessageBox(this);
        }

        public void InitLevel()
        {
            bool oldBlack = false;
            // Records whether player one was black before the reload, so MakeBlack can apply it
            // again afterwards.
            if (Players != null && Players.Count > 0 && ((Player)Players[0]).Black)
                oldBlack = true;

            particleEngine.Restart();
            Fields.Restart();
            LoadActors();
            CreateLevelClass();
            MetaGamePlay.Reset();
            Fields.GlobalSpeed = 1.0f;
            RezPos = Vector3.Zero;
            cameraControl.MoveCamera(250);
            Unaimed = false;
            foreach (Actor a in startCrew)
            {
                // Each crew member is inserted at index 2, so later inserts go in front of earlier
                // ones; the list must already hold at least two actors.
                actorEngine.Actors.Insert(2, a);
                a.TargetedActor = -1;
                a.Replicated = true;
                a.position.X = 200.0f;
            }

            if (oldBlack)
                ((Player)Players[0]).MakeBlack();

            if (TwoPlayer)
                AddPlayer2();

            // Every player starts the level with LifeTimer set to 10000.
            foreach(Actor a in actorEngine.Actors)
                if (a is Player)
                    a.LifeTimer = 10000.0f;

            System.GC.Collect();
        }

        private void LoadActors()
        {
            actorEngine.LoadLevelContent(Level);
        }

        private void CreateLevelClass()
        {
            // A name not listed here leaves levelClass as it was.
            switch (Level)
            {
                case "Tutorial": levelClass = new Tutorial(this); break;
                case "Home": levelClass = new Home(this); break;
                case "Night": levelClass = new Night(this); break;
                case "Desert": levelClass = new Desert(this); break;
                case "Jungle": levelClass = new Jungle(this); break;
                case "SeaSide": levelClass = new SeaSide(this); break;
            }
        }

        protected override void LoadContent()
        {
            loadingScreen.Draw();
            graphicsEngine.LoadContent();

            particleEngine.Initialize();
            audioEngine.LoadContent();
            actorEngine.LoadContent();
            CutSceneManager.LoadContent();

            InGameMenu.Initialize();
            NoPassMenu.Initialize();
            MainMenu.Initialize();
            MainMenu.Start();
        }

        public void LoadLevel(string level)
        {
            graphicsEngine.LevelContent.Unload();

            foreach (Controls c in Controllers)
                c.ClearVibrate();

            loadingScreen.Draw();
            Level = level;
            terrain.LoadContent("Levels/" + Level + "/terrain", graphicsEngine.LevelContent);
            graphicsEngine.LoadLevelContent();
            startCrew.Clear();
            // Unshot Comrades are gathered from the current actor list before InitLevel runs.
            if(actorEngine.Actors != null)
                foreach (Actor a in actorEngine.Actors)
                    if (a is Comrade && !a.shot)
                        startCrew.Add(a);
            InitLevel();
            audioEngine.StopMusic();
        }

        private void AddPlayer2()
        {
            Player p = (Player)actorEngine.actorClasses["Player"].Clone();
            // Player two gets the other look: it is made black only when player one is not.
            if (!((Player)Players[0]).Black)
                p.MakeBlack();
            p.position = Players[0].position + Vector3.UnitX * 200.0f;
            // Goes in at index 1, right after player one; Controllers[1] must already exist.
            actorEngine.Actors.Insert(1, p);
            Players.Add(p);
            Controllers[1].Player = p;
        }

        protected override void UnloadContent()
        {
            particleEngine.Die();
        }
                
        protected override void Update(GameTime gameTime)
        {
            this.gameTime = gameTime;
            base.Update(gameTime);

            // While the purchase box is visible, nothing else updates.
            if (PurchaseBox.Visible)
            {
                PurchaseBox.Update((float)gameTime.ElapsedGameTime.TotalMilliseconds);
                return;
            }

            if (MainMenu.InMenu)
            {
                MainMenu.Update(gameTime);
                return;
            }

            if (InGameMenu.InMenu)
            {
                InGameMenu.Update(gameTime);
                return;
            }

            if (NoPassMenu.InMenu)
            {
                NoPassMenu.Update(gameTime);
                return;
            }

            // Controller input is not read during cutscenes.
            if (!CutSceneManager.InCutScene)
                foreach(Controls c in Controllers)
                    c.Update();

            // Until a second player joins, every pad other than player one's is polled. The first
            // pad with Start pressed gets a Controls and a second Player and turns on two-player
            // mode, which ends the polling.
            if (!TwoPlayer)
                for (int i = 0; i < 4; ++i)
                    if (i != Controllers[0].PlayerNum)
                    {
                        GamePadState state = GamePad.GetState((PlayerIndex)i);
                        if (state.Buttons.Start == ButtonState.Pressed)
                        {
                            Controllers.Add(new Controls(this, i));
                            AddPlayer2();
                            TwoPlayer = true;
                            break;
                        }
                    }

            // Particles, fields and actors stop while the cutscene manager pauses actors; the rest
            // keep updating.
            if (!CutSceneManager.PauseActors)
            {
                particleEngine.Update();
                Fields.Update((float)gameTime.ElapsedGameTime.TotalMilliseconds);
                actorEngine.Update();
            }

            CrewManager.Update((float)gameTime.ElapsedGameTime.TotalMilliseconds);

            graphicsEngine.Update();
            audioEngine.Update();
            levelClass.Update(gameTime);
            CutSceneManager.Update(gameTime);

            // Checked again because an update above may have opened the main menu.
            if (MainMenu.InMenu)
                return;

            cameraControl.Update();

            MetaGamePlay.Update(gameTime);

        }

        protected override void Draw(GameTime gameTime)
        {
            if (PurchaseBox.Visible)
            {
                PurchaseBox.Draw();
                return;
            }

            if (MainMenu.InMenu)
            {
                MainMenu.Draw();
                return;
            }
            
            if (InGameMenu.InMenu)
            {
                InGameMenu.Draw();
                return;
            }
            if (NoPassMenu.InMenu)
            {
                NoPassMenu.Draw();
                return;
            }
            graphicsEngine.Draw(gameTime);
        }

        public int Random(int max)
        {
            // A max of 0 returns 0 without using up a table entry.
            if (max == 0)
                return 0;
            // Each call moves the shared cursor one entry on, wrapping at 10,000; an entry of
            // 123456 with max 100 gives 56.
            return randomTable[randomUpto++ % randomCount] % max; 
        }

        /// <summary>
        /// From 0 up to max, drawn from the same table as Random(int).
        /// </summary>
        public float Random(float max)
        {
            // Scales an entry from the range 0..int.MaxValue to the range 0..max.
            return randomTable[randomUpto++ % randomCount] / (float)int.MaxValue * max;
        }
    }
}
