/*
 * Marks mastery effects as rerolls for chosen item types. Each subclass fills the shared type set
 * in its constructor, and the base class answers IsReroll by looking up the mastery's item type in
 * that set; it never reports itself as an attack.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MidBoss.Combat;
using MidBoss.Entities.Masteries;
using MidBoss.Items.Equipment;

namespace MidBoss.Entities.Masteries.Effects
{
	public abstract class RerollProc : MasteryEffect
	{
		public override bool IsAttack
		{
			get
			{
				return false;
			}
		}

		/// <summary>
		/// Matches by exact Type equality, so a mastery whose ItemType is a subclass of a listed
		/// type does not count. The source argument is not used.
		/// </summary>
		public override bool IsReroll(IMobile source, ItemMastery mastery)
		{
			return ProcTypes.Contains(mastery.ItemType);
		}

		/// <summary>
		/// Filled by each subclass constructor. Being public, it can be extended later, and
		/// duplicate additions are ignored.
		/// </summary>
		public HashSet<Type> ProcTypes = new HashSet<Type>();
	}

	public class RerollStaffProc : RerollProc
	{
		public RerollStaffProc()
		{
			ProcTypes.Add(typeof(BaseWand));
			ProcTypes.Add(typeof(BaseStaff));
		}

		public override string Name
		{
			get
			{
				return "Reroll staff proc";
			}
		}
	}

	public class RerollArmorProc : RerollProc
	{
		public RerollArmorProc()
		{
			ProcTypes.Add(typeof(BasePlateArmor));
			ProcTypes.Add(typeof(BaseLeatherArmor));
			ProcTypes.Add(typeof(BaseClothArmor));
			ProcTypes.Add(typeof(BaseHeavyBoots));
			ProcTypes.Add(typeof(BaseLightBoots));
		}

		public override string Name
		{
			get
			{
				return "Reroll armor proc";
			}
		}
	}

	public class RerollWeaponProc : RerollProc
	{
		public RerollWeaponProc()
		{
			ProcTypes.Add(typeof(BaseAxe));
			ProcTypes.Add(typeof(BaseDagger));
			// Shields sit in the weapon set, not the armor set, so shield masteries trigger this
			// proc.
			ProcTypes.Add(typeof(BaseShield));
			ProcTypes.Add(typeof(BaseSword));
			ProcTypes.Add(typeof(BaseTwoHandedAxe));
			ProcTypes.Add(typeof(BaseTwoHandedSword));
		}

		public override string Name
		{
			get
			{
				return "Reroll weapon proc";
			}
		}
	}
}
