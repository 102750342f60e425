namespace Fields
{
    /// <summary>
    /// Base of every particle effect that ParticleEngine queues on its workers and draws.
    /// </summary>
    public class ParticleParent
    {
        public bool Dead;

        public virtual void Update()
        {
        }

        public virtual void Draw()
        {
        }
    }
}
