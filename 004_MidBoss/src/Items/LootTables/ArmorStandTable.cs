/*
 * Armor-stand loot: randomized armor and boots at every tier from common to legendary, plus named
 * unique pieces, with a nested global table taking the range above those entries. Each item is
 * weighted by a multiple of the matching Engine.Rarity constant, and the tutorial variant keeps
 * only the common pair. Both classes are singletons, so their entries are built once per type
 * until LootTable.Clear.
 */
namespace MidBoss.Items.LootTables
{
    public class ArmorStandTable : LootTable, ITutorialScaledLoot
    {
        public ArmorStandTable() : base(true) {}
        
        protected override void AddEntries()
        {
            Add<MidBoss.Items.Equipment.Randomized.RandomCommonArmor>(Engine.Rarity.Common);
            Add<MidBoss.Items.Equipment.Randomized.RandomCommonBoots>(Engine.Rarity.Common);
            
            // The uncommon and rare tiers get twice their base weight here.
            Add<MidBoss.Items.Equipment.Randomized.RandomUncommonArmor>(Engine.Rarity.Uncommon * 2);
            Add<MidBoss.Items.Equipment.Randomized.RandomUncommonBoots>(Engine.Rarity.Uncommon * 2);
            
            Add<MidBoss.Items.Equipment.Randomized.RandomRareArmor>(Engine.Rarity.Rare * 2);
            Add<MidBoss.Items.Equipment.Randomized.RandomRareBoots>(Engine.Rarity.Rare * 2);
            
            // Epic * 3 is computed before the division, so the weight is one and a half times Epic
            // and an odd product loses only its final remainder.
            Add<MidBoss.Items.Equipment.Randomized.RandomEpicArmor>(Engine.Rarity.Epic * 3 / 2);
            Add<MidBoss.Items.Equipment.Randomized.RandomEpicBoots>(Engine.Rarity.Epic * 3 / 2);
            
            Add<MidBoss.Items.Equipment.Randomized.RandomLegendaryArmor>(Engine.Rarity.Legendary);
            Add<MidBoss.Items.Equipment.Randomized.RandomLegendaryBoots>(Engine.Rarity.Legendary);
            
            Add<MidBoss.Items.Unique.BoneArmor>(Engine.Rarity.Unique);
            Add<MidBoss.Items.Unique.FlameAegis>(Engine.Rarity.Unique);
            Add<MidBoss.Items.Unique.GoreBoots>(Engine.Rarity.Unique);
            Add<MidBoss.Items.Unique.SkinBoots>(Engine.Rarity.Unique);
            Add<MidBoss.Items.Unique.SwampBoots>(Engine.Rarity.Unique);
            Add<MidBoss.Items.Unique.WingedCape>(Engine.Rarity.Unique);
            
            // Nested tables are reached only after all direct entries, so the global table takes
            // the top of this table's range.
            AddTable(new GlobalTable());
        }
        
        /// <summary>
        /// Returns a new tutorial table; since that type is a singleton, it reuses the lists of any
        /// earlier tutorial instance.
        /// </summary>
        public LootTable ScaleForTutorial()
        {
            return new TutorialArmorStandTable();
        }
    }
    
    public class TutorialArmorStandTable : LootTable
    {
        public TutorialArmorStandTable() : base(true) {}
        
        protected override void AddEntries()
        {
            Add<MidBoss.Items.Equipment.Randomized.RandomCommonArmor>(Engine.Rarity.Common);
            Add<MidBoss.Items.Equipment.Randomized.RandomCommonBoots>(Engine.Rarity.Common);
        }
    }
}
