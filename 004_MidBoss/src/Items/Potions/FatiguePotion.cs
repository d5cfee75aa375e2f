/*
 * Lowers the user's stamina by an amount GetResourceEffect derives from the stamina resource, logs
 * the loss for the player only, and returns BasePotion.OnUse's result. Beneficial is not
 * overridden, so the base value applies.
 */
using Microsoft.Xna.Framework;
using MidBoss.Entities;
using MidBoss.Entities.Attributes;
using MidBoss.Entities.StatusEffects;
using MidBoss.GUI;

namespace MidBoss.Items.Potions
{
	[MidBoss.Spawnable("Fatigue Potion")]
	public class FatiguePotion : BasePotion
    {
        public override PotionType PotionType
        {
            get { return PotionType.Fatigue; }
        }

		public override string PotionDesc
		{
			get { return "Drains 15 + 15% stamina."; }
		}

		public override string OnscreenText
		{
			get { return "-Stamina"; }
		}

        /// <summary>
        /// Initializes a new instance of the <see cref="FatiguePotion"/> class.
        /// </summary>
        /// <param name="id">The id.</param>
        public FatiguePotion(long? id = null)
            : base(id)
        {
        }

        public override bool OnUse(IMobile mobile)
        {
			// Stamina is sampled first so the log reports the real drop, not the requested amount.
			int previousStamina = mobile.Stamina.Value;
			// Current is written directly; 15 and 0.15 match the "15 + 15%" in PotionDesc and must
			// change with it.
			mobile.Stamina.Current -= GetResourceEffect(mobile.Stamina, 15, 0.15, false);
			if (mobile.IsPlayer)
				GameLog.Write(Engine.Colors.DetrimentalLog, string.Format("Potion drains {0} stamina.", previousStamina - (int)mobile.Stamina));

            return base.OnUse(mobile);
        }
    }
}
