/*
 * A ring mastery whose effect rerolls weapon procs. It matches BaseRing items and also
 * MultipurposeJewelry, has a 50% chance, and marks itself as a reroller. Its description is built
 * from the effect name and that chance.
 */
using System;
using Galsavel.Framework.AI;
using MidBoss.Combat;
using MidBoss.Entities.Abilities;
using MidBoss.Entities.Attributes;
using MidBoss.Entities.Masteries.Effects;
using MidBoss.Entities.StatusEffects;
using MidBoss.Items;
using MidBoss.Items.Unique;
using MidBoss.Items.Equipment;
using MidBoss.PC;
using Microsoft.Xna.Framework;

namespace MidBoss.Entities.Masteries
{
	public class RingMastery : ItemMastery
	{
		public const double Chance = 0.5;

		public RingMastery()
			: base(new RerollWeaponProc())
		{
			
		}

		public override Type ItemType
		{
			get
			{
				return typeof(BaseRing);
			}
		}

		public override double ProcChance
		{
			get
			{
				return Chance;
			}
		}

		public override string Description
		{
			get
			{
				// ProcChance is rendered with ToPercentage at zero decimals, inside parentheses
				// after an "x".
				return Effect.Name + " (x" + ProcChance.ToPercentage(0) + " chance)";
			}
		}

		public override bool CheckMastery(IItem item)
		{
			// MultipurposeJewelry qualifies even when the base item-type check fails.
			return base.CheckMastery(item) || item is MultipurposeJewelry;
		}

		public override bool IsReroller
		{
			get
			{
				return true;
			}
		}
	}
}
