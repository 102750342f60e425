/*
 * Base class for a scripted area with a radius and a centre. Update adds each frame's elapsed time
 * to LifeTime and Draw draws nothing. Subclasses can override both methods and set Dead when they
 * are finished.
 */
using Microsoft.Xna.Framework;

namespace Fields
{
    /// <summary>
    /// Fields are scripted activities occuring in the level
    /// a.k.a Special cases.
    /// </summary>
    public class Field
    {
        protected FieldsGame game;

        public float Radius;
        public Vector3 Center;
        public float LifeTime;
        public bool Dead;

        public Field(float radius, Vector3 center, FieldsGame game)
        {
            this.game = game;
            this.Radius = radius;
            this.Center = center;
            this.LifeTime = 0f;
        }

        public virtual void Update(float dt)
        {
            LifeTime += dt;
        }

        public virtual void Draw()
        {

        }

    }
}
