/*
 * An allied actor with run and roll speed 3 that switches between the "Run" and "Run2" clips
 * depending on whether it is aiming. It keeps its place in the stride across the switch.
 */
using System;
using SkinnedModel;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Fields.Actors
{
    public class Friendly : Actor
    {
        protected Texture2D mainTexture;
        private Matrix[] armMats;

        protected override void InitParams()
        {
            base.InitParams();
            runSpeed = 3;
            rollSpeed = 3;
        }

        protected override Actor GetClone()
        {
            return new Friendly();
        }

        public Friendly()
        {
        }

        public Friendly(string AssetPath, FieldsGame game)
            : base(AssetPath, game)
        {
        }

        public override void Update(float dt)
        {
            // Taken before any clip change so the new clip can resume at the same point in its
            // timeline.
            TimeSpan time = animationPlayer.CurrentTime;
            if (Aiming)
            {
                if (animationPlayer.CurrentClip == skinningData.AnimationClips["Run"])
                {
                    animationPlayer.StartClip(skinningData.AnimationClips["Run2"]);
                    // With the relative flag false, the time is absolute, so the new clip seeks to
                    // where the old one had got to instead of starting from zero.
                    animationPlayer.Update(time, false, Matrix.Identity);
                }
            }
            else
            {
                if (animationPlayer.CurrentClip == skinningData.AnimationClips["Run2"])
                {
                    animationPlayer.StartClip(skinningData.AnimationClips["Run"]);
                    animationPlayer.Update(time, false, Matrix.Identity);
                }
            }

            // Runs after the switch so the base update animates the clip chosen here.
            base.Update(dt);
        }
    }
}
