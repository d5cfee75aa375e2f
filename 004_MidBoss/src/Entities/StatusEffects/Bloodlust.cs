/*
 * Passive buff with no timer of its own that reacts to damage taken by giving its bearer a fresh
 * Regeneration buff, so healing follows each hit.
 */
using MidBoss.Combat;

namespace MidBoss.Entities.StatusEffects
{
	public class Bloodlust : StatusEffect
    {
        #region Constants

        private const string name = "Bloodlust";
        private const StatusStackType stacking = StatusStackType.None;

        #endregion

		#region Constructors

		public Bloodlust() :
			base(null, name, "status_bloodlust", stacking, System.TimeSpan.Zero, true) 
		{}

		#endregion

		protected override string GetDesc() => BuffDesc;

        /// <summary>
        /// Runs once for each damage event, and each call adds a new Regeneration instance. Any
        /// merging with an existing one is left to how the buff list handles Regeneration's
        /// stacking type.
        /// </summary>
        public override void OnDamagedEffects(IMobile attacker, DamageType damageType, bool critical, bool isProc)
		{
			if (this.Target == null)
			{
				return;
			}

			this.Target.Buffs.Add(new Regeneration());
        }

        #region Properties

        public static string BuffName => name;

        public static string BuffDesc => "Gain regeneration whenever you take damage. " + Regeneration.BuffDesc;

        #endregion
    }
}
