/*
 * Thirteen named unique items at equal weight of one Engine.Rarity.Unique, so a roll that reaches
 * this table picks each with a one-in-thirteen chance, and the table's Range is thirteen times
 * that constant. Several of these items also appear directly in the armor stand table, and the
 * spiked shield in the weapon rack table, where they carry their own weights.
 */
namespace MidBoss.Items.LootTables
{
    public class UniqueArmorTable : LootTable
    {
        public UniqueArmorTable() : base(true) {}
        
        protected override void AddEntries()
        {
            Add<MidBoss.Items.Unique.BoneArmor>(Engine.Rarity.Unique);
            Add<MidBoss.Items.Unique.EyeOfEternity>(Engine.Rarity.Unique);
            Add<MidBoss.Items.Unique.EyeOfTheAllfather>(Engine.Rarity.Unique);
            Add<MidBoss.Items.Unique.FlameAegis>(Engine.Rarity.Unique);
            Add<MidBoss.Items.Unique.GoreBoots>(Engine.Rarity.Unique);
            Add<MidBoss.Items.Unique.GrandmasterMedallion>(Engine.Rarity.Unique);
            Add<MidBoss.Items.Unique.MultipurposeJewelry>(Engine.Rarity.Unique);
            Add<MidBoss.Items.Unique.PoisonersSatchel>(Engine.Rarity.Unique);
            Add<MidBoss.Items.Unique.SkinBoots>(Engine.Rarity.Unique);
            Add<MidBoss.Items.Unique.SpikedShield>(Engine.Rarity.Unique);
            Add<MidBoss.Items.Unique.SwampBoots>(Engine.Rarity.Unique);
            Add<MidBoss.Items.Unique.TemporalRing>(Engine.Rarity.Unique);
            Add<MidBoss.Items.Unique.WingedCape>(Engine.Rarity.Unique);
        }
    }
}
