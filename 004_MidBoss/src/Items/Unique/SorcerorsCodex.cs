/*
 * Defines a unique shield that builds its bonuses with its own generator instead of a factory
 * shield roll. GenerateBonuses calls CreateBonuses at Epic, adds the bouncing-missile unique bonus
 * under Legendary and passes the set to ItemFactory.SetBonuses. CreateBonuses builds one bonus
 * list for the requested rarity, then one more for each roll allowed by ItemFactory.GetMaxRolls,
 * each at the next rarity returned by Rarity.ShiftLeft.
 */
using System;
using System.Collections.Generic;
using MidBoss.Entities.Attributes;
using MidBoss.Items.Equipment;

namespace MidBoss.Items.Unique
{
    [Spawnable("Sorceror's Codex")]
    public class SorcerorsCodex : BaseShield, IBonusGenerator
    {
        public class UniqueBonus : EquipmentUniqueBonus
        {
            public static double BounceChance { get { return 0.67; } }
            #region IDescriptorEntry implementation
            public override string Description { get { return "Sorceror's Codex causes magic missiles and arrows to have a " + BounceChance.ToPercentage () + " chance to bounce to one additional target."; } }
            #endregion
            
            public UniqueBonus ()
                : base (UniqueBonusType.SorcerorsCodex)
            {
            }
        }

        public override ItemRarity BaseRarity { get { return ItemRarity.Unique; } }
        public override string GraphicsResource { get { return "item_map_sorcerors_codex"; } }
        public override string InventoryGraphicsResource { get { return "item_inv_sorcerors_codex"; } }
        public SorcerorsCodex (long? id = null)
            : base (id)
        {
        }

        public void GenerateBonuses (int hazard, bool unidentified, bool cursed)
        {
            var itemRandom = this.GetRandom ();
            var bonuses = CreateBonuses (itemRandom, ItemRarity.Epic, hazard, unidentified, cursed);
            bonuses.Add (ItemRarity.Legendary, new UniqueBonus () { Unidentified = unidentified });
            ItemFactory.SetBonuses(bonuses,this);
        }
        
        public static ItemBonusCollection CreateBonuses (System.Random random, ItemRarity rarity, int hazard, bool unidentified, bool cursed)
        {
	        var bonuses = new ItemBonusCollection ();
	        var bonus = CreateBonus (random, rarity, hazard);
	        // Common-tier bonuses are marked unnamed and skip the unidentified and cursed roll.
	        // Every other tier goes through RollUnidentCursed.
	        if (rarity == ItemRarity.Common)
	        {
		        foreach (var b in bonus)
		        {
			        b.Named = false;
		        }
	        }
	        else
	        {
		        ItemFactory.RollUnidentCursed (random, bonus, unidentified ? (double?)null : -1, cursed ? (double?)null : -1);
	        }
	        bonuses.AddRange (rarity, bonus);
	
	        var nextRarity = Rarity.ShiftLeft (rarity);
	        var maxRolls = ItemFactory.GetMaxRolls (rarity);
	        for (var index = 0; index < maxRolls; index++)
	        {
		        // nextRarity advances before the bonus is built, so each pass uses a rarity one
		        // ShiftLeft further than the last. For example, starting from Epic, the first
		        // extra bonus uses ShiftLeft(Epic) and the second uses ShiftLeft of that.
		        var r = nextRarity;
		        nextRarity = Rarity.ShiftLeft (nextRarity);
		        // Raises hazard by how far r sits below rarity in enum value, clamped at 0 if r is
		        // not below it. A gap of 2 turns hazard 3 into 5.
		        var hazardBoost = Math.Max (0, (int)rarity - (int)r);
		        var b = CreateBonus (random, r, hazard + hazardBoost);
		        if (r == ItemRarity.Common)
		        {
			        foreach (var bo in b)
			        {
				        bo.Named = false;
			        }
		        }
		        else
		        {
			        ItemFactory.RollUnidentCursed (random, b, unidentified ? (double?)null : -1, cursed ? (double?)null : -1);
		        }
		        bonuses.AddRange (r, b);
	        }
	        return bonuses;
        }

/// <summary>
/// Returns a single Final modifier. Epic gives Spirit and Rare gives Power, both at the full
/// hazard. Uncommon gives Resistance at hazard minus 1. Any other rarity, Common and Legendary
/// included, falls through to Toughness at hazard minus 2.
/// </summary>
public static List<IEquipmentBonus> CreateBonus (System.Random random, ItemRarity rarity, int hazard)
{
	if (rarity == ItemRarity.Epic)
	{
		var statBoost = ItemFactory.StatBoost (random, hazard);
		return new List<IEquipmentBonus>
		{
			new EquipmentAttributeBonus (AttributeType.Spirit, new ItemAttributeModifier(ModifierType.Final,statBoost))
		};
	}
	if (rarity == ItemRarity.Rare)
	{
		var statBoost = ItemFactory.StatBoost (random, hazard);
		return new List<IEquipmentBonus>
		{
			new EquipmentAttributeBonus (AttributeType.Power, new ItemAttributeModifier(ModifierType.Final, statBoost))
		};
	}
	if (rarity == ItemRarity.Uncommon)
	{
		// Math.Max keeps the hazard at 1 or above: hazard 1 gives 1 and hazard 5 gives 4.
		var statBoost = ItemFactory.StatBoost (random, Math.Max (1, hazard - 1));
		return new List<IEquipmentBonus>
		{
			new EquipmentAttributeBonus (AttributeType.Resistance, new ItemAttributeModifier(ModifierType.Final, statBoost))
		};
	}

	{
		var statBoost = ItemFactory.StatBoost (random, Math.Max (1, hazard - 2));
		return new List<IEquipmentBonus>
		{
			new EquipmentAttributeBonus (AttributeType.Toughness, new ItemAttributeModifier(ModifierType.Final, statBoost))
		};
	}
}
    }
}
