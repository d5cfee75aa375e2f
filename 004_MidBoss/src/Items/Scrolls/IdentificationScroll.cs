/*
 * Scroll that has the player pick one unidentified item and identifies it. If no equip window is
 * visible, it opens a centred modal drop-down filtered by IsUnidentifiedItem. Otherwise it puts
 * the open equip window into identify selection mode with the same filter. In both paths, Identify
 * and FinishUse run only after a qualifying item is chosen, so closing without a choice never
 * finishes the use.
 */
using System;

using Galsavel;
using Galsavel.Framework;
using Galsavel.Framework.Xna.GUI;

using MidBoss.Entities;
using MidBoss.GUI;
using MidBoss.Items.Potions;

namespace MidBoss.Items.Scrolls {
	[Spawnable("Identification Scroll")]
	public class IdentificationScroll : BaseScroll {
		public override string ToolTipInfo {
			get {
				return
@"Identifies all unidentified bonuses for a single piece of equipment.";
			}
		}

		public override ItemWeight Weight {
			get {
				return ItemWeight.None;
			}
		}

		public IdentificationScroll(long? id = null)
			: base(id) {
		}

		public override void OnUse(IMobile mobile, ItemUsedHandler onUsed) {
			// Non-player users, and calls without a callback, do nothing.
			if (mobile.IsPlayer && onUsed != null) {
				EquipWindow equipWindow = GetEquipWindow();
				if (equipWindow == null || !equipWindow.Visible) {
					ItemDropDown itemSelect = new ItemDropDown(Engine.Player.Inventory, Engine.Player.Equipment, Engine.GUI.DefaultFont, false, null, IsUnidentifiedItem, false);
					// Centres the list on screen. For example, an 800-wide screen and a 200-wide
					// list give x = (800 - 200) / 2 = 300.
					itemSelect.SetPosition((Engine.GUI.ScreenWidth - itemSelect.Width) / 2, (Engine.GUI.ScreenHeight - itemSelect.Height) / 2);
					// Finished selecting
					itemSelect.OnHide += delegate(Widget widget, ref bool cancel) {
						// OnHide runs on any close, so a null selection skips both Identify and
						// FinishUse.
						if (itemSelect.SelectedItem != null) {
							Engine.Player.Identify(itemSelect.SelectedItem);
							FinishUse(onUsed, false);
						}
					};
					itemSelect.Modal = true;
					itemSelect.SetGuiManager(Engine.GUI);
					itemSelect.Show(false);
					itemSelect.SetFocus();
				}
				else {
					Action<ItemSlot> finished = delegate(ItemSlot slot) {
						// Guards against an empty slot or item and reapplies the filter before
						// identifying.
						if (slot != null && slot.Item != null && IsUnidentifiedItem(slot.Item)) {
							Engine.Player.Identify(slot.Item);
							FinishUse(onUsed, false);
						}
					};

					equipWindow.SelectItem(
						MousePointer.Identify,
						finished,
						null,
						true,
						true,
						(ItemSlot slot) => IsUnidentifiedItem(slot.Item)
					);
				}
			}
		}

		/// <summary>
		/// Returns the first EquipWindow among the GUI widgets, or null if there is none. The
		/// caller checks visibility.
		/// </summary>
		private EquipWindow GetEquipWindow() {
			foreach (Widget w in Engine.GUI.Widgets) {
				EquipWindow result = w as EquipWindow;
				if (result != null) {
					return result;
				}
			}
			return null;
		}

		public override int CalculateCost(bool obfuscated) {
			return 45;
		}
		public override int CalculateNonCursedCost(bool obfuscated) {
			return 45;
		}

		/// <summary>
		/// Equipment counts when IsUnidentified(true) is true. A potion counts when its type is not
		/// Custom and is not yet in Engine.KnownPotions. Any other item returns false.
		/// </summary>
		public static bool IsUnidentifiedItem(IItem item) {
			IEquippable equipment = item as IEquippable;
			if (equipment != null) {
				return equipment.IsUnidentified(true);
			}
			else {
				BasePotion potion = item as BasePotion;
				if (potion != null) {
					return (potion.PotionType != PotionType.Custom && !Engine.KnownPotions[potion.PotionType]);
				}
			}
			return false;
		}
	}
}
