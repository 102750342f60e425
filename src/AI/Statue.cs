using System;

namespace Fields.AI
{
    /// <summary>
    /// Stands still without a target and does nothing.
    /// </summary>
    public class Statue : Behaviour
    {
        public Statue(Automation automation, Actor actor, FieldsGame game)
            : base(automation, actor, game)
        {
        }

        /// <summary>
        /// A woken warrior sent back to being a statue would otherwise keep running and aiming.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
            actor.TargetedActor = -1;
            actor.Action("stop");
        }
    }
}
