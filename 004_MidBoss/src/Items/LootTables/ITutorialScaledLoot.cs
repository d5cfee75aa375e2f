/*
 * Contract for loot that can supply a tutorial-scaled LootTable.
 */
namespace MidBoss.Items.LootTables
{
	public interface ITutorialScaledLoot
	{
		LootTable ScaleForTutorial();
	}
}
