/*
 * Eight named unique weapons at one Engine.Rarity.Unique each, so each has a one-in-eight chance
 * once a roll reaches this table.
 */
namespace MidBoss.Items.LootTables
{
    public class UniqueWeaponTable : LootTable
    {
        public UniqueWeaponTable() : base(true) {}
        
        protected override void AddEntries()
        {
            Add<MidBoss.Items.Unique.BloodAxe>(Engine.Rarity.Unique);
            Add<MidBoss.Items.Unique.BloodHatchet>(Engine.Rarity.Unique);
            Add<MidBoss.Items.Unique.ColdIronCleaver>(Engine.Rarity.Unique);
            Add<MidBoss.Items.Unique.GoreFist>(Engine.Rarity.Unique);
            Add<MidBoss.Items.Unique.PorkPoker>(Engine.Rarity.Unique);
            Add<MidBoss.Items.Unique.RodOfDecay>(Engine.Rarity.Unique);
            Add<MidBoss.Items.Unique.SmashFist>(Engine.Rarity.Unique);
            Add<MidBoss.Items.Unique.TemplarLongsword>(Engine.Rarity.Unique);
        }
    }
}
