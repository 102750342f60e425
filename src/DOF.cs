using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Fields
{
    /// <summary>
    /// Depth-of-field post process: blurs a copy of the finished back buffer in two separable
    /// passes, then blends sharp and blurred images by depth.
    /// </summary>
    public class DOF
    {
        private GraphicsEngine graphicsEngine;
        private Game game;

        // A custom SpriteBatch with matrix arguments.
        private SpriteBatch3 spriteBatch3;

        // Parameters used by the blur effect.
        EffectParameter weightsParameter, offsetsParameter;

        // Depth of field effect.
        Effect depthEffect;

        // The blur effect.
        Effect blurEffect;

        /// <summary>
        /// Taken from the length of the shader's SampleWeights array, so the C# arrays always match
        /// what the effect expects.
        /// </summary>
        int sampleCount;
        // Weights for each sample, used by the blur effect.
        float[] sampleWeights;

        // Offsets for each sample, used by the blur effect.
        Vector2[] sampleOffsets;

        /// <summary>
        /// Only stores references; Initialize must run before Draw because the effects and arrays
        /// are looked up there.
        /// </summary>
        public DOF(Game game, GraphicsEngine graphicsEngine)
        {
            this.graphicsEngine = graphicsEngine;
            this.game = game;
        }

        public void Initialize()
        {
            spriteBatch3 = new SpriteBatch3(game);

            depthEffect = graphicsEngine.depthEffect;

            // Look up the blur effect and relevant parameters.
            blurEffect = graphicsEngine.blurEffect;

            // Parameter names must match the blur shader exactly, or the lookup yields no
            // parameter and later calls fail.
            weightsParameter = blurEffect.Parameters["SampleWeights"];
            offsetsParameter = blurEffect.Parameters["SampleOffsets"];

            // Look up how many samples our gaussian blur effect supports.
            sampleCount = weightsParameter.Elements.Count;

            // Create temporary arrays for computing our filter settings.
            sampleWeights = new float[sampleCount];
            // Reused on every Draw call to avoid allocating per frame.
            sampleOffsets = new Vector2[sampleCount];
        }

        public void Draw()
        {
            GraphicsDevice device = graphicsEngine.device;
            SpriteBatch spriteBatch = graphicsEngine.spriteBatch;
            ResolveTexture2D resolve = graphicsEngine.resolve;
            RenderTarget2D target1 = graphicsEngine.target1;
            RenderTarget2D target2 = graphicsEngine.target2;
            

            // Copies the rendered scene so it can be sampled both as blur input and as the sharp
            // source in the final combine.
            device.ResolveBackBuffer(resolve);



            // Horizontal pass writes into target1; the vertical pass reads it back, so the order
            // of the two passes matters.
            device.SetRenderTarget(0, target1);
            // Pass 1: draw the horizontal blur.
            spriteBatch.Begin(SpriteBlendMode.None, SpriteSortMode.Immediate, SaveStateMode.None);

            // The effect pass is begun inside an immediate SpriteBatch with SpriteBlendMode.None
            // so each sprite is drawn at once through the pixel shader, and no blending mixes in
            // old target contents.
            blurEffect.Begin();
            blurEffect.CurrentTechnique.Passes[0].Begin();

            // Set the blur effect parameters based on texture size.
            SetBlurEffectParameters(1.0f / resolve.Width, 0);
            blurEffect.CommitChanges();

            // Draw the source texture.
            spriteBatch.Draw(resolve, new Vector2(0, 0), Color.White);

            blurEffect.CurrentTechnique.Passes[0].End();
            blurEffect.End();

            spriteBatch.End();

            // Pass 2: draw the vertical blur.
            device.SetRenderTarget(0, target2);

            spriteBatch.Begin(SpriteBlendMode.None, SpriteSortMode.Immediate, SaveStateMode.None);

            blurEffect.Begin();
            blurEffect.CurrentTechnique.Passes[0].Begin();

            // Set the blur effect parameters based on texture size.
            SetBlurEffectParameters(0, 1.0f / resolve.Height);
            blurEffect.CommitChanges();

            // The vertical pass still uses the resolve height for its step, so target1 is assumed
            // to be the same size as the back buffer.
            spriteBatch.Draw(target1.GetTexture(), new Vector2(0, 0), Color.White);


            blurEffect.CurrentTechnique.Passes[0].End();
            blurEffect.End();

            spriteBatch.End();

            // Pass 3: combine the scene with the blur map by depth.
            device.SetRenderTarget(0, null);

            spriteBatch3.Begin();
            depthEffect.Begin();
            depthEffect.CurrentTechnique.Passes[0].Begin();
            // BlurMap must be set before the draw so the combine sees the fully blurred texture.
            depthEffect.Parameters["BlurMap"].SetValue(target2.GetTexture());
            depthEffect.Parameters["Focus1"].SetValue(graphicsEngine.Focus1);
            depthEffect.Parameters["Focus2"].SetValue(graphicsEngine.Focus2);
            depthEffect.CommitChanges();

            spriteBatch3.Draw(resolve);

            depthEffect.CurrentTechnique.Passes[0].End();
            depthEffect.End();
            spriteBatch3.End();
        }

        /// <summary>
        /// Fills the shared arrays with one center tap plus sampleCount / 2 symmetric pairs; dx or
        /// dy is one texel, so exactly one of them is non-zero. With an even sampleCount the last
        /// slot is never written.
        /// </summary>
        void SetBlurEffectParameters(float dx, float dy)
        {
            sampleWeights[0] = ComputeGaussian(0);
            sampleOffsets[0] = new Vector2(0);

            float totalWeights = sampleWeights[0];

            // Add pairs of additional sample taps, positioned
            // along a line in both directions from the center.
            for (int i = 0; i < sampleCount / 2; i++)
            {
                // Store weights for the positive and negative taps.
                float weight = ComputeGaussian(i + 1);

                // Slot 2i+1 holds the positive tap and 2i+2 the mirrored negative tap, so both
                // share a weight.
                sampleWeights[i * 2 + 1] = weight;
                sampleWeights[i * 2 + 2] = weight;

                // Counted twice because each weight is used by two taps; for example, 15 samples
                // give 1 center + 7 pairs = 15 weights.
                totalWeights += weight * 2;

                // To get the maximum amount of blurring from a limited number of
                // pixel shader samples, we take advantage of the bilinear filtering
                // hardware inside the texture fetch unit. If we position our texture
                // coordinates exactly halfway between two texels, the filtering unit
                // will average them for us, giving two samples for the price of one.
                // This allows us to step in units of two texels per sample, rather
                // than just one at a time. The 1.5 offset kicks things off by
                // positioning us nicely in between two texels.
                float sampleOffset = (i * 2) + 1.5f;

                // For example, with a 1280-wide source and i = 0, the offset is 1.5 / 1280 in u.
                Vector2 delta = new Vector2(dx, dy) * sampleOffset;

                // Store texture coordinate offsets for the positive and negative taps.
                sampleOffsets[i * 2 + 1] = delta;
                sampleOffsets[i * 2 + 2] = -delta;
            }

            // Normalize the list of sample weightings, so they will always sum to one.
            for (int i = 0; i < sampleWeights.Length; i++)
            {
                // Dividing by the sum keeps overall brightness unchanged whatever theta is.
                sampleWeights[i] /= totalWeights;
            }

            // Tell the effect about our new filter settings.
            weightsParameter.SetValue(sampleWeights);
            offsetsParameter.SetValue(sampleOffsets);
        }


        /// <summary>
        /// Evaluates a single point on the gaussian falloff curve.
        /// Used for setting up the blur filter weightings.
        /// </summary>
        float ComputeGaussian(float n)
        {
            // Fixed spread of the falloff; a larger value flattens the weights and widens the
            // blur.
            float theta = 6.0f;


            return (float)((1.0 / Math.Sqrt(2 * Math.PI * theta)) *
                            Math.Exp(-(n * n) / (2 * theta * theta)));
        }
    }


}
