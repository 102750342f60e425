/*
 * Opens a pair of portals, then swaps every actor near one portal with the actors near the other.
 * Update runs a three-stage sequence. First the portal width grows from 0 to 1 over about 1000 ms
 * of dt and ReachedOpen is raised. The portals then stay open for 1500 ms, after which flash is
 * set. The next Update performs the swap and sets Dead. Draw renders a scaled cube at each
 * position with the shield effect: translucent blue while opening and open, white once flashing.
 */
using Fields.Actors;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Fields.Fields
{
    public class PortalField : Field
    {
        Model shield;
        Vector3[] positions;
        float width;
        float openTimer;
        bool opening = true;
        bool flash;
        public bool ReachedOpen;

        public PortalField(Vector3 position1, Vector3 position2, FieldsGame game)
            : base(100, position1, game)
        {
            this.positions = new Vector3[2];
            positions[0] = position1;
            positions[1] = position2;
            // Every mesh part is switched to the shield effect once here, so Draw only has to set
            // effect parameters.
            shield = game.Content.Load<Model>("models/cube");
            foreach (ModelMesh mesh in shield.Meshes)
                foreach (ModelMeshPart part in mesh.MeshParts)
                    part.Effect = game.graphicsEngine.ShieldEffect;
        }

        /// <summary>
        /// Move all actors near src to dest
        /// </summary>
        private void MoveActors(Vector3 source, Vector3 dest)
        {
            for (int i = 0; i < game.actorEngine.Actors.Count; i++)
            {
                Actor actor = game.actorEngine.Actors[i];
                //no terracottas, thank you
                if (actor is TerraCotta)
                    continue;
 
                // The test is strictly within Radius. Each actor keeps its offset from source, so
                // a group arrives in the same arrangement.
                if (Vector3.Distance(actor.position, source) < this.Radius)
                {
                    Vector3 relPos = actor.position - source;
                    actor.position = dest + relPos;
                }
            }
        }

        public override void Update(float dt)
        {
            LifeTime += dt;
            if (flash)
            {
                // Routing the first group through a distant parking spot lets both groups swap
                // without the second move picking up actors the first move just delivered. This
                // works only while the two positions and the parking spot are more than Radius
                // apart.
                Vector3 parkingSpot = new Vector3(-1000, -1000, -1000);
                MoveActors(positions[0], parkingSpot);
                MoveActors(positions[1], positions[0]);
                MoveActors(parkingSpot, positions[1]);
                // The swap happens in the update after flash is set, so one Draw can show the
                // white flash before it.
                Dead = true;
                return;
            }
            else if(opening)
            {
                // Width grows 0.001 per ms: at a dt of 16 it reaches 1 after about 63 updates,
                // roughly one second.
                width += dt * 0.001f;
                if (width >= 1)
                {
                    opening = false;
                    ReachedOpen = true;
                }
            }
            else
            {
                openTimer += dt;
                if (openTimer > 1500)
                    flash = true;
            }
        }

        public override void Draw()
        {
            GraphicsDevice device = game.graphicsEngine.device;

            // Additive blending (source alpha onto One) with depth writes turned off lets the
            // portals glow over the scene without hiding anything behind them. The separate alpha
            // blend leaves destination alpha unchanged.
            device.RenderState.AlphaBlendEnable = true;
            device.RenderState.AlphaBlendOperation = BlendFunction.Add;
            device.RenderState.SourceBlend = Blend.SourceAlpha;
            device.RenderState.DestinationBlend = Blend.One;

            device.RenderState.DepthBufferWriteEnable = false;
            device.RenderState.SeparateAlphaBlendEnabled = true;
            device.RenderState.AlphaDestinationBlend = Blend.One;
            device.RenderState.AlphaSourceBlend = Blend.Zero;
            // Culling is turned off so the cube's inner faces also show.
            device.RenderState.CullMode = CullMode.None;

            foreach (Vector3 position in positions)
            {
                foreach (ModelMesh mesh in shield.Meshes)
                {
                    foreach (Effect effect in mesh.Effects)
                    {
                        if (flash == true)
                            effect.Parameters["Color"].SetValue(new Vector4(1, 1, 1, 1));
                        else
                            effect.Parameters["Color"].SetValue(new Vector4(0, 0.5f, 1, 0.6f));

                        // The cube is scaled to width*15 by 30 by 15, so it stays flat until the
                        // opening stage grows the width.
                        effect.Parameters["World"].SetValue(Matrix.CreateScale(new Vector3(width, 2, 1) * 15) *
                            Matrix.CreateTranslation(position));
                        effect.Parameters["View"].SetValue(game.graphicsEngine.viewMatrix);
                        effect.Parameters["Projection"].SetValue(game.graphicsEngine.projectionMatrix);
                        effect.Parameters["Plasma"].SetValue(game.graphicsEngine.Plasma);
                        effect.Parameters["LifeTime"].SetValue(this.LifeTime);
                    }
                    mesh.Draw();

                }
            }
            // Puts back counter-clockwise culling, depth writes and the usual
            // source-alpha/inverse-source-alpha factors, with blending switched off.
            device.RenderState.CullMode = CullMode.CullCounterClockwiseFace;
            device.RenderState.DepthBufferWriteEnable = true;
            device.RenderState.SourceBlend = Blend.SourceAlpha;
            device.RenderState.DestinationBlend = Blend.InverseSourceAlpha;
            device.RenderState.AlphaBlendEnable = false;
            device.RenderState.SeparateAlphaBlendEnabled = false;
        }
    }
}
