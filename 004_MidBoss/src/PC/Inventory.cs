using System;
using System.Linq;
using Microsoft.Xna.Framework.Input;
using MidBoss.GUI;
using MidBoss.Items;

namespace MidBoss.PC
{
	/// <summary>
	/// Inventory item collection
	/// </summary>
	public class Inventory : ItemCollection
	{
		/// <summary>
		/// Instantiate a new <see cref="Inventory"/> with a default item capacity of 27
		/// </summary>
		public Inventory() : this((Player)null) { }

		/// <summary>
		/// Instantiate a new <see cref="Inventory"/> 
		/// </summary>
		/// <param name="player">The player owning this inventory</param>
		public Inventory(Player player) : this(27) { }

		/// <summary>
		/// Instantiate a new <see cref="Inventory"/> with a custom capacity
		/// </summary>
		/// <param name="capacity">The number of items this inventory can contain</param>
		public Inventory(int capacity) : base(capacity)
		{
			CanStack = true;
		}

		/// <summary>
		/// Adds an item to this inventory
		/// </summary>
		/// <param name="item"></param>
		/// <returns>True if added, false otherwise</returns>
		public bool Add(IItem item)
		{
			var consumable = item as Consumable;
			if (consumable != null && consumable.IsStack && CanStack)
			{
				for (int i = 0; i < this.Length; i++)
				{
					var consumableInventoryItem = this[i] as Consumable;
					if (consumableInventoryItem != null && consumableInventoryItem.CanStackWith(item))
					{
						consumable.Charges += consumableInventoryItem.Charges;
						this[i] = consumable;
						consumableInventoryItem.Despawn();
						return true;
					}
				}
			}

			int slot = GetEmptySlot();
			if (slot > -1)
			{
				this.items[slot] = item;
				return true;
			}

			return false;
		}

		/// <summary>
		/// Indicates whether or not this inventory can stack the item
		/// </summary>
		/// <param name="item"></param>
		/// <returns>True if the collection can stack the item, false otherwise</returns>
		public bool CanStackItem(IItem item)
		{
			var consumable = item as Consumable;
			if (consumable != null && consumable.IsStack && CanStack)
			{
				for (int i = 0; i < this.Length; i++)
				{
					var inventoryItem = this[i];
					if (inventoryItem != null && inventoryItem.GetType() == item.GetType())
					{
						return true;
					}
				}
			}

			return false;
		}

		/// <summary>
		/// Gets the index of the first empty slot
		/// </summary>
		/// <returns>The index of the first empty slot, -1 if none found</returns>
		public int GetEmptySlot()
		{
			for (int i = 0; i < this.items.Length; i++)
			{
				if (this.items[i] == null) { return i; }
			}

			if (Engine.Player != null && this == Engine.Player.Inventory)
			{
				Tutorial.GetMessage<GUI.TutorialMessages.DropItemsMessage>().SetReminder(true);
			}

			return -1;
		}

		/// <summary>
		/// Gets a value indicating whether or not this inventory is full
		/// </summary>
		public bool IsFull
		{
			get { return GetEmptySlot() == -1; }
		}

    public bool CanStack { get; set; }

    public int FreeSlots
    {
      get
      {
        return this.items.Where(i => i == null).Count();
      }
    }
	}
}
