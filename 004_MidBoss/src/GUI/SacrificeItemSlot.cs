/*
 * An item slot that hides its stack count, clears its selected flag right after every click and
 * adds a usage hint to its tooltip.
 */
using System;
using Microsoft.Xna.Framework;
using Galsavel.Framework.Xna.GUI;
using Microsoft.Xna.Framework.Graphics;
using Galsavel.Framework.Xna.Fonts;
using MidBoss.Entities;
using MidBoss.PC;
using Galsavel.Framework;

namespace MidBoss.GUI {
	public class SacrificeItemSlot : ItemSlot {
		public SacrificeItemSlot(int x, int y) : base(x, y) {
			ShowStackLabel = false;
		}

		public override void Click() {
			base.Click();
			selected = false;
		}

		protected override void ItemSlot_OnShowToolTip(Widget source, ToolTip toolTip) {
			base.ItemSlot_OnShowToolTip(source, toolTip);
			// Inserts a line break after a non-empty title and another after non-empty text, so
			// the hint sits on its own line.
			toolTip.Text += (!toolTip.Title.IsNullOrEmpty() ? Environment.NewLine : "") + (!toolTip.Text.IsNullOrEmpty() ? Environment.NewLine : "") + "Click to select an item, right click to clear";
		}
	}
}
