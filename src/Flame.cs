using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Fields
{
    /// <summary>
    /// One flame of an Explosion, which flies straight in local time and fades to nothing over its
    /// life.
    /// </summary>
    class Flame
    {
        FieldsGame game;
        float velocity, alpha, lifeTime, lifeSpan;

        public Vector3 Position;
        public Vector3 Direction;
        public Color Color;
        public bool Dead = true;

        public Flame(FieldsGame game)
        {
            this.game = game;
        }

        /// <summary>
        /// A flame is a point sprite, which always faces the camera upright, so rotation and mult
        /// leave it as it is.
        /// </summary>
        public void Initialize(float velocity, float a, Vector3 position, Vector3 direction, float lifespan, float rotation, float mult)
        {
            this.velocity = velocity;
            alpha = a;
            Position = position;
            Direction = direction;
            lifeSpan = lifespan;
            lifeTime = 0;
            Color = new Color(new Vector4(1, 1, 1, a));
            Dead = false;
        }

        public void Update()
        {
            float dt = game.Fields.GetElapsedTime(ref Position);
            // Velocity is in units per 100 ms, as for Dirt.
            Position += Direction * velocity * (dt / 100);
            lifeTime += dt;
            if (lifeTime >= lifeSpan)
            {
                // Explosion keeps drawing a dead flame's last colour, so it must end transparent.
                lifeTime = lifeSpan;
                Dead = true;
            }
            Color = new Color(new Vector4(1, 1, 1, alpha * (1 - lifeTime / lifeSpan)));
        }

        /// <summary>
        /// Draws point sprites: additive for flames, which glow over what is behind them, or
        /// alpha-blended with depth writes for dust, rain, grass and the plague, which hide it.
        /// </summary>
        public static void DrawSprites(FieldsGame game, Effect effect, VertexPositionColor[] sprites, int count, bool additive)
        {
            GraphicsDevice device = game.graphicsEngine.device;
            device.RenderState.PointSpriteEnable = true;
            device.RenderState.AlphaBlendEnable = true;
            device.RenderState.SourceBlend = Blend.SourceAlpha;
            device.RenderState.DestinationBlend = additive ? Blend.One : Blend.InverseSourceAlpha;
            device.RenderState.DepthBufferWriteEnable = !additive;
            device.VertexDeclaration = game.graphicsEngine.vertexDeclaration;
            effect.Parameters["WVPMatrix"].SetValue(game.graphicsEngine.viewMatrix * game.graphicsEngine.projectionMatrix);

            effect.Begin();
            effect.CurrentTechnique.Passes[0].Begin();
            device.DrawUserPrimitives(PrimitiveType.PointList, sprites, 0, count);
            effect.CurrentTechnique.Passes[0].End();
            effect.End();

            device.RenderState.PointSpriteEnable = false;
            device.RenderState.DepthBufferWriteEnable = true;
            device.RenderState.DestinationBlend = Blend.InverseSourceAlpha;
            device.RenderState.AlphaBlendEnable = false;
        }
    }
}
