/*
 * Static scenery actor: three times scale, "nuetral" alignment, not targetable, a thud sound when
 * shot, and an Update that only rebuilds its rotation.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using SkinnedModel;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Input;

namespace Fields.Actors
{
    class Tree : Actor
    {
        protected override void InitParams()
        {
            base.InitParams();
            Automation.Alignment = "nuetral";
            scale = 3;
            // At scale 3 the sphere is centred 45 units up with radius 45, so its bottom sits at
            // the model origin.
            boundingSphere = new BoundingSphere(new Vector3(0, scale*15, 0), scale*15);
            Targetable = false;
        }

        public override void Action(string action)
        {
            switch (action)
            {
                case "shot":
                    // The shot is handled entirely here and not passed to base.
                    game.audioEngine.Play3D("thud2", position);
                    break;
                default:
                    base.Action(action);
                    break;
            }
        }

        public override void Update(float dt)
        {
            // base.Update is not called; only rotation is rebuilt, turned half a turn (pi) from
            // rotationY.
            rotation = Matrix.CreateRotationY (rotationY+Helper.pi);
        }

        protected override Actor GetClone()
        {
            return new Tree();
        }

        //constuctors
        public Tree() { }
        public Tree(string AssetPath,  FieldsGame game)
            :base(AssetPath,game)
        {
        }
    }
}
