/*
 * An upgrade priced at 150 that makes potions stack. With an items window open it merges the
 * potions there; otherwise it only adds the PotionPouch flag to the player.
 */
using MidBoss.Entities;
using MidBoss.GUI;
using MidBoss.PC;

namespace MidBoss.Items.Upgrades
{
	[Spawnable("Potion Pouch")]
	public class PotionPouch : Upgrade
	{
		public PotionPouch(long? id = null)
			: base(id)
		{
		}

		public override string InventoryGraphicsResource => "upgrade_potion_pouch";
		public override string ToolTipInfo => "Potions of a kind stack in one slot.";
		public override int Price => 150;

		protected override void Apply(Player player, EquipWindow window)
		{
			if (window != null)
				window.MergePotions();
			else
				player.Flags.Add(GameFlags.PotionPouch);
		}
	}
}
