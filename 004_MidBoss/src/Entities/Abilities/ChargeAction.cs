/*
 * Moves a mobile to a destination supplied by a callback when the action starts. The mobile's tile
 * changes at once while its drawn position is kept, and the action counts as ended as soon as it
 * has started.
 */
using System;
using MidBoss.Combat;
using MidBoss.Graphics;
using Galsavel.Framework;

namespace MidBoss.Entities.Abilities
{
    public class ChargeAction : GameAction
    {
        private IAttackable target;
        private GetChargeDestinationHandler getter;

        public ChargeAction(IMobile source, IAttackable target, GetChargeDestinationHandler getter)
            : base(source)
        {
            this.target = target;
            this.getter = getter;
        }

        public override void Start()
        {
            base.Start();

            var dest = getter();

            // If the source already stands on the destination, nothing moves.
            if (dest == Source.Position)
                return;

            var oldPos = Source.DisplayPosition;

            if (!Source.TryMoveTo(dest, true, false))
            {
                Cancel();
                if (Source.IsPlayer)
                    GUI.GameLog.Write("Charge failed.");
                return;
            }
            // Restoring the old DisplayPosition keeps the sprite in place even though the mobile's
            // tile has changed.
            Source.DisplayPosition = oldPos;
        }

        public override void Update(TimeSpan totalGameTime)
        {
        }

        public override bool Pauses
        {
            get { return true; }
        }

        public override bool Ended
        {
            get
            {
                return base.Ended || started;
            }
        }
    }
}
