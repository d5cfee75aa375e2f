/*
 * Restores mana to the user through IMobile.GainMana, with an amount GetResourceEffect takes from
 * the mana resource, then logs the gain for the player only and returns BasePotion.OnUse's result.
 */
using Microsoft.Xna.Framework;
using MidBoss.Entities;
using MidBoss.Entities.Attributes;
using MidBoss.Entities.StatusEffects;
using MidBoss.GUI;

namespace MidBoss.Items.Potions
{
	[MidBoss.Spawnable("Mana Potion")]
	public class ManaPotion : BasePotion
	{
		public override PotionType PotionType
		{
			get { return PotionType.Mana; }
		}

		public override string PotionDesc
		{
			get { return "Restores 20 + 15% mana."; }
		}

		public override string OnscreenText
		{
			get { return "+Mana"; }
		}

		public override bool Beneficial
		{
			get { return true; }
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="ManaPotion"/> class.
		/// </summary>
		/// <param name="id">The id.</param>
		public ManaPotion(long? id = null)
			: base(id)
		{
		}

		public override bool OnUse(IMobile mobile)
		{
			int previousMana = mobile.Mana.Value;
			// Unlike the stamina potions, this goes through GainMana instead of writing Current;
			// 20 and 0.15 match "20 + 15%" in PotionDesc.
			mobile.GainMana(GetResourceEffect(mobile.Mana, 20, 0.15, true));
			if (mobile.IsPlayer)
				GameLog.Write(Engine.Colors.BeneficialLog, string.Format("Potion restores {0} mana.", (int)mobile.Mana - previousMana));

			return base.OnUse(mobile);
		}
	}
}
