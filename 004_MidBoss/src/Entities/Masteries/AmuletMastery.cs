/*
 * Amulet mastery: any BaseAmulet qualifies, and so does a MultipurposeJewelry item, with a reroll
 * armor proc as the effect at a base 0.5 chance. Because IsReroller is true, GetRolls can offer it
 * as an extra roll, and its description marks the chance with an x prefix.
 */
using System;
using MidBoss.Entities.Masteries.Effects;
using MidBoss.Items;
using MidBoss.Items.Equipment;
using MidBoss.Items.Unique;

namespace MidBoss.Entities.Masteries
{
	public class AmuletMastery : ItemMastery
	{
		public const double Chance = 0.5;

		public AmuletMastery() : base(new RerollArmorProc()) { }

		public override Type ItemType { get { return typeof(BaseAmulet); } }

		public override double ProcChance { get { return Chance; } }

		public override string Description
		{
			get { return this.Effect.Name + " (x" + this.ProcChance.ToPercentage() + " chance)"; }
		}

		public override bool CheckMastery(IItem item)
		{
			return base.CheckMastery(item) || item is MultipurposeJewelry;
		}

		public override bool IsReroller
		{
			get { return true; }
		}
	}
}
