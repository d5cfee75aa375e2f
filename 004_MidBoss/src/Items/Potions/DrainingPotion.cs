/*
 * Lowers the user's mana by an amount GetResourceEffect derives from the mana resource, logs the
 * loss for the player only, and returns BasePotion.OnUse's result. Beneficial is not overridden
 * here.
 */
using Microsoft.Xna.Framework;
using MidBoss.Entities;
using MidBoss.Entities.Attributes;
using MidBoss.Entities.StatusEffects;
using MidBoss.GUI;

namespace MidBoss.Items.Potions
{
	[MidBoss.Spawnable("Draining Potion")]
	public class DrainingPotion : BasePotion
    {
        public override PotionType PotionType
        {
            get { return PotionType.Draining; }
        }

		public override string PotionDesc
		{
			get { return "Drains 15 + 15% mana."; }
		}

		public override string OnscreenText
		{
			get { return "-Mana"; }
		}

        /// <summary>
        /// Initializes a new instance of the <see cref="DrainingPotion"/> class.
        /// </summary>
        /// <param name="id">The id.</param>
        public DrainingPotion(long? id = null)
            : base(id)
        {
        }

        public override bool OnUse(IMobile mobile)
        {
			// The earlier value lets the log report how much mana really left the pool.
			int previousMana = mobile.Mana.Value;
			// Mana is lowered by writing Current directly; the 15 and 0.15 mirror the "15 + 15%"
			// in PotionDesc.
			mobile.Mana.Current -= GetResourceEffect(mobile.Mana, 15, 0.15, false);
			if (mobile.IsPlayer)
				GameLog.Write(Engine.Colors.DetrimentalLog, string.Format("Potion drains {0} mana.", previousMana - (int)mobile.Mana));

            return base.OnUse(mobile);
        }
    }
}
