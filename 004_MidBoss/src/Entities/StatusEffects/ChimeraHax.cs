/*
 * Status effect that turns its target's death into a queued stage advance on a Chimera.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Galsavel.Framework;
using Galsavel.Framework.Xna;
using System;
using System.Collections.Generic;


namespace MidBoss.Entities.StatusEffects
{
    public class ChimeraHax : StatusEffect
    {
        private const string name = "Chimera Hax";
        /// <summary>
        /// A new application replaces an existing one instead of stacking.
        /// </summary>
        private const StatusStackType stacking = StatusStackType.Replace;

        public ChimeraHax()
            : base(null, name, null, stacking, TimeSpan.FromSeconds(0), true, true, 0, 0, true, false, null, false, false, null, 0, 0, null)
        { }

        #region Constants

        public static string BuffName
        {
            get { return name; }
        }

        public static string BuffDesc
        {
            get { return "Chimera is a filthy hacker."; }
        }
        #endregion

        protected override string GetDesc()
        {
            return BuffDesc;
        }

        /// <summary>
        /// Does nothing without a target; otherwise it cancels the death first, and the target must
        /// be a Chimera for the cast to succeed.
        /// </summary>
        public override void OnDyingEffects(ref bool cancelDeath, IMobile source, IEnumerable<IEntity> allSources = null)
        {
            if (Target == null)
                return;

            cancelDeath = true;
            ((Chimera)(object)Target).QueueStageAdvance();
        }
    }
}
