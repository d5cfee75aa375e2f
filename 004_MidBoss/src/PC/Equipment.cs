/*
 * Tracks a player's worn items in six indexed slots (0 main hand, 1 off hand, 2 armor, 3 boots, 4
 * and 5 accessories), held in the items array inherited from ItemCollection. The Can* methods
 * decide whether an equip, unequip or swap is allowed, counting how many displaced items must fit
 * into the inventory. Equip picks a slot itself, while EquipToSlot uses the caller's index, and
 * both return the items they pushed out. A two-handed item is stored as the same reference in both
 * hand slots, which is why many checks compare OffHand with MainHand. Equipping and unequipping
 * call the item's OnEquip and OnUnequip hooks with the player's Mobile.
 */
using System;
using System.Collections.Generic;
using Galsavel.Framework;
using Galsavel.Framework.IO;
using MidBoss.Items;
using System.Xml.Linq;

namespace MidBoss.PC
{
	public class Equipment : ItemCollection
	{
		/// <summary>
		/// Owner whose Mobile is passed to OnEquip and OnUnequip; while it or its Mobile is null,
		/// Equip returns false and EquipToSlot returns an empty list.
		/// </summary>
		private Player player;

		public Equipment()
			: this(null) { }

		/// <summary>
		/// Six slots match the fixed indices used by the slot properties and GetSlotType.
		/// </summary>
		public Equipment(Player player)
			: this(player, 6) { }
		
		public Equipment(Player player, int slots)
			: base(slots)
		{
			this.player = player;
		}

		public IItem MainHand
		{
			get { return items[0]; }
			set { items[0] = value; }
		}

		public IItem OffHand
		{
			get { return items[1]; }
			set { items[1] = value; }
		}

		public IItem Armor
		{
			get { return items[2]; }
			set { items[2] = value; }
		}

		public IItem Boots
		{
			get { return items[3]; }
			set { items[3] = value; }
		}

		public IItem Accessory1
		{
			get { return items[4]; }
			set { items[4] = value; }
		}

		public IItem Accessory2
		{
			get { return items[5]; }
			set { items[5] = value; }
		}

		/// <summary>
		/// Removal is blocked only by a curse while the engine flag IrremovableCursedItems is on,
		/// or by a full inventory. The inventory test checks for exactly zero, so Equip passes -1
		/// to test only the curse.
		/// </summary>
		public bool CanUnequip(IItem item, int freeInventorySlots, out string reason)
		{
			if (item is IEquippable && Engine.IrremovableCursedItems && ((IEquippable)item).IsCursed())
			{
				reason =  "The item is cursed and cannot be removed until the curse is removed.";
				return false;
			}
			if (freeInventorySlots == 0)
			{
				reason = "Inventory is full.";
				return false;
			}
			reason = null;
			return true;
		}

		public bool CanEquip(IItem item, int freeInventorySlots, int slotIndex)
		{
			if (item.ItemType != ItemType.Equippable)
				return false;
			// A slot whose type equals the item's own slot type defers to the count check. Items
			// that fit either hand or need both hands are also accepted at index 0 or 1. Any other
			// combination is refused.
			EquipmentSlot slot = GetSlotType(slotIndex);
			if (slot == item.EquipmentSlot)
				return CanEquip(item, freeInventorySlots);
			if (item.EquipmentSlot == EquipmentSlot.EitherHand || item.EquipmentSlot == EquipmentSlot.TwoHanded)
			{
				if(slot == EquipmentSlot.MainHand || slot == EquipmentSlot.OffHand)
					return CanEquip(item, freeInventorySlots);
			}
			return false;
		}

		/// <summary>
		/// Counts how many worn items would go back to the inventory and compares that with the
		/// free space. For example, a two-handed item with a sword in slot 0 and a shield in slot 1
		/// needs 2, so with 1 free slot it fails. If a two-handed item already fills both slots,
		/// MainHand equals OffHand and it counts once.
		/// </summary>
		public bool CanEquip(IItem item, int freeInventorySlots)
		{
			if (item.ItemType != ItemType.Equippable)
				return false;
			int inventorySlotsNeeded = 0;
			if ((item.EquipmentSlot == EquipmentSlot.TwoHanded))
			{
				if (MainHand != null)
					inventorySlotsNeeded++;
				if (OffHand != null && OffHand != MainHand)
					inventorySlotsNeeded++;
			}
			else if (item.EquipmentSlot == EquipmentSlot.Accessory)
			{
				// One accessory is displaced only when both slots are full, since Equip fills an
				// empty one first.
				if (Accessory1 != null && Accessory2 != null)
					inventorySlotsNeeded = 1;
			}
			else if (item.EquipmentSlot == EquipmentSlot.Armor)
			{
				if (Armor != null)
					inventorySlotsNeeded = 1;
			}
			else if (item.EquipmentSlot == EquipmentSlot.Boots)
			{
				if (Boots != null)
					inventorySlotsNeeded = 1;
			}
			else if (item.EquipmentSlot == EquipmentSlot.MainHand)
			{
				if (MainHand != null)
					inventorySlotsNeeded = 1;
			}
			else if (item.EquipmentSlot == EquipmentSlot.OffHand)
			{
				if (OffHand != null)
					inventorySlotsNeeded = 1;
			}
			else if (item.EquipmentSlot == EquipmentSlot.EitherHand)
			{
				// Same rule for one-handed items: one is displaced only when both hands are
				// occupied.
				if (OffHand != null && MainHand != null)
					inventorySlotsNeeded = 1;
			}
			return inventorySlotsNeeded <= freeInventorySlots;
		}

		/// <summary>
		/// The two accessory slots can always be swapped. Hand slots can swap only when each
		/// occupied item fits either hand. A shared reference (a two-handed item, or both hands
		/// empty) gives false.
		/// </summary>
		public bool CanSwitch(int slotA, int slotB)
		{
			EquipmentSlot slotTypeA = GetSlotType(slotA);
			EquipmentSlot slotTypeB = GetSlotType(slotB);
			// Swapping a slot with itself is refused.
			if (slotA == slotB)
				return false;
			
			if(slotTypeA == EquipmentSlot.Accessory &&
				slotTypeB == EquipmentSlot.Accessory)
				return true;
			if (slotTypeA == EquipmentSlot.MainHand &&
				slotTypeB == EquipmentSlot.OffHand ||
				slotTypeB == EquipmentSlot.MainHand &&
				slotTypeA == EquipmentSlot.OffHand)
			{
				IItem itemA = items[slotA];
				IItem itemB = items[slotB];
				try
				{
					if (itemA == itemB)
						return false;
					if (itemA != null && itemB == null)
						return itemA.EquipmentSlot == EquipmentSlot.EitherHand;
					if (itemB != null && itemA == null)
						return itemB.EquipmentSlot == EquipmentSlot.EitherHand;
					if (itemA != null && itemB != null &&
						itemA.EquipmentSlot == EquipmentSlot.EitherHand &&
						itemB.EquipmentSlot == EquipmentSlot.EitherHand)
						return true;
				}
				catch (Exception e)
				{
					// Any exception is logged with which hand slots were empty, and the method
					// then falls through to false.
					Log.WriteLine(LogType.Error, "Heisenbug in Equipment.CanSwitch spotted: itemA was " + (itemA != null ? "not null" : "null") + " (" + slotTypeA +
						"), itemB was " + (itemB != null ? "not null" : "null") + " (" + slotTypeB + ")");
					Log.WriteException(LogType.Error, e);
				}
			}
			return false;
		}

		/// <summary>
		/// Yields the worn items that match a slot type; with yieldEmpty, empty slots come back as
		/// null entries. For hand types the off hand is skipped when it is the same reference as
		/// the main hand, so a two-handed item appears once and two empty hands yield a single
		/// null.
		/// </summary>
		public System.Collections.Generic.IEnumerable<IItem> GetEquipmentOfType(EquipmentSlot slot, bool yieldEmpty = false)
		{
			if (slot == EquipmentSlot.EitherHand || slot == EquipmentSlot.TwoHanded)
			{
				if (MainHand != null || yieldEmpty)
					yield return MainHand;
				if (OffHand != MainHand && (OffHand != null || yieldEmpty))
					yield return OffHand;
			}
			else if (slot == EquipmentSlot.MainHand)
			{
				if (MainHand != null || yieldEmpty)
					yield return MainHand;
			}
			else if (slot == EquipmentSlot.OffHand)
			{
				if (OffHand != null || yieldEmpty)
					yield return OffHand;
			}
			else if (slot == EquipmentSlot.Boots)
			{
				if (Boots != null || yieldEmpty)
					yield return Boots;
			}
			else if (slot == EquipmentSlot.Armor)
			{
				if (Armor != null || yieldEmpty)
					yield return Armor;
			}
			else if (slot == EquipmentSlot.Accessory)
			{
				if (Accessory1 != null || yieldEmpty)
					yield return Accessory1;
				if (Accessory2 != null || yieldEmpty)
					yield return Accessory2;
			}
		}

		/// <summary>
		/// Equips into a caller-chosen index and returns the items pushed out. If the item's slot
		/// type doesn't fit that index, or there is no player Mobile, nothing changes and the list
		/// is empty. No curse or inventory check is made here.
		/// </summary>
		public List<IItem> EquipToSlot(IItem item, int slot)
		{
			if(player == null || player.Mobile == null || item.ItemType != ItemType.Equippable)
				return new List<IItem>();
			List<IItem> unequippedItems = new List<IItem>();
			if (item.EquipmentSlot == EquipmentSlot.TwoHanded &&
				(slot == 0 || slot == 1))
			{
				// The off hand is removed only when it differs from the main hand, so a two-handed
				// item already in both slots is unequipped once, through the main-hand branch.
				if (OffHand != null && OffHand != MainHand)
				{
					unequippedItems.Add(OffHand);
					Unequip(OffHand);
				}
				if (MainHand != null)
				{
					unequippedItems.Add(MainHand);
					Unequip(MainHand);
				}
				MainHand = item;
				OffHand = item;
				item.OnEquip(player.Mobile);
			}
			else if (item.EquipmentSlot == EquipmentSlot.Accessory &&
				(slot == 4 || slot == 5))
			{
				if (this[slot] != null)
				{
					unequippedItems.Add(this[slot]);
					Unequip(this[slot]);
				}
				this[slot] = item;
				item.OnEquip(player.Mobile);
			}
			else if (item.EquipmentSlot == EquipmentSlot.EitherHand && (slot == 0 || slot == 1))
			{
				if (this[slot] != null)
				{
					unequippedItems.Add(this[slot]);
					Unequip(this[slot]);
				}
				this[slot] = item;
				item.OnEquip(player.Mobile);
			}
			else if (item.EquipmentSlot == EquipmentSlot.MainHand && slot == 0)
			{
				if (MainHand != null)
				{
					unequippedItems.Add(MainHand);
					Unequip(MainHand);
				}
				MainHand = item;
				item.OnEquip(player.Mobile);
			}
			else if (item.EquipmentSlot == EquipmentSlot.OffHand && slot == 1)
			{
				if (OffHand != null)
				{
					unequippedItems.Add(OffHand);
					Unequip(OffHand);
				}
				OffHand = item;
				item.OnEquip(player.Mobile);
			}
			else if (item.EquipmentSlot == EquipmentSlot.Armor && slot == 2)
			{
				if (Armor != null)
				{
					unequippedItems.Add(Armor);
					Unequip(Armor);
				}
				Armor = item;
				item.OnEquip(player.Mobile);
			}
			else if (item.EquipmentSlot == EquipmentSlot.Boots && slot == 3)
			{
				if (Boots != null)
				{
					unequippedItems.Add(Boots);
					Unequip(Boots);
				}
				Boots = item;
				item.OnEquip(player.Mobile);
			}

			return unequippedItems;
		}

		/// <summary>
		/// Chooses the slot itself. It returns false with the curse reason when a needed removal is
		/// blocked. Reason is null both on success and on the early exit for a missing player or an
		/// item that isn't equippable.
		/// </summary>
		public bool Equip(IItem item, out List<IItem> unequippedItems, out string reason)
		{
			List<IItem> unequippedItems2 = new List<IItem>();
			unequippedItems = unequippedItems2;
			if (player == null || player.Mobile == null || item.ItemType != ItemType.Equippable)
			{
				reason = null;
				return false;
			}
			if (item.EquipmentSlot == EquipmentSlot.TwoHanded)
			{
				if (OffHand != null && OffHand != MainHand)
				{
					if(!CanUnequip(OffHand, -1, out reason))
						return false;
					unequippedItems.Add(OffHand);
					Unequip(OffHand);
				}
				if (MainHand != null)
				{
					if (!CanUnequip(MainHand, -1, out reason))
						return false;
					unequippedItems.Add(MainHand);
					Unequip(MainHand);
				}
				MainHand = item;
				OffHand = item;
				item.OnEquip(player.Mobile);
			}
			else if (item.EquipmentSlot == EquipmentSlot.Accessory)
			{
				// With both accessories worn, Accessory1 is replaced if it can come off, otherwise
				// Accessory2; the call fails only when both are cursed. Example: cursed ring in
				// slot 4 and plain ring in slot 5 gives can false and can2 true, so slot 5 is
				// replaced.
				if (Accessory1 != null && Accessory2 != null)
				{
					bool can = CanUnequip(Accessory1, -1, out reason);
					bool can2 = CanUnequip(Accessory2, -1, out reason);
					if(!can && !can2)
						return false;
					if (can)
					{
						unequippedItems.Add(Accessory1);
						Unequip(Accessory1);
						Accessory1 = item;
					}
					else
					{
						unequippedItems.Add(Accessory2);
						Unequip(Accessory2);
						Accessory2 = item;
					}
				}
				else if (Accessory1 == null)
					Accessory1 = item;
				else
					Accessory2 = item;
				item.OnEquip(player.Mobile);
			}
			else if (item.EquipmentSlot == EquipmentSlot.EitherHand)
			{
				// Same preference for hands: the main hand is replaced first, then the off hand.
				if (MainHand != null && OffHand != null)
				{
					bool can = CanUnequip(MainHand, -1, out reason);
					bool can2 = CanUnequip(OffHand, -1, out reason);
					if (!can && !can2)
						return false;
					if (can)
					{
						unequippedItems.Add(MainHand);
						Unequip(MainHand);
						MainHand = item;
					}
					else
					{
						unequippedItems.Add(OffHand);
						Unequip(OffHand);
						OffHand = item;
					}
				}
				else if (MainHand == null)
					MainHand = item;
				else
					OffHand = item;
				item.OnEquip(player.Mobile);
			}
			else if (item.EquipmentSlot == EquipmentSlot.MainHand)
			{
				if (MainHand != null)
				{
					if (!CanUnequip(MainHand, -1, out reason))
						return false;
					unequippedItems.Add(MainHand);
					Unequip(MainHand);
				}
				MainHand = item;
				item.OnEquip(player.Mobile);
			}
			else if (item.EquipmentSlot == EquipmentSlot.OffHand)
			{
				if (OffHand != null)
				{
					if (!CanUnequip(OffHand, -1, out reason))
						return false;
					unequippedItems.Add(OffHand);
					Unequip(OffHand);
				}
				OffHand = item;
				item.OnEquip(player.Mobile);
			}
			else if (item.EquipmentSlot == EquipmentSlot.Armor)
			{
				if (Armor != null)
				{
					if (!CanUnequip(Armor, -1, out reason))
						return false;
					unequippedItems.Add(Armor);
					Unequip(Armor);
				}
				Armor = item;
				item.OnEquip(player.Mobile);
			}
			else if (item.EquipmentSlot == EquipmentSlot.Boots)
			{
				if (Boots != null)
				{
					if (!CanUnequip(Boots, -1, out reason))
						return false;
					unequippedItems.Add(Boots);
					Unequip(Boots);
				}
				Boots = item;
				item.OnEquip(player.Mobile);
			}

			reason = null;
			return true;
		}

		/// <summary>
		/// Indices outside 0 to 5 fall back to MainHand. The method is virtual, so a subclass can
		/// map indices differently.
		/// </summary>
		public virtual EquipmentSlot GetSlotType(int index)
		{
			switch (index)
			{
				case 0:
					return EquipmentSlot.MainHand;
				case 1:
					return EquipmentSlot.OffHand;
				case 2:
					return EquipmentSlot.Armor;
				case 3:
					return EquipmentSlot.Boots;
				case 4:
				case 5:
					return EquipmentSlot.Accessory;
			}
			return EquipmentSlot.MainHand;
		}

		/// <summary>
		/// Does nothing for null, or when Remove reports failure; otherwise it fires OnUnequip with
		/// the player's Mobile.
		/// </summary>
		public void Unequip(IItem item)
		{
			if (item != null)
			{
				if (!Remove(item))
					return;
				
				// A two-handed item sits in both hand slots, so both are cleared here.
				if (item.EquipmentSlot == EquipmentSlot.TwoHanded)
				{
					MainHand = null;
					OffHand = null;
				}
				item.OnUnequip(player.Mobile);
			}
		}

		/// <summary>
		/// When both hand slots hold items with the same ID after loading, the main hand is set to
		/// the off hand's reference. This lets identity checks such as OffHand != MainHand treat
		/// them as one two-handed item.
		/// </summary>
		public override ItemCollection FromXml(XElement xml)
		{
			ItemCollection col = base.FromXml(xml);
			if (col is Equipment && ((Equipment)col).MainHand != null)
			{
				Equipment equip = (Equipment)col;
				if (equip.OffHand != null && equip.MainHand.ID == equip.OffHand.ID)
					equip.MainHand = equip.OffHand;
			}
			return col;
		}

		public Player Player
		{
			get { return player; }
			set { player = value; }
		}
	}
}
