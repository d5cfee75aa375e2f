/*
 * Steam inventory calls, each returning an InventoryResult: drops, listing, promos.
 */
namespace MidBoss.Steam
{
	public interface ISteamInventory
	{
		InventoryResult TriggerItemDrop(int id);
		InventoryResult GetAllItems();
		InventoryResult AddPromoItem(int id);
	}	
}
