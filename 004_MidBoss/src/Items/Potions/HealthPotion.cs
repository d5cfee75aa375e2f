/*
 * Heals the user through IMobile.Heal by an amount GetResourceEffect computes from health, then
 * logs the gain for the player only and returns BasePotion.OnUse's result. No OnscreenText
 * override is made, so the base text is used.
 */
using Microsoft.Xna.Framework;
using MidBoss.Entities;
using MidBoss.Entities.Attributes;
using MidBoss.Entities.StatusEffects;
using MidBoss.GUI;

namespace MidBoss.Items.Potions
{
	[MidBoss.Spawnable("Health Potion")]
	public class HealthPotion : BasePotion
    {
        public override PotionType PotionType
        {
            get { return PotionType.Health; }
        }

		public override string PotionDesc
		{
			get { return "Restores 25 + 15% health."; }
		}

		public override bool Beneficial
		{
			get { return true; }
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="HealthPotion"/> class.
		/// </summary>
		/// <param name="id">The id.</param>
		public HealthPotion(long? id = null)
            : base(id)       
        {
        }

        public override bool OnUse(IMobile mobile)
        {
			int previousHealth = mobile.Health.Value;
			// 25 and 0.15 are the "25 + 15%" from PotionDesc; the restoring potions in these files
			// pass true as the last GetResourceEffect argument, and the draining ones pass false.
			mobile.Heal(GetResourceEffect(mobile.Health, 25, 0.15, true), mobile, false);
			// The logged amount is the health after minus the health before, so if the applied
			// heal differs from the request, the log shows the real change.
			if (mobile.IsPlayer)
				GameLog.Write(Engine.Colors.BeneficialLog, string.Format("Potion restores {0} health.", (int)mobile.Health - previousHealth));

            return base.OnUse(mobile);
        }
    }
}
