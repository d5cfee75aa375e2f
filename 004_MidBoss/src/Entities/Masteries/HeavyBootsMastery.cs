/*
 * Ties the Kick ability to heavy boots. It applies to BaseHeavyBoots items with a 10% proc chance.
 * Its description shows the kick damage range the player would get with the given item. The proc
 * multiplier rises by one while the player holds the GoreKick unique bonus.
 */
using System;
using Galsavel.Framework.AI;
using MidBoss.Combat;
using MidBoss.Entities.Abilities;
using MidBoss.Entities.Attributes;
using MidBoss.Entities.Masteries.Effects;
using MidBoss.Entities.StatusEffects;
using MidBoss.Items;
using MidBoss.Items.Equipment;
using MidBoss.PC;
using Microsoft.Xna.Framework;

namespace MidBoss.Entities.Masteries
{
	public class HeavyBootsMastery : ItemMastery
	{
		public const double Chance = 0.1;

		public HeavyBootsMastery()
			: base(new Kick())
		{
			
		}

		public override Type ItemType
		{
			get
			{
				return typeof(BaseHeavyBoots);
			}
		}

		public override double ProcChance
		{
			get
			{
				return Chance;
			}
		}
		
		public override string GetDescription(IItem item)
		{
			// GetKickDamage is evaluated twice for the player's mobile with this item: Item1
			// supplies the lower bound and Item2 the upper bound of the damage string.
			return Description + Environment.NewLine +
				Ability.GetDamageString(
				KickAttack.GetKickDamage(
				   Engine.Player.Mobile, item).Item1,
				KickAttack.GetKickDamage(
				   Engine.Player.Mobile, item).Item2,
				   BaseAttack.DamageTypeToString(DamageType.Physical),
					false
				);
		}

		protected override double GetProcMultiplier(bool isReroll = false)
		{
			// A flat 1 is added to whatever the base returns, so with GoreKick a base multiplier
			// of 1 becomes 2; without it the base value passes through unchanged.
			double mod = Engine.Player.HasUniqueBonus(UniqueBonusType.GoreKick)
						 ? 1 : 0;

			return base.GetProcMultiplier(isReroll) + mod;
		}
	}
}
