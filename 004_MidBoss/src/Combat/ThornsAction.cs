using Galsavel.Framework.Xna;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna;
using Galsavel.Framework;
using Microsoft.Xna.Framework;
using MidBoss.Entities;
using MidBoss.Entities.StatusEffects;
using MidBoss.GUI;
using MidBoss.Items;
using System;

namespace MidBoss.Combat
{
    /// <summary>
    /// A game action representing a thorn defense reflect.
    /// </summary>
    public class ThornsAction : GameAction
    {
        private IAttackable target;
        private int damage;
        
        public ThornsAction(IMobile source, IAttackable target, int damage) : base(source)
        { 
            this.target = target;
            this.damage = damage;
        }

        /// <summary>
        /// Start the action.
        /// </summary>
        public override void Start()
        {
            base.Start();
            // Nothing is reflected if the action was cancelled or the target is no longer valid
            // for this source.
            if (!this.Cancelled && BaseAttack.IsValidTarget(this.target, this.Source))
            {
                Vector2 dir = this.target.Position.ToVector2() - this.Source.Position.ToVector2();
                // Normalizing a zero vector yields NaN, so the direction is left at zero when
                // source and target share a tile. For example, a target at (5, 3) and a source at
                // (2, 3) give (1, 0).
                if (dir != Vector2.Zero) dir.Normalize();
                GameLog.Write(Engine.Colors.GetLogColor(true, this.Source, this.target), Entity.FormatName(this.Source) + " reflected " + this.damage + " damage onto " + Entity.FormatName(this.target, true, this.Source));
                // Damage is applied once, inside Start. Ended is true as soon as the action has
                // started, and Pauses is false, so play never waits on it.
                this.target.TakeDamage(this.damage, false, true, DamageType.Physical, dir, this.Source);
            }
        }

        /// <summary>
        /// Update the action.
        /// </summary>
        public override void Update(TimeSpan totalGameTime)
        {
            
        }

        /// <summary>
        /// Gets whether the action has ended.
        /// </summary>
        public override bool Ended { get { return base.Ended || this.started; } }

        /// <summary>
        /// Returns that this action doesn't pause.
        /// </summary>
        public override bool Pauses { get { return false; } }

    }
}
