/*
 * WeaponTable nests the six weapon tiers from common to unique. Through ITutorialScaledLoot it can
 * hand back a TutorialWeaponTable that nests only the common tier. The swap returns a new table
 * rather than changing this one.
 */
namespace MidBoss.Items.LootTables
{
    public class WeaponTable : LootTable, ITutorialScaledLoot
    {
        public const int Divisor = 2;

        public WeaponTable() : base(true) { }

        protected override void AddEntries()
        {
            AddTable(new CommonWeaponTable());
            AddTable(new UncommonWeaponTable());
            AddTable(new RareWeaponTable());
            AddTable(new EpicWeaponTable());
            AddTable(new LegendaryWeaponTable());
            AddTable(new UniqueWeaponTable());
        }

        public LootTable ScaleForTutorial()
        {
            return new TutorialWeaponTable();
        }
    }

    public class TutorialWeaponTable : LootTable
    {
        public TutorialWeaponTable() : base(true) { }

        protected override void AddEntries()
        {
            AddTable(new CommonWeaponTable());
        }
    }
}
