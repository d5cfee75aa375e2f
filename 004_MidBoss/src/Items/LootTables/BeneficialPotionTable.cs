/*
 * Weighted pick among helpful potions: each of the nine potions weighs one Engine.Rarity.Uncommon
 * and holy water weighs twice Engine.Rarity.Rare. The chance of holy water is therefore 2 × Rare
 * over 9 × Uncommon + 2 × Rare, and each potion gets an equal share of the rest.
 */
namespace MidBoss.Items.LootTables
{
    public class BeneficialPotionTable : LootTable
    {
        public BeneficialPotionTable() : base(true) {}
        
        protected override void AddEntries()
        {
            Add<MidBoss.Items.Potions.AccuratePotion>(Engine.Rarity.Uncommon);
            Add<MidBoss.Items.Potions.CriticalPotion>(Engine.Rarity.Uncommon);
            Add<MidBoss.Items.Potions.CurePotion>(Engine.Rarity.Uncommon);
            Add<MidBoss.Items.Potions.HealthPotion>(Engine.Rarity.Uncommon);
            Add<MidBoss.Items.Potions.ManaPotion>(Engine.Rarity.Uncommon);
            Add<MidBoss.Items.Potions.MarkingPotion>(Engine.Rarity.Uncommon);
            Add<MidBoss.Items.Potions.SpeedPotion>(Engine.Rarity.Uncommon);
            Add<MidBoss.Items.Potions.StaminaPotion>(Engine.Rarity.Uncommon);
            Add<MidBoss.Items.Potions.StealthPotion>(Engine.Rarity.Uncommon);
            
            Add<HolyWater>(Engine.Rarity.Rare * 2);
        }
    }
}
