/*
 * An upgrade priced at 400 that adds a further row of three inventory slots under its own flag.
 * The merchant offers it only after the player has unlocked a Backpack, so the two rows are bought
 * in order.
 */
using System.Linq;
using MidBoss.Entities;
using MidBoss.GUI;
using MidBoss.PC;

namespace MidBoss.Items.Upgrades
{
	[Spawnable("Bag of Holding")]
	public class BagOfHolding : Upgrade
	{
		public BagOfHolding(long? id = null)
			: base(id)
		{
		}

		public override string InventoryGraphicsResource => "upgrade_bag_of_holding";
		public override string ToolTipInfo => "Three more inventory slots, on top of the backpack's.";
		public override int Price => 400;

		public override bool IsAvailable(Player player) => player.UnlockedUpgrades.Any(u => u is Backpack);

		protected override void Apply(Player player, EquipWindow window)
		{
			AddInventoryRow(player, window, GameFlags.BagOfHolding);
		}
	}
}
