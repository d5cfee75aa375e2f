/*
 * Runs the altar's offering dialog. Clicking the slot opens an item drop-down just below it. While
 * that list is visible the window disables itself, and once the list hides, Update copies its
 * selection into the slot. The Offer button stays disabled until the slot holds an item; then it
 * closes the window and hands that item to the altar. Shown and Hidden both clear the slot and the
 * list's selection, so each opening starts empty.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;

using Galsavel.Framework;
using Galsavel.Framework.Xna;
using Galsavel.Framework.Xna.GUI;
using Galsavel.Framework.Xna.GUI.Widgets;
using Galsavel.Framework.Xna.Fonts;
using Galsavel.Framework.Xna.Input;

using MidBoss.Entities;

namespace MidBoss.GUI
{
	public class AltarMenu : MidBossWindow
	{
		private Label caption, prompt;
		private Entities.Altar altar;
		private SacrificeItemSlot itemSlot;
		private ButtonWidget okButton, cancelButton;

		private ItemDropDown itemSelect;

		/// <summary>
		/// The altar's offering window: a caption naming the altar's god, a prompt, the slot of the item to
		/// sacrifice (picked from a drop-down of the player's items) and the buttons to offer it or walk away.
		/// </summary>
		public AltarMenu(Font font, Entities.Altar altar)
			: base(Engine.Colors.MiscMenuBackground, 0, 0, 1, 1)
		{
			const int padding = 8;

			this.altar = altar;
			Font = font;

			caption = new Label("Altar of " + altar.God.Name, font, padding, padding, true, false, false);
			AddChild(caption);

			prompt = new Label("Offer an item to " + altar.God.Name + "?", font, padding, caption.Bottom + padding, false, false, false);
			AddChild(prompt);

			itemSlot = new SacrificeItemSlot(padding, prompt.Bottom + padding);
			itemSlot.OnClick += itemSlot_OnClick;
			itemSlot.OnMouseUp += itemSlot_OnMouseUp;
			AddChild(itemSlot);

			okButton = new ButtonWidget("Offer", font, 0, itemSlot.Y);
			cancelButton = new ButtonWidget("Cancel", font, 0, itemSlot.Y);
			okButton.OnClick += okButton_OnClick;
			cancelButton.OnClick += cancelButton_OnClick;
			AddChild(okButton);
			AddChild(cancelButton);

			// The window is as wide as the wider label or the row of slot, Offer and Cancel with
			// padding between, plus right padding. For example, a slot ending at 40 with buttons
			// 60 and 70 wide gives 40+8+60+8+70+8 = 194, unless a label reaches further.
			int width = Math.Max(Math.Max(caption.Right, prompt.Right),
				itemSlot.Right + padding + okButton.Width + padding + cancelButton.Width) + padding;
			// The buttons are right-aligned: Cancel sits against the right padding and Offer sits
			// one padding to its left.
			cancelButton.SetX(width - padding - cancelButton.Width);
			okButton.SetX(cancelButton.X - padding - okButton.Width);
			SetSize(width, Math.Max(itemSlot.Bottom, okButton.Bottom) + padding);

			itemSelect = new ItemDropDown(Engine.Player.Inventory, Engine.Player.Equipment, font, false);
		}

		private void itemSlot_OnMouseUp(Widget source, int x, int y, MouseButton button)
		{
			// A right-button release on the slot clears the list's selection, and the next Update
			// copies that null into the slot.
			if (button == MouseButton.Right)
			{
				itemSelect.SelectedItem = null;
			}
		}

		private void itemSlot_OnClick(Widget source)
		{
			var itemSlotArea = itemSlot.GetScreenArea();
			// GetScreenArea gives screen coordinates, so the list opens directly under the slot
			// wherever the window sits.
			itemSelect.SetPosition(new Point(itemSlotArea.X, itemSlotArea.Y + itemSlot.Height));
			itemSelect.ShowNextFrame(this);
		}

		private void cancelButton_OnClick(Widget source)
		{
			Close();
		}

		private void okButton_OnClick(Widget source)
		{
			if (itemSlot.Item != null)
			{
				Close();
				altar.SacrificeItem(itemSlot.Item);
			}
		}

		protected override TimeSpan? Update(TimeSpan currentTime)
		{
			if (itemSlot.Item == null)
			{
				okButton.Disable();
			}
			else
			{
				okButton.Enable();
			}

			var result = base.Update(currentTime);

			if (itemSelect.Visible && IsEnabled)
			{
				Disable();
			}
			else if (!itemSelect.Visible && IsDisabled)
			{
				Enable();
			}
			// The slot takes the selection only while the list is hidden, so browsing the list
			// does not change it.
			if (!itemSelect.Visible && itemSelect.SelectedItem != itemSlot.Item)
			{
				itemSlot.Item = itemSelect.SelectedItem;
			}

			return result;
		}

		public override bool Close()
		{
			bool result = base.Close();
			if (result)
			{
				itemSelect.Hide();
			}
			return result;
		}

		protected override void Hidden(ref bool cancel)
		{
			base.Hidden(ref cancel);
			if (!cancel)
			{
				itemSelect.Hide();
			}
			itemSlot.Item = null;
			itemSelect.SelectedItem = null;
		}

		protected override void Shown(ref bool cancel)
		{
			itemSlot.Item = null;
			itemSelect.SelectedItem = null;
			base.Shown(ref cancel);
		}

		public int DropDownHeight
		{
			// Measures from the window's top to the bottom of the list when the list opens under
			// the slot.
			get { return itemSlot.Bottom + itemSelect.Height; }
		}

		public ItemDropDown ItemSelect
		{ get { return itemSelect; } }
	}
}
