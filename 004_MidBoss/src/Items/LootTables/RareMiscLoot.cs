/*
 * Holds holy water alone at six times rare weight, so every in-range roll yields it.
 */
namespace MidBoss.Items.LootTables
{
    public class RareMiscLoot : LootTable
    {
        public RareMiscLoot() : base(true) {}
        
        protected override void AddEntries()
        {
            Add<HolyWater>(Engine.Rarity.Rare * 6);
        }
    }
}
