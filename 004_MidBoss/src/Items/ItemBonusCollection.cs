/*
 * Stores equipment bonuses in insertion order, each tagged with the item rarity it was added
 * under, while enumeration yields only the bonuses. Entries are removed one at a time by reference
 * or all at once by rarity, and Bonuses hands out the live list itself.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
namespace MidBoss.Items
{
	public class ItemBonusCollection : IEnumerable<IEquipmentBonus>, IEnumerable
	{
		/// <summary>
		/// As a struct, two values are equal when both fields are equal, which Contains(rarity,
		/// bonus) relies on.
		/// </summary>
		public struct ItemBonus
		{
			public readonly ItemRarity Rarity;
			public readonly IEquipmentBonus Bonus;

			public ItemBonus(ItemRarity rarity, IEquipmentBonus bonus)
			{
				Rarity = rarity;
				Bonus = bonus;
			}
		}

		private List<ItemBonus> bonuses;

		public ItemBonusCollection()
		{
			bonuses = new List<ItemBonus>();
		}

		public IEnumerator<IEquipmentBonus> GetEnumerator()
		{
			foreach (var bonus in bonuses)
				yield return bonus.Bonus;
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}

		public void Insert(int index, ItemRarity rarity, IEquipmentBonus bonus)
		{
			bonuses.Insert(index, new ItemBonus(rarity, bonus));
		}

		public void Add(ItemRarity rarity, IEquipmentBonus bonus)
		{
			bonuses.Add(new ItemBonus(rarity, bonus));
		}

		public void AddRange(ItemRarity rarity, IEnumerable<IEquipmentBonus> enumerable)
		{
			foreach (var bonus in enumerable)
				Add(rarity, bonus);
		}

		public void Clear()
		{
			bonuses.Clear();
		}

		public bool Contains(ItemRarity rarity, IEquipmentBonus bonus)
		{
			return bonuses.Contains(new ItemBonus(rarity, bonus));
		}

		/// <summary>
		/// Compares by reference, so a null argument returns false even when a null bonus is
		/// stored.
		/// </summary>
		public bool Contains(IEquipmentBonus bonus)
		{
			return bonuses.Where(b => b.Bonus == bonus)
				.Select(b => b.Bonus)
				.FirstOrDefault() != null;
		}

		public int Count
		{
			get
			{
				return bonuses.Count;
			}
		}

		/// <summary>
		/// Returns false for a null or absent bonus; otherwise removes only the first entry holding
		/// it.
		/// </summary>
		public bool Remove(IEquipmentBonus bonus)
		{
			var match = bonuses.Where(b => b.Bonus == bonus)
				.Select(b => b.Bonus)
				.FirstOrDefault();

			if (match == null)
				return false;

			for (var i = 0; i < bonuses.Count; i++)
			{
				if (bonuses[i].Bonus == match)
				{
					bonuses.RemoveAt(i);
					return true;
				}
			}

			return false;
		}

		public void RemoveAll(ItemRarity rarity)
		{
			// Entries are removed inside the loop, so iteration goes through SafeEnumerate rather
			// than the list itself.
			foreach (var bonus in bonuses.SafeEnumerate())
			{
				if (bonus.Rarity == rarity)
					bonuses.Remove(bonus);
			}
		}

		public List<ItemBonus> Bonuses
		{
			get
			{
				return this.bonuses;
			}
		}
	}
}
