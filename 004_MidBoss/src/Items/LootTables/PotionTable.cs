/*
 * Potion loot table holding sixteen standard potions, each at Engine.Rarity.Uncommon, and nine
 * retro potions that all share one computed rarity value. Every retro entry reuses that value, so
 * changing it moves all nine together.
 */
using MidBoss.Items.Potions;
using MidBoss.Items.Potions.Retro;

namespace MidBoss.Items.LootTables
{
    public class PotionTable : LootTable
    {
        public PotionTable() : base(true) { }

        protected override void AddEntries()
        {
            Add<AccuratePotion>(Engine.Rarity.Uncommon);
            Add<BlindingPotion>(Engine.Rarity.Uncommon);
            Add<ClumsyPotion>(Engine.Rarity.Uncommon);
            Add<CriticalPotion>(Engine.Rarity.Uncommon);
            Add<CurePotion>(Engine.Rarity.Uncommon);
            Add<DamagePotion>(Engine.Rarity.Uncommon);
            Add<DrainingPotion>(Engine.Rarity.Uncommon);
            Add<FatiguePotion>(Engine.Rarity.Uncommon);
            Add<HealthPotion>(Engine.Rarity.Uncommon);
            Add<ManaPotion>(Engine.Rarity.Uncommon);
            Add<MarkingPotion>(Engine.Rarity.Uncommon);
            Add<PoisonPotion>(Engine.Rarity.Uncommon);
            Add<SlowPotion>(Engine.Rarity.Uncommon);
            Add<SpeedPotion>(Engine.Rarity.Uncommon);
            Add<StaminaPotion>(Engine.Rarity.Uncommon);
            Add<StealthPotion>(Engine.Rarity.Uncommon);

            // Weighted average of Rare and Epic, three parts Epic to one part Rare, truncated by
            // integer division; for example, if Rare were 8 and Epic 4, (8 + 12) / 4 gives 5.
            int retroOdds = (Engine.Rarity.Rare + Engine.Rarity.Epic * 3) / 4;
            Add<GBPotion>(retroOdds);
            Add<EGAPotion>(retroOdds);
            Add<C64Potion>(retroOdds);
            Add<Apple2Potion>(retroOdds);
            Add<Vic20Potion>(retroOdds);
            Add<CGA41Potion>(retroOdds);
            Add<CGA42Potion>(retroOdds);
            Add<CGA5Potion>(retroOdds);
            Add<SketchPotion>(retroOdds);
        }
    }
}
