/*
 * A free upgrade that is kept out of the merchant's stock. Applying it only sets up the salvage
 * feature in the items window, and it does nothing when no window is open.
 */
using MidBoss.Entities;
using MidBoss.GUI;
using MidBoss.PC;

namespace MidBoss.Items.Upgrades
{
	/// <summary>
	/// The merchant's gift: turns items into scrap he buys.
	/// </summary>
	[Spawnable("Salvage-O-Matic")]
	public class SalvageOMatic : Upgrade
	{
		public SalvageOMatic(long? id = null)
			: base(id)
		{
		}

		public override string InventoryGraphicsResource => "item_inv_scrap";
		public override string ToolTipInfo => "Salvages items into scrap.";
		public override int Price => 0;
		public override bool ForSale => false;

		protected override void Apply(Player player, EquipWindow window)
		{
			window?.InitSalvageOMatic();
		}
	}
}
