/*
 * Shows floating labels above items in the world and turns clicks on them into moving toward or
 * picking up items. SetItems brings the label set in line with a given item collection, and every
 * label it adds starts hidden and reports clicks to LabelClicked. The Active flag sets the
 * widget's visibility in UpdateAll and gates both Sort and rendering. RenderChild positions each
 * label through the camera, which Sort or the Camera property must set first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Galsavel.Framework.Xna.GUI;
using Galsavel.Framework.Xna.Input;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MidBoss.Entities;
using MidBoss.Graphics;
using MidBoss.GameModes;
using Galsavel.Framework;
using MidBoss.Items;
using MidBoss.PC;

namespace MidBoss.GUI
{
	public class ItemLabelContainer : Widget
	{
		private HashSet<ItemLabel> labels;
		private Camera camera;
		private bool active;
		private Player player;
		private MainGame game;
		
		public ItemLabelContainer(MainGame game, Player player) : base(new Rectangle(0, 0, 0, 0))
		{
			ClickThrough = true;
			EnforceClipping = false;
			labels = new HashSet<ItemLabel>();

			this.game = game;
			this.player = player;
		}

		public void SetClickable()
		{
			if (player == null || player.Mobile == null)
				return;
			
			foreach (ItemLabel label in labels)
			{
				// An item is within reach when it is at most one tile away on each axis: with the
				// mobile at (6,4), an item at (5,5) is in reach but one at (8,4) is not.
				bool tooFar = Math.Abs(label.Item.X - player.Mobile.X) > 1 || Math.Abs(label.Item.Y - player.Mobile.Y) > 1;

				// Out-of-reach labels let clicks pass through unless Engine.MouseMovement is on,
				// in which case they stay clickable so LabelClicked can walk toward the item.
				if (tooFar && !Engine.MouseMovement)
					label.ClickThrough = true;
				else
					label.ClickThrough = false;
			}
		}
		
		public override Widget UpdateAll(TimeSpan currentTime, int x, int y, Rectangle clipRect, ref bool handleMouse, ref bool handleScroll, ref bool handleHover, bool parentVisible = true)
		{
			// Matches widget visibility to the Active flag before any input is handled this
			// update.
			if (active != visible)
			{
				if (active)
					Show(false);
				else
					Hide(false);
			}
			
			if (!active)
				return null;
			
			return base.UpdateAll(currentTime, x, y, clipRect, ref handleMouse, ref handleScroll, ref handleHover, parentVisible);
		}
		
		public void Sort(Camera camera)
		{
			this.camera = camera;

			if (!active)
				return;
			
			// The second OrderBy is a stable sort, so children end up ordered by screen Y, with
			// screen X breaking ties.
			children = children.OrderBy(w => camera.Transform(((ItemLabel) w).Item.DisplayPosition, true).X)
				.OrderBy(w => camera.Transform(((ItemLabel) w).Item.DisplayPosition, true).Y).ToList();
		}

		public void SetItems(IEnumerable<IItem> items)
		{
			// Labels whose items are missing from the new collection are dropped; AddLabel skips
			// labels already held, so repeated calls add no duplicates.
			List<ItemLabel> toRemove = labels.Where(l => !items.Contains(l.Item)).ToList();

			foreach (var label in toRemove) RemoveLabel(label);

			foreach (IItem item in items)
				AddLabel(item.Label);

		}

		public void Clear()
		{
			// Iterates over a copy because RemoveLabel removes entries from labels during the
			// loop.
			foreach (var label in new List<ItemLabel>(labels))
				RemoveLabel(label);
		}
		
		public void AddLabel(ItemLabel label)
		{
			if (!labels.Contains(label))
			{
				labels.Add(label);
				AddChild(label);
				
				label.Hide(false);
				label.LabelClickDelegate = LabelClicked;
			}
		}
		
		public void RemoveLabel(ItemLabel label)
		{
			if (labels.Contains(label))
			{
				labels.Remove(label);
				RemoveChild(label);

				label.LabelClickDelegate = null;
				label.Hide(false);
			}
		}
		
		private void LabelClicked(ItemLabel label, MouseButton button)
		{
			if (player == null || player.Mobile == null )
				return;
			bool tooFar = Math.Abs(label.Item.X - player.Mobile.X) > 1 || Math.Abs(label.Item.Y - player.Mobile.Y) > 1;
			
			// For an out-of-reach item, a click moves toward its tile instead of picking it up.
			if (tooFar)
			{
				game.MouseMoveTo(new Point(label.Item.X, label.Item.Y));
				return;
			}

			// A right click passes true to PickupItem and a left click passes false; other buttons
			// do nothing.
			if (button == MouseButton.Right)
			{
				game.PickupItem(label.Item, true);
				return;
			}

			if (button == MouseButton.Left)
			{
				game.PickupItem(label.Item, false);
				return;
			}
		}
		
		protected override void RenderChild(Widget widget, SpriteBatch batch, int x, int y, Rectangle clipRect)
		{
			if (!active)
				return;
			
			ItemLabel label = widget as ItemLabel;
			if (label != null)
			{
				// Centres the label horizontally and places it above the item's portrait and 2
				// pixels higher, floored to whole pixels.
				Vector2 position = camera.Transform(label.Item.DisplayPosition, GuiManager.ScreenWidth, GuiManager.ScreenHeight, true);
				position.Y -= label.Item.Sprite.Portrait.Height;
				position.Y -= label.Texture.Height;
				position.X -= label.Texture.Width / 2;

				label.SetPosition(Calc.Floor(position.X), Calc.Floor(position.Y) - 2);

				// Label visibility follows Item.HideLabel on every render.
				if (!label.Visible && !label.Item.HideLabel)
					label.Show(false);
				else if (label.Visible && (label.Item.HideLabel ))
					label.Hide(false);
			}

			base.RenderChild(widget, batch, x, y, clipRect);
		}

		public Camera Camera
		{
			get{ return camera; }
			set{ camera = value; }
		}

		public bool Active
		{
			get{ return active; }
			set{ active = value; }
		}
	}
}
