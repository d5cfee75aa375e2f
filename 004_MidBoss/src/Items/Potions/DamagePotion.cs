/*
 * Deals physical damage to the mobile that uses this harmful potion, sized by GetResourceEffect
 * from the mobile's health, then reports the damage to the log for the player only. No Beneficial
 * or OnscreenText override is made, so the base values apply.
 */
using Microsoft.Xna.Framework;
using MidBoss.Combat;
using MidBoss.Entities;
using MidBoss.Entities.Attributes;
using MidBoss.Entities.StatusEffects;
using MidBoss.GUI;

namespace MidBoss.Items.Potions
{
	[MidBoss.Spawnable("Damage Potion")]
	public class DamagePotion : BasePotion
    {
        public override PotionType PotionType
        {
            get { return PotionType.Damage; }
        }

		public override string PotionDesc
		{
			get { return "Inflicts 15 + 5% damage."; }
		}

        /// <summary>
        /// Initializes a new instance of the <see cref="DamagePotion"/> class.
        /// </summary>
        /// <param name="id">The id.</param>
        public DamagePotion(long? id = null)
            : base(id)
        {
        }

        public override bool OnUse(IMobile mobile)
        {
			// Health is read before the hit so the log can show the change actually applied rather
			// than the requested amount.
			int previousHealth = mobile.Health.Value;
			// The 15 and 0.05 here are the "15 + 5%" in PotionDesc, so the two must be changed
			// together.
			mobile.TakeDamage(GetResourceEffect(mobile.Health, 15, 0.05, false), false, false, DamageType.Physical, Vector2.Zero, mobile, null, true);
			if (mobile.IsPlayer)
				GameLog.Write(Engine.Colors.DetrimentalLog, string.Format("Potion inflicted {0} damage.", previousHealth - (int)mobile.Health));

            return base.OnUse(mobile);
        }
    }
}
