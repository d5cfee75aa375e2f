/*
 * Attaches a Poison status effect to the user of this harmful potion, logs it with the mobile's
 * formatted name for the player only, and returns BasePotion.OnUse's result. Beneficial is not
 * overridden, so the base value applies.
 */
using Microsoft.Xna.Framework;
using MidBoss.Entities;
using MidBoss.Entities.Attributes;
using MidBoss.Entities.StatusEffects;
using MidBoss.GUI;
using System;

namespace MidBoss.Items.Potions
{
	[MidBoss.Spawnable("Poison Potion")]
	public class PoisonPotion : BasePotion
    {
        public override PotionType PotionType
        {
            get { return PotionType.Poison; }
        }

		public override string PotionDesc
		{
			get { return "Inflicts poison. Lasts 8 turns."; }
		}

		public override string OnscreenText
		{
			get { return "Poisoned"; }
		}

        /// <summary>
        /// Initializes a new instance of the <see cref="PoisonPotion"/> class.
        /// </summary>
        /// <param name="id">The id.</param>
        public PoisonPotion(long? id = null)
            : base(id)
        {
        }

        public override bool OnUse(IMobile mobile)
        {
			// The Poison gets an 8-second TimeSpan and the poisoned mobile itself as its second
			// argument; MinimumDamage is set to 2 through the initializer once construction is
			// done.
			var buff = new Poison(TimeSpan.FromSeconds(8), mobile) { MinimumDamage = 2 };
			mobile.Buffs.Add(buff);
			if (mobile.IsPlayer)
				GameLog.Write(Engine.Colors.DetrimentalLog, string.Format("Potion poisons {0}.", Entity.FormatName(mobile, true)));

            return base.OnUse(mobile);
        }
    }
}
