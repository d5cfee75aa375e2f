using System;
using System.Collections.Generic;
using System.Linq;
using MidBoss.Entities;
using MidBoss.GUI;
using MidBoss.PC;

namespace MidBoss.Items.Upgrades
{
	/// <summary>
	/// A lasting improvement the player unlocks, most bought from the merchant. Unlocking it (and every new game
	/// window afterwards) activates it.
	/// </summary>
	public abstract class Upgrade : Item
	{
		private static Dictionary<string, Upgrade> upgrades;
		private EquipWindow activatedIn;

		protected Upgrade(long? id = null)
			: base(id)
		{
		}

		/// <summary>
		/// One instance of every upgrade, by name.
		/// </summary>
		public static Dictionary<string, Upgrade> Upgrades
		{
			get
			{
				if (upgrades == null)
				{
					upgrades = typeof(Upgrade).Assembly.GetTypes()
						.Where(t => typeof(Upgrade).IsAssignableFrom(t) && !t.IsAbstract)
						.Select(t => (Upgrade)Activator.CreateInstance(t, new object[] { null }))
						.ToDictionary(u => u.Name);
				}
				return upgrades;
			}
		}

		/// <summary>
		/// The price at the merchant.
		/// </summary>
		public abstract int Price { get; }

		public virtual bool ForSale => true;

		/// <summary>
		/// Whether the merchant offers it to this player now.
		/// </summary>
		public virtual bool IsAvailable(Player player) => true;

		/// <summary>
		/// Gives the upgrade its effect, once per items window.
		/// </summary>
		public void Activate(Player player)
		{
			var window = FindEquipWindow();
			if (window != null && window == activatedIn)
				return;
			activatedIn = window;
			Apply(player, window);
		}

		/// <summary>
		/// Gives the effect to the player and to the items window, when there is one.
		/// </summary>
		protected abstract void Apply(Player player, EquipWindow window);

		public override ItemType ItemType => ItemType.Upgrade;
		public override string GraphicsResource => InventoryGraphicsResource;
		public override string DropSoundResource => "sound_drop_accessory";
		public override ItemRarity BaseRarity => ItemRarity.Unique;
		public override string StatsCategory => "Upgrade";
		public override ItemWeight Weight => ItemWeight.None;

		public override int CalculateCost(bool obfuscated)
		{
			return Price;
		}

		public override int CalculateNonCursedCost(bool obfuscated)
		{
			return Price;
		}

		/// <summary>
		/// The items window of the game under way, if one is open.
		/// </summary>
		protected static EquipWindow FindEquipWindow()
		{
			return Engine.GUI != null ? Engine.GUI.Widgets.OfType<EquipWindow>().FirstOrDefault() : null;
		}

		/// <summary>
		/// Three more inventory slots, marked by the flag.
		/// </summary>
		protected static void AddInventoryRow(Player player, EquipWindow window, GameFlags flag)
		{
			if (window != null)
			{
				window.IncreaseInventorySpace(flag);
			}
			else if (player.Flags.Add(flag))
			{
				player.Inventory.ChangeSize(player.Inventory.Length + 3);
			}
		}
	}
}
