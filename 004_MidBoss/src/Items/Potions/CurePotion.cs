/*
 * Removes Poison buffs from the mobile that uses this beneficial potion, logs the cure only for
 * the player, and returns the result of BasePotion.OnUse. Buffs of every other type are left in
 * place.
 */
using Microsoft.Xna.Framework;
using MidBoss.Entities;
using MidBoss.Entities.Attributes;
using MidBoss.Entities.StatusEffects;
using MidBoss.GUI;
using System.Collections.Generic;

namespace MidBoss.Items.Potions
{
	[MidBoss.Spawnable("Cure Potion")]
	public class CurePotion : BasePotion
    {
        public override PotionType PotionType
        {
            get { return PotionType.Cure; }
        }

		public override string PotionDesc
		{
			get { return "Cures poison."; }
		}

		public override string OnscreenText
		{
			get { return "Cured"; }
		}

		public override bool Beneficial
		{
			get { return true; }
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="CurePotion"/> class.
		/// </summary>
		/// <param name="id">The id.</param>
		public CurePotion(long? id = null)
            : base(id)
        {
        }

        public override bool OnUse(IMobile mobile)
        {
            // Each buff is tested by runtime type with `is`, so a buff whose type derives from
            // Poison also matches and is removed.
            foreach (var buff in mobile.Buffs)
            {
                if (buff is Poison)
                    mobile.Buffs.Remove(buff);
            }
            // Entity.FormatName supplies the mobile's name for the message; when a non-player
            // mobile is cured, nothing is logged.
            if (mobile.IsPlayer)
                GameLog.Write(Engine.Colors.BeneficialLog, string.Format("Potion cures {0} of poison.", Entity.FormatName(mobile, true)));

            return base.OnUse(mobile);
        }
    }
}
