using Microsoft.Xna.Framework;

namespace Fields
{
    /// <summary>
    /// A camp fire: a flame emitter fixed at one point, rising, that burns until the level
    /// restarts.
    /// </summary>
    class Fire : FireBlast
    {
        public Fire(Vector3 position, int count, FieldsGame game)
            : base(count, game)
        {
            Initialize(position, Vector3.Up);
        }
    }
}
