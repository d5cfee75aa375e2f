/*
 * Lays out a tooltip with a column of comparison tooltips attached to its right edge and keeps the
 * group on screen. The children get equal widths and stack downward from the parent's top. If the
 * group would pass the viewport's bottom, it moves above the cursor and the children restack
 * upward.
 */
using System;
using System.Linq;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;

using Galsavel.Framework.Xna;
using Galsavel.Framework.Xna.Fonts;
using Galsavel.Framework.Xna.Input;
using Galsavel.Framework.Xna.GUI;
using Galsavel.Framework.Xna.GUI.Widgets;


namespace MidBoss.GUI
{
	public class ParentToolTip : ToolTipWidget
	{
		public List<ComparisonToolTip> ChildTips;

		public ParentToolTip(ToolTip toolTip, int x = 0, int y = 0) : base(toolTip, x, y)
		{ ChildTips = new List<ComparisonToolTip>(); }

		public override void SetToolTipProperties()
		{
			base.SetToolTipProperties();
			foreach (var childTip in ChildTips)
			{
				AddChild(childTip);
				childTip.SetToolTipProperties();
			}
		}

		protected override void UpdateToolTipPosition()
		{
			// Children start at the parent's right edge less its left padding, and above its top
			// by its top padding, so their padding overlaps the parent's.
			var xOffset = this.Width - ToolTip.Padding.Left;

			var yOffset = -ToolTip.Padding.Top;
			int maxWidth = 0;
			foreach (var ctt in ChildTips)
			{
				maxWidth = Math.Max(ctt.Width, maxWidth);
			}
			foreach (var ctt in ChildTips)
			{
				ctt.SetWidth(maxWidth);
				ctt.SetPosition(xOffset, yOffset);
				yOffset += ctt.Height;
			}
			if (ChildTips.Count > 0)
			{
				// yOffset now ends at the bottom of the stack, including the last child's bottom
				// padding, and sets the group's height.
				yOffset += ChildTips[ChildTips.Count - 1].ComparisonTip.Padding.Bottom;
			}

			if (!Visible)
			{ return; }

			var mouse = GuiManager.Mouse;
			var cursorSize = GuiManager.CursorSize;
			var view = GuiManager.Viewport;

			var area = new Rectangle(
				mouse.X,
				mouse.Y + cursorSize.Y,
				this.Width + maxWidth,
				Math.Max(yOffset, Height)
			);

			// A group that reaches the right edge is shifted left so its right side meets the
			// viewport's.
			if (view.Width <= area.Right)
			{ area.X = view.Width - area.Width; }

			if (view.Height <= area.Bottom)
			{
				if (mouse.Y - area.Height < 0)
				{
					// This simplifies to area.Height - Height, for example 120 - 80 = 40.
					area.Y = (mouse.Y - Height) - (mouse.Y - area.Height);
					yOffset = -ToolTip.Padding.Top + Height;
				}
				else
				{
					area.Y = mouse.Y - Height;
					yOffset = -ToolTip.Padding.Top + Height;
				}
				// Working from the last child upward from the parent's bottom keeps the children
				// in order while the last one ends level with the parent's bottom.
				foreach (var ctt in ChildTips.Reverse<ComparisonToolTip>())
				{
					yOffset -= ctt.Height;
					ctt.SetPosition(xOffset, yOffset);
				}
			}
			
			SetPosition(area.X, area.Y);
		}
	}

	public class ComparisonToolTip : ToolTipWidget
	{
		private ParentToolTip ParentTip;
		public ToolTip ComparisonTip;

		public ComparisonToolTip(ParentToolTip parent, ToolTip toolTip, int x = 0, int y = 0) : base(toolTip, x, y)
		{
			ParentTip = parent;
			ComparisonTip = toolTip;
		}

		protected override void BeginRender(SpriteBatch batch)
		{
			base.BeginRender(batch);
		}
	}
}
