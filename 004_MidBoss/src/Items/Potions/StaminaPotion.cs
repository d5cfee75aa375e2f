/*
 * Restores stamina to the user of this beneficial potion by an amount GetResourceEffect derives
 * from the stamina resource, logs the gain for the player only, and returns BasePotion.OnUse's
 * result.
 */
using Microsoft.Xna.Framework;
using MidBoss.Entities;
using MidBoss.Entities.Attributes;
using MidBoss.Entities.StatusEffects;
using MidBoss.GUI;

namespace MidBoss.Items.Potions
{
	[MidBoss.Spawnable("Stamina Potion")]
    public class StaminaPotion : BasePotion
    {
        public override PotionType PotionType 
        {
            get { return PotionType.Stamina; }
        }

		public override string PotionDesc
		{
			get { return "Restores 15 + 15% stamina."; }
		}

		public override string OnscreenText
		{
			get { return "+Stamina"; }
		}

		public override bool Beneficial
		{
			get { return true; }
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="StaminaPotion"/> class.
		/// </summary>
		/// <param name="id">The id.</param>
		public StaminaPotion(long? id = null)
            : base(id)
        {
        }

        public override bool OnUse(IMobile mobile)
        {
			// Stamina before the change is kept so the log can report the real gain.
			int previousStamina = mobile.Stamina.Value;
			// Current is raised directly rather than through a method like ManaPotion's GainMana;
			// 15 and 0.15 are the "15 + 15%" in PotionDesc, so change both together.
			mobile.Stamina.Current += GetResourceEffect(mobile.Stamina, 15, 0.15, true);
			if (mobile.IsPlayer)
				GameLog.Write(Engine.Colors.BeneficialLog, string.Format("Potion restores {0} stamina.", (int)mobile.Stamina - previousStamina));

            return base.OnUse(mobile);
        }
    }
}
