/*
 * Two unique books at equal unique weight, giving even odds between them and a Range of twice
 * Engine.Rarity.Unique.
 */
namespace MidBoss.Items.LootTables
{
    public class UniqueTomeTable : LootTable
    {
        public UniqueTomeTable() : base(true) {}
        
        protected override void AddEntries()
        {
            Add<MidBoss.Items.Unique.AlchemistsManual>(Engine.Rarity.Unique);
            Add<MidBoss.Items.Unique.SorcerorsCodex>(Engine.Rarity.Unique);
        }
    }
}
