/*
 * Weapon rack drops listed as direct weighted entries rather than nested tables: six weapon and
 * shield kinds at each tier from common to legendary, then named unique weapons, with the global
 * table above all of them. Tier weights match the armor stand: common at base weight, uncommon and
 * rare doubled, epic at one and a half times, legendary at base. The staff and wand kinds used by
 * the per-rarity weapon tables do not appear here. The tutorial variant keeps only the common
 * tier.
 */
namespace MidBoss.Items.LootTables
{
    public class WeaponRackTable : LootTable, ITutorialScaledLoot
    {
        public WeaponRackTable() : base(true) {}
        
        protected override void AddEntries()
        {
            // Each of the six common entries covers its own interval of width
            // Engine.Rarity.Common, and their order decides which low roll maps to which kind. For
            // example, a roll below Common gives the axe and a roll in [Common, 2 × Common) gives
            // the dagger.
            Add<MidBoss.Items.Equipment.Randomized.RandomCommonAxe>(Engine.Rarity.Common);
            Add<MidBoss.Items.Equipment.Randomized.RandomCommonDagger>(Engine.Rarity.Common);
            Add<MidBoss.Items.Equipment.Randomized.RandomCommonSword>(Engine.Rarity.Common);
            Add<MidBoss.Items.Equipment.Randomized.RandomCommonTwoHandedSword>(Engine.Rarity.Common);
            Add<MidBoss.Items.Equipment.Randomized.RandomCommonTwoHandedAxe>(Engine.Rarity.Common);
            Add<MidBoss.Items.Equipment.Randomized.RandomCommonShield>(Engine.Rarity.Common);
            
            // Uncommon entries get twice the base uncommon weight, so each uncommon kind here
            // covers twice the interval it would in a table that uses plain Uncommon.
            Add<MidBoss.Items.Equipment.Randomized.RandomUncommonAxe>(Engine.Rarity.Uncommon * 2);
            Add<MidBoss.Items.Equipment.Randomized.RandomUncommonDagger>(Engine.Rarity.Uncommon * 2);
            Add<MidBoss.Items.Equipment.Randomized.RandomUncommonSword>(Engine.Rarity.Uncommon * 2);
            Add<MidBoss.Items.Equipment.Randomized.RandomUncommonTwoHandedSword>(Engine.Rarity.Uncommon * 2);
            Add<MidBoss.Items.Equipment.Randomized.RandomUncommonTwoHandedAxe>(Engine.Rarity.Uncommon * 2);
            Add<MidBoss.Items.Equipment.Randomized.RandomUncommonShield>(Engine.Rarity.Uncommon * 2);
            
            Add<MidBoss.Items.Equipment.Randomized.RandomRareAxe>(Engine.Rarity.Rare * 2);
            Add<MidBoss.Items.Equipment.Randomized.RandomRareDagger>(Engine.Rarity.Rare * 2);
            Add<MidBoss.Items.Equipment.Randomized.RandomRareSword>(Engine.Rarity.Rare * 2);
            Add<MidBoss.Items.Equipment.Randomized.RandomRareTwoHandedSword>(Engine.Rarity.Rare * 2);
            Add<MidBoss.Items.Equipment.Randomized.RandomRareTwoHandedAxe>(Engine.Rarity.Rare * 2);
            Add<MidBoss.Items.Equipment.Randomized.RandomRareShield>(Engine.Rarity.Rare * 2);
            
            // Epic * 3 is computed before the division, so the weight is one and a half times
            // Epic, truncated only once.
            Add<MidBoss.Items.Equipment.Randomized.RandomEpicAxe>(Engine.Rarity.Epic * 3 / 2);
            Add<MidBoss.Items.Equipment.Randomized.RandomEpicDagger>(Engine.Rarity.Epic * 3 / 2);
            Add<MidBoss.Items.Equipment.Randomized.RandomEpicSword>(Engine.Rarity.Epic * 3 / 2);
            Add<MidBoss.Items.Equipment.Randomized.RandomEpicTwoHandedSword>(Engine.Rarity.Epic * 3 / 2);
            Add<MidBoss.Items.Equipment.Randomized.RandomEpicTwoHandedAxe>(Engine.Rarity.Epic * 3 / 2);
            Add<MidBoss.Items.Equipment.Randomized.RandomEpicShield>(Engine.Rarity.Epic * 3 / 2);
            
            Add<MidBoss.Items.Equipment.Randomized.RandomLegendaryAxe>(Engine.Rarity.Legendary);
            Add<MidBoss.Items.Equipment.Randomized.RandomLegendaryDagger>(Engine.Rarity.Legendary);
            Add<MidBoss.Items.Equipment.Randomized.RandomLegendarySword>(Engine.Rarity.Legendary);
            Add<MidBoss.Items.Equipment.Randomized.RandomLegendaryTwoHandedSword>(Engine.Rarity.Legendary);
            Add<MidBoss.Items.Equipment.Randomized.RandomLegendaryTwoHandedAxe>(Engine.Rarity.Legendary);
            Add<MidBoss.Items.Equipment.Randomized.RandomLegendaryShield>(Engine.Rarity.Legendary);
            
            // Named uniques, including the spiked shield, are weighted at legendary rather than
            // unique weight here, which gives each the same chance as each randomized legendary
            // entry.
            Add<MidBoss.Items.Unique.BloodAxe>(Engine.Rarity.Legendary);
            Add<MidBoss.Items.Unique.BloodHatchet>(Engine.Rarity.Legendary);
            Add<MidBoss.Items.Unique.ColdIronCleaver>(Engine.Rarity.Legendary);
            Add<MidBoss.Items.Unique.GoreFist>(Engine.Rarity.Legendary);
            Add<MidBoss.Items.Unique.PorkPoker>(Engine.Rarity.Legendary);
            Add<MidBoss.Items.Unique.RodOfDecay>(Engine.Rarity.Legendary);
            Add<MidBoss.Items.Unique.SmashFist>(Engine.Rarity.Legendary);
            Add<MidBoss.Items.Unique.SpikedShield>(Engine.Rarity.Legendary);
            Add<MidBoss.Items.Unique.TemplarLongsword>(Engine.Rarity.Legendary);
            
            // The global table is reached only by rolls past the sum of all direct entries above.
            AddTable(new GlobalTable());
        }
        
        /// <summary>
        /// Returns the common-only tutorial rack.
        /// </summary>
        public LootTable ScaleForTutorial()
        {
            return new TutorialWeaponRackTable();
        }
    }
    
    /// <summary>
    /// Holds the same six common entries as the full rack, so each has a one-in-six chance, and it
    /// has no nested global table.
    /// </summary>
    public class TutorialWeaponRackTable : LootTable
    {
        public TutorialWeaponRackTable() : base(true) {}
        
        protected override void AddEntries()
        {
            Add<MidBoss.Items.Equipment.Randomized.RandomCommonAxe>(Engine.Rarity.Common);
            Add<MidBoss.Items.Equipment.Randomized.RandomCommonDagger>(Engine.Rarity.Common);
            Add<MidBoss.Items.Equipment.Randomized.RandomCommonSword>(Engine.Rarity.Common);
            Add<MidBoss.Items.Equipment.Randomized.RandomCommonTwoHandedSword>(Engine.Rarity.Common);
            Add<MidBoss.Items.Equipment.Randomized.RandomCommonTwoHandedAxe>(Engine.Rarity.Common);
            Add<MidBoss.Items.Equipment.Randomized.RandomCommonShield>(Engine.Rarity.Common);
        }
    }
}
