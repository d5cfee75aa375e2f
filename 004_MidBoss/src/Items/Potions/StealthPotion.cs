/*
 * Adds a StealthBoost buff to the user of this beneficial potion, logs the boost for the player
 * only, and returns BasePotion.OnUse's result. PotionDesc joins StealthBoost.BuffDesc with a fixed
 * 15-turn note, matching MarkingPotion's penalty wording.
 */
using Microsoft.Xna.Framework;
using MidBoss.Entities;
using MidBoss.Entities.Attributes;
using MidBoss.Entities.StatusEffects;
using MidBoss.GUI;

namespace MidBoss.Items.Potions
{
	[MidBoss.Spawnable("Stealth Potion")]
	public class StealthPotion : BasePotion
    {
        public override PotionType PotionType
        {
            get { return PotionType.Stealth; }
        }

		public override string PotionDesc
		{
			get { return StealthBoost.BuffDesc + " Lasts " + 15 + " turns."; }
		}

		public override string OnscreenText
		{
			get { return "Stealthy"; }
		}

		public override bool Beneficial
		{
			get { return true; }
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="StealthPotion"/> class.
		/// </summary>
		/// <param name="id">The id.</param>
		public StealthPotion(long? id = null)
            : base(id)
        {
        }

        public override bool OnUse(IMobile mobile)
        {
            // The boost is built with default arguments, so the 15 turns in PotionDesc is text
            // only; each use adds a new instance.
            mobile.Buffs.Add(new StealthBoost());
            if (mobile.IsPlayer)
                GameLog.Write(Engine.Colors.BeneficialLog, string.Format("Potion boosts Stealth."));

            return base.OnUse(mobile);
        }
    }
}
