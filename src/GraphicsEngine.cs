using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Fields
{
    /// <summary>
    /// Owns the device, the shared graphics content, the camera and lights, and draws each gameplay
    /// frame.
    /// </summary>
    public class GraphicsEngine
    {
        FieldsGame game;
        DOF dof;

        public GraphicsDevice device;
        public SpriteBatch spriteBatch;
        public ContentManager LevelContent;
        public int ScreenHeight;

        // Starts where CameraControl's normal mode rests, so the first frames already look at the
        // play area.
        public Vector3 cameraPosition = new Vector3(250, 100, 900);
        public Matrix viewMatrix;
        public Matrix projectionMatrix;
        public float Focus1;
        public float Focus2;

        public float Ambient;
        public Vector3 LightDirection;
        public Vector3 LightColor;
        public Vector3 PointPosition;
        public Vector3 PointColor;

        public float CloudSpeed;
        public float BackSpeed;
        public float BackBottom;
        public Color GroundColor;
        public bool parallaxPlane;

        public SpriteFont arial12;
        public Texture2D FlameParticle;
        public Texture2D Plasma;
        public Texture2D sky;
        public Texture2D verticalTexture;
        public Texture2D horizontalTexture;
        public Texture2D ShadowMap;

        public Effect FlameEffect;
        public Effect BulletEffect;
        public Effect PhaserEffect;
        public Effect ShieldEffect;
        public Effect blurEffect;
        public Effect depthEffect;
        public VertexDeclaration vertexDeclaration;
        public ResolveTexture2D resolve;
        public RenderTarget2D target1;
        public RenderTarget2D target2;

        public CellShader cellShader;
        public MessageManager Messages;
        public LifeMeters lifeMeters;

        public GraphicsEngine(FieldsGame game)
        {
            this.game = game;
            GraphicsDeviceManager graphics = new GraphicsDeviceManager(game);
            graphics.PreferredBackBufferWidth = 1280;
            graphics.PreferredBackBufferHeight = 720;
        }

        public void Initialize()
        {
            device = game.GraphicsDevice;
            spriteBatch = new SpriteBatch(device);
            // A manager of its own, so each level change can unload just the level's assets.
            LevelContent = new ContentManager(game.Services, "Content");
            ScreenHeight = device.PresentationParameters.BackBufferHeight;
            projectionMatrix = Matrix.CreatePerspectiveFieldOfView(MathHelper.PiOver4, device.Viewport.AspectRatio, 1, 20000);
            // Actors ask OnScreen before the first Update sets the view.
            viewMatrix = Matrix.CreateLookAt(cameraPosition, cameraPosition + Vector3.Forward, Vector3.Up);
        }

        public void LoadContent()
        {
            ContentManager content = game.Content;
            arial12 = content.Load<SpriteFont>("Fonts/arial12");
            FlameParticle = content.Load<Texture2D>("Textures/FlameParticle");
            Plasma = content.Load<Texture2D>("Textures/Plasma");
            FlameEffect = content.Load<Effect>("effects/Flame");
            BulletEffect = content.Load<Effect>("effects/Bullet");
            PhaserEffect = content.Load<Effect>("effects/Phaser");
            ShieldEffect = content.Load<Effect>("effects/Shield");
            blurEffect = content.Load<Effect>("effects/Blur");
            depthEffect = content.Load<Effect>("effects/Depth");
            vertexDeclaration = new VertexDeclaration(device, VertexPositionColor.VertexElements);

            // The DOF passes assume every target is the size of the back buffer.
            int width = device.PresentationParameters.BackBufferWidth;
            SurfaceFormat format = device.PresentationParameters.BackBufferFormat;
            resolve = new ResolveTexture2D(device, width, ScreenHeight, 1, format);
            target1 = new RenderTarget2D(device, width, ScreenHeight, 1, format);
            target2 = new RenderTarget2D(device, width, ScreenHeight, 1, format);

            cellShader = new CellShader(game);
            Messages = new MessageManager(game);
            lifeMeters = new LifeMeters(game);
            dof = new DOF(game, this);
            dof.Initialize();
        }

        public void LoadLevelContent()
        {
            string path = "Levels/" + game.Level + "/";
            sky = LevelContent.Load<Texture2D>(path + "sky");
            verticalTexture = LevelContent.Load<Texture2D>(path + "vertical");
            horizontalTexture = LevelContent.Load<Texture2D>(path + "horizontal");
            ShadowMap = LevelContent.Load<Texture2D>(path + "shadow");
        }

        public void Update()
        {
            Messages.Update();
            viewMatrix = Matrix.CreateLookAt(cameraPosition, cameraPosition + Vector3.Forward, Vector3.Up);
        }

        public bool OnScreen(Vector3 position)
        {
            Vector3 screen = device.Viewport.Project(position, projectionMatrix, viewMatrix, Matrix.Identity);
            // Only the side edges count: the camera looks straight along -Z, so the feet of actors
            // near the front of the play area drop below the bottom edge. Depth outside 0..1 is
            // behind the camera or past the far plane.
            return screen.X >= 0 && screen.X <= device.Viewport.Width && screen.Z >= 0 && screen.Z <= 1;
        }

        public void PointLight(Vector3 position, Vector3 color)
        {
            PointPosition = position;
            PointColor = color;
        }

        /// <summary>
        /// Lays a full-screen sheet, black or white, of the given opacity over what is drawn.
        /// </summary>
        public void DrawWall(float opacity, bool black)
        {
            byte shade = black ? (byte)0 : (byte)255;
            spriteBatch.Begin();
            spriteBatch.Draw(FlameParticle, new Rectangle(0, 0, device.Viewport.Width, device.Viewport.Height),
                new Color(shade, shade, shade, (byte)(opacity * 255)));
            spriteBatch.End();
        }

        public void Draw(GameTime gameTime)
        {
            device.Clear(Color.Black);
            game.terrain.Draw();

            // Actor.Draw only commits its per-part values, so the pass must already be running.
            Effect effect = cellShader.effect;
            effect.Parameters["View"].SetValue(viewMatrix);
            effect.Parameters["Projection"].SetValue(projectionMatrix);
            effect.Parameters["Ambient"].SetValue(Ambient);
            effect.Parameters["LightDirection"].SetValue(LightDirection);
            effect.Parameters["LightColor"].SetValue(LightColor);
            effect.Parameters["PointPosition"].SetValue(PointPosition);
            effect.Parameters["PointColor"].SetValue(PointColor);
            effect.Begin();
            effect.CurrentTechnique.Passes[0].Begin();
            for (int i = 0; i < game.actorEngine.Actors.Count; i++)
                game.actorEngine.Actors[i].Draw(effect);
            effect.CurrentTechnique.Passes[0].End();
            effect.End();

            game.levelClass.DrawMain();
            // Fields and particles blend over the solid scene, and the DOF blurs all of it.
            game.Fields.Draw();
            game.particleEngine.Draw();
            dof.Draw();

            Messages.Draw();
            lifeMeters.Draw();
            game.CrewManager.Draw();
            game.CutSceneManager.Draw();
        }
    }
}
