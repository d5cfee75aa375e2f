/*
 * Holds holy water alone at four times rare weight, which is therefore this table's entire Range.
 */
namespace MidBoss.Items.LootTables
{
    public class RareGeneralChestLoot : LootTable
    {
        public RareGeneralChestLoot() : base(true) {}
        
        protected override void AddEntries()
        {
            Add<HolyWater>(Engine.Rarity.Rare * 4);
        }
    }
}
