/*
 * An upgrade priced at 150 that makes tomes stack. With an items window open it merges the tomes
 * in that window; otherwise it only adds the PocketLibrary flag to the player.
 */
using MidBoss.Entities;
using MidBoss.GUI;
using MidBoss.PC;

namespace MidBoss.Items.Upgrades
{
	[Spawnable("Pocket Library")]
	public class PocketLibrary : Upgrade
	{
		public PocketLibrary(long? id = null)
			: base(id)
		{
		}

		public override string InventoryGraphicsResource => "upgrade_pocket_library";
		public override string ToolTipInfo => "Tomes of an ability stack in one slot.";
		public override int Price => 150;

		protected override void Apply(Player player, EquipWindow window)
		{
			if (window != null)
				window.MergeTomes();
			else
				player.Flags.Add(GameFlags.PocketLibrary);
		}
	}
}
