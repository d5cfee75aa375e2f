using System.Collections.Generic;
using MidBoss.Entities.Abilities;
using MidBoss.Entities.Masteries;

namespace MidBoss.Items
{
	/// <summary>
	/// Represents an item that can be equipped
	/// </summary>
	public interface IEquippable : IItem
	{
		IEnumerable<IEquipmentBonus> Bonuses { get; }
		IEnumerable<Ability> Abilities { get; }
		IEnumerable<ItemMastery> Masteries { get; }

		void AddAbility(Ability ability);
		void AddAbility(string name);
		void RemoveAbility(Ability ability);
		void RemoveAbility(string name);
		void AddMastery(ItemMastery mastery);
		void AddMastery(string name);
		void RemoveMastery(ItemMastery mastery);
		void RemoveMastery(string name);
		void AddBonus(IEquipmentBonus bonus);
		void RemoveBonus(IEquipmentBonus bonus);

		/// <summary>
		/// Collapses multiple bonuses into one bonuses with a cumulative summation.
		/// Example: [+5 Strength, +5 Strength] => [+10 Strength]
		/// </summary>
		void CollapseBonuses();

		/// <summary>
		/// Returns if the item has the cursed property
		/// </summary>
		/// <param name="obfuscated">Returns true if the masteries chekced are obfuscated</param>
		bool IsCursed(bool obfuscated = false);

		/// <summary>
		/// Returns if the item is unidentified or not
		/// </summary>
		/// <param name="raw">If true, will look at the unidentified property directly.
		/// False will also return false unless the item can even be identified</param>
		bool IsUnidentified(bool raw);

		bool IsGenericName { get; }

		/// <summary>
		/// Determines if the item is put away
		/// </summary>
		bool IsUnarmed { get; }
	}
}
