/*
 * An upgrade priced at 200. When applied, it adds one row of three inventory slots through
 * AddInventoryRow, marked by the Backpack game flag.
 */
using MidBoss.Entities;
using MidBoss.GUI;
using MidBoss.PC;

namespace MidBoss.Items.Upgrades
{
	[Spawnable("Backpack")]
	public class Backpack : Upgrade
	{
		public Backpack(long? id = null)
			: base(id)
		{
		}

		public override string InventoryGraphicsResource => "upgrade_backpack";
		public override string ToolTipInfo => "Three more inventory slots.";
		public override int Price => 200;

		protected override void Apply(Player player, EquipWindow window)
		{
			AddInventoryRow(player, window, GameFlags.Backpack);
		}
	}
}
