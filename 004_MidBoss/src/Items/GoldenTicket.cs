using MidBoss.Entities;

namespace MidBoss.Items
{
	/// <summary>
	/// Represents a golden ticket that can be spawned at the start of a new game to give 50% off the price of the first item you buy.
	/// </summary>
	[Spawnable("Golden Ticket")]
	public class GoldenTicket : Item
	{
		/// <summary>
		/// Gets the item type.
		/// </summary>
		public override ItemType ItemType
		{
			// Because this is not Consumable, the empty Item.OnUse applies and using the ticket
			// does nothing.
			get { return ItemType.None; }
		}
		/// <summary>
		/// Gets the path to the resource containing the item's graphics.
		/// </summary>
		public override string GraphicsResource
		{
			get { return "item_map_golden_ticket"; }
		}
		/// <summary>
		/// Gets the path to the resource containing the item's inventory graphics, or null if there is none.
		/// </summary>
		public override string InventoryGraphicsResource
		{
			get { return "item_inv_golden_ticket"; }
		}
		/// <summary>
		/// Gets the resource for the sound to play when this item is dropped.
		/// </summary>
		public override string DropSoundResource
		{
			get { return "sound_drop_scroll"; }
		}

		/// <summary>
		/// Gets the item's base rarity.
		/// </summary>
		public override ItemRarity BaseRarity
		{
			get { return ItemRarity.Unique; }
		}
		/// <summary>
		/// Returns a string that offers information about this item.
		/// </summary>
		public override string ToolTipInfo
		{
			get { return "Congratulations, you shouldn't be seeing this. 50% off on the first item you buy while this ticket is in your inventory."; }
		}
		/// <summary>
		/// Gets the description of the item's category for stats purposes.
		/// </summary>
		public override string StatsCategory
		{
			// This item has no stats category.
			get { return null; }
		}
		/// <summary>
		/// Gets the item weight.
		/// </summary>
		public override ItemWeight Weight
		{
			// The ticket adds no weight to an inventory.
			get { return ItemWeight.None; }
		}

		/// <summary>
		/// Constructs a new item with the specified ID.
		/// </summary>
		/// <param name="id">The item's ID. If null, a new one will be randomly generated.</param>
		public GoldenTicket(long? id = null)
			: base(id)
		{
			
		}

		/// <summary>
		/// Calculates the cost of this item.
		/// </summary>
		/// <param name="obfuscated">True if the item's unidentified and cursed-ness, if any, should be accounted for.</param>
		/// <returns>The calculated cost.</returns>
		public override int CalculateCost(bool obfuscated)
		{
			// A zero cost stays zero under ScaleCost for any scalar.
			return 0;
		}

		/// <summary>
		/// Gets the cost of this item as if it were uncursed.
		/// </summary>
		/// <param name="obfuscated">True if the item's unidentified-ness, if any, should be accounted for.</param>
		/// <returns>The uncursed cost of the item.</returns>
		public override int CalculateNonCursedCost(bool obfuscated)
		{
			// This must stay equal to CalculateCost.
			return 0;
		}
	}
}
