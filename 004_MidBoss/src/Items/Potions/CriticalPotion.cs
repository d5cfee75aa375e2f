/*
 * Grants a beneficial potion effect: using it adds a new CriticalBoost buff to the mobile, writes
 * a log line only when that mobile is the player, and then returns whatever BasePotion.OnUse
 * reports. Its description reuses CriticalBoost.BuffDesc and appends a fixed turn count.
 */
using Microsoft.Xna.Framework;
using MidBoss.Entities;
using MidBoss.Entities.Attributes;
using MidBoss.Entities.StatusEffects;
using MidBoss.GUI;

namespace MidBoss.Items.Potions
{
	[MidBoss.Spawnable("Critical Potion")]
	public class CriticalPotion : BasePotion
	{
		public override PotionType PotionType
		{
			get { return PotionType.Critical; }
		}

		public override string PotionDesc
		{
			get { return CriticalBoost.BuffDesc + " Lasts " + 10 + " turns."; }
		}

		public override string OnscreenText
		{
			get { return "Crit Up"; }
		}

		public override bool Beneficial
		{
			get { return true; }
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="CriticalPotion"/> class.
		/// </summary>
		/// <param name="id">The id.</param>
		public CriticalPotion(long? id = null)
			: base(id)
		{
		}

		public override bool OnUse(IMobile mobile)
		{
			// A fresh CriticalBoost is built with default arguments on every use, so the 10 turns
			// in PotionDesc is only text and is not passed to the buff.
			mobile.Buffs.Add(new CriticalBoost());
			if (mobile.IsPlayer)
				GameLog.Write(Engine.Colors.BeneficialLog, string.Format("Potion boosts Critical."));

			return base.OnUse(mobile);
		}
	}
}
