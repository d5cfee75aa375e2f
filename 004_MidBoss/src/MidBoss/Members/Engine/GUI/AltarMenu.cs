using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;

using Galsavel.Framework;
using Galsavel.Framework.Xna;
using Galsavel.Framework.Xna.GUI;
using Galsavel.Framework.Xna.GUI.Widgets;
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

		private void itemSlot_OnMouseUp(Widget source, int x, int y, MouseButton button)
		{
			if (button == MouseButton.Right)
			{
				itemSelect.SelectedItem = null;
			}
		}

		private void itemSlot_OnClick(Widget source)
		{
			var itemSlotArea = itemSlot.GetScreenArea();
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
			get { return itemSlot.Bottom + itemSelect.Height; }
		}

		public ItemDropDown ItemSelect
		{ get { return itemSelect; } }
	}
}
