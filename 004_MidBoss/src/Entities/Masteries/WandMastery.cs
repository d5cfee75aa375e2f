/*
 * Grants the ManaSheathe effect to wielders of BaseWand items through the shared ItemMastery
 * logic, with a fixed 20% proc chance kept in the Chance constant and returned by ProcChance.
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
	public class WandMastery : ItemMastery
	{
		public const double Chance = 0.2;

		public WandMastery()
			: base(new ManaSheathe())
		{
			
		}

		public override Type ItemType
		{
			get
			{
				return typeof(BaseWand);
			}
		}

		public override double ProcChance
		{
			get
			{
				return Chance;
			}
		}
	}
}
