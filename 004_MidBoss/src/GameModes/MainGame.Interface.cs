/*
 * Handles player input and lays out the main game's GUI. Input handlers take (TimeSpan,
 * InputCombination, object, Enum) and mostly forward to overloads that do the work, after checking
 * menu, rest/travel, game-over and turn state. Movement is split in two: Move marks a direction
 * key down on the mover, and CommitMove later releases it. While targeting, directions instead
 * cycle render.KeyboardTarget through NextTarget and PrevTarget. ConfirmTarget and TargetSelf fire
 * activeAbility and then end targeting. The GUI methods close dialogs and prompts, reposition
 * widgets relative to Width, Height and each other, and enable or disable windows.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using System.IO.Compression;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using Galsavel.Framework;
using Galsavel.Framework.Xna;
using Galsavel.Framework.Xna.Audio;
using Galsavel.Framework.Xna.GUI;
using Galsavel.Framework.Xna.GUI.Widgets;
using Galsavel.Framework.Xna.Input;

using MidBoss.Combat;
using MidBoss.Environments;
using MidBoss.Entities;
using MidBoss.Entities.Abilities;
using MidBoss.Graphics;
using MidBoss.GUI;
using MidBoss.Input;
using MidBoss.Items;
using MidBoss.PC;

namespace MidBoss.GameModes
{
    public partial class MainGame : SteppedGameMode, IMidBossGameMode
	{
		#region Events

		/// <summary>
		/// With the equip window open, drops the item chosen there onto the player's tile.
		/// Otherwise it gathers the items on explored tiles around pos that also lie within one
		/// tile of the player. The mouse picks up one item under the cursor; the keyboard picks up
		/// every gathered item.
		/// </summary>
		void DropOrPickupItem(bool mouse)
		{
			if (player == null || player.Mobile == null)
			{
				return;
			}
			
			// The mouse path searches around the tile under the cursor; the keyboard path searches
			// around the player's own tile.
			Point pos = mouse ? new Point(render.Camera.MouseTargetX, render.Camera.MouseTargetY) : player.Mobile.Position;
			bool equipWindowVisible = equipWindow.Visible;
			
			if (equipWindowVisible)
			{
				IItem item = equipWindow.DropItem(mouse);
				if (item != null)
				{
					// The item gets the player's position before it is added to the level, so it
					// lands where the player stands rather than where the cursor points.
					item.SetPosition(player.Mobile.Position);
					Spawner.AddEntityToLevel(item, level);
					Item.DropItem(item);

					if (equipWindow != null)
					{
						equipWindow.UpdateItems();
					}
				}
				return;
			}
			
			// Without a tile under the mouse there is no centre to search around.
			if (mouse && !render.Camera.MouseHasTarget)
			{
				return;
			}
			
			List<IItem> items = new List<IItem>();
			
			for (int x = -1; x <= 1; x++)
			{
				for (int y = -1; y <= 1; y++)
				{
					int newX = pos.X + x;
					int newY = pos.Y + y;
					
					Tile t = level[newX, newY];
					
					// The distance test limits mouse pickup to tiles next to both cursor and
					// player. For example, with the cursor at (10,10) and the player at (8,8),
					// tile (9,9) is kept and (11,11) is skipped.
					if (!t.Explored || Math.Abs(player.Mobile.X - newX) > 1 || Math.Abs(player.Mobile.Y - newY) > 1)
					{
						continue;
					}
					
					items.AddRange(t.Items);
				}
			}
			if (mouse)
			{
				// Items lower on screen, then further right, are hit-tested first, and only the
				// first hit is picked up.
				foreach (IItem i in items.OrderByDescending(i => render.Camera.Transform(i.DisplayPosition).Y).ThenByDescending(i => render.Camera.Transform(i.DisplayPosition).X))
				{
					Vector2 pos2 = render.Camera.Transform(i.DisplayPosition, Width, Height);
					// The hit test point is the item's screen position shifted down by half a tile
					// height.
					if (i.Sprite.IsMouseOver(pos2 + new Vector2(0, Engine.TileHeight / 2), mousePos))
					{
						PickupItem(i, false);
						return;
					}
				}
			}
			else
			{
				// Shuffling makes the keyboard pickup order random.
				items.Shuffle();
				
				foreach (IItem item in items)
				{
					PickupItem(item, false);
				}
			}
			
			
		}

		void ConfirmTarget(TimeSpan totalGameTime, InputCombination input, object info, Enum eventType)
		{
			ConfirmTarget();
		}

		/// <summary>
		/// Without aoe the ability is aimed at the player mobile; with aoe it is aimed at the
		/// player's tile together with render.AreaTiles.
		/// </summary>
		void TargetSelf(bool aoe = false)
		{
			if (InMenu)
			{
				return;
			}
			
			if (resting || traveling)
			{
				return;
			}
			
			if (gameOver)
			{
				return;
			}

			if (!TurnHandler.PlayerInput)
			{
				return;
			}
			
			Ability a = activeAbility.Ability;
			bool useResult = false;
			if ((a != null) && a.Targeting)
			{
				if (!aoe)
				{
					useResult = player.Mobile.UseAbility(a, player.Mobile, activeAbility);
				}
				else
				{
					useResult = player.Mobile.UseAbility(a, player.Mobile.Position, render.AreaTiles, activeAbility);
				}
			}
			// StopTargeting receives true whenever no ability was used, including when no
			// targeting ability is active.
			StopTargeting(!useResult);
		}
		
		/// <summary>
		/// Ground-target abilities need render.TargetPosition inside TargetTiles; other abilities
		/// need CurrentTarget standing inside TargetTiles. A null target returns early and leaves
		/// targeting active, while an out-of-range target ends targeting with nothing used.
		/// </summary>
		void ConfirmTarget()
		{
			if (InMenu)
			{
				return;
			}
			
			if (resting || traveling)
			{
				return;
			}
			
			if (gameOver)
			{
				return;
			}
			
			if (!TurnHandler.PlayerInput)
			{
				return;
			}
			
			Ability a = activeAbility.Ability;
			bool useResult = false;
			
			if ((a != null) && a.Targeting)
			{
				if (a.GroundTarget)
				{
					if (render.TargetPosition == null)
					{
						return;
					}
					if (render.TargetTiles.Contains(render.TargetPosition.Value))
					{
						useResult = player.Mobile.UseAbility(activeAbility.Ability, render.TargetPosition.Value, render.AreaTiles, activeAbility);
					}
				}
				else
				{
					if (render.CurrentTarget == null)
					{
						return;
					}
					if (render.TargetTiles.Contains(render.CurrentTarget.Position))
					{
						useResult = player.Mobile.UseAbility(activeAbility.Ability, render.CurrentTarget, activeAbility);
						// The keyboard target is remembered only after an entity-targeted use.
						lastKbTarget = render.CurrentTarget;
					}
				}
			}
			StopTargeting(!useResult);
		}

		void MouseMove(TimeSpan totalGameTime, InputCombination input, object info, Enum eventType)
		{
			if (render.Camera.MouseHasTarget)
			{				
				MouseMoveTo(render.Camera.MouseTarget);
			}
		}

		/// <summary>
		/// Builds a path with SetPath and points mover.MouseDirection from the path's first node
		/// toward its second. A path of fewer than two nodes leaves the direction unchanged.
		/// </summary>
		public void MouseMoveTo(Point moveTo)
		{
			if (!Engine.MouseMovement)
			{
				return;
			}
			
			if (cancelMouseMovement)
			{
				return;
			}
			
			SetPath(moveTo);
			
			if (render.Path != null)
			{
				LinkedListNode<Point> start = render.Path.First;
				if (start != null && start.Next != null)
				{
					Direction dir = Entity.GetDirection(new Point(start.Value.X, start.Value.Y), new Point(start.Next.Value.X, start.Next.Value.Y));
					mover.MouseDirection = dir;
				}
			}
		}

		void HoldMovePreview(TimeSpan totalGameTime, InputCombination input, object info, Enum eventType)
		{
			// Holding sets the preview to the opposite of the toggle, so the hold inverts whatever
			// the toggle currently shows.
			movePreview = !movePreviewToggled;
		}

		void ToggleMovePreview(TimeSpan totalGameTime, InputCombination input, object info, Enum eventType)
		{
			movePreviewToggled = !movePreviewToggled;
		}

		void ActivateQuickbarHold(TimeSpan totalGameTime, InputCombination input, object info, Enum eventType)
		{
			itemQuickbar.Activate(true);
		}

		void ActivateQuickbarSequence(TimeSpan totalGameTime, InputCombination input, object info, Enum eventType)
		{
			itemQuickbar.Activate(false);
		}

		void EndTurn(TimeSpan totalGameTime, InputCombination input, object info, Enum eventType)
		{
			if (gameOver)
			{
				return;
			}

			if (!TurnHandler.PlayerInput)
			{
				return;
			}

			if (targeting || InMenu)
			{
				return;
			}

			// Passing is refused while targeting or inside a menu, so a turn cannot be skipped by
			// accident.
			player.Mobile.Pass();
		}
		
		void ShowCheats(TimeSpan totalGameTime, InputCombination input, object info, Enum eventType)
		{
			if (GUI.Modal || GUI.GetPrompt() != null)
			{
				return;
			}
			
			if (!Engine.AllowCheats)
			{
				return;
			}
			
			if (!cheats.Visible)
			{
				cheats.Show();
			}
			else
			{
				cheats.Hide();
			}
		}
		
		void Cancel(TimeSpan totalGameTime, InputCombination input, object info, Enum eventType)
		{
			Cancel();
		}
		
		void Confirm(TimeSpan totalGameTime, InputCombination input, object info, Enum eventType)
		{
			Confirm();
		}
		
		void ToggleMap(TimeSpan totalGameTime, InputCombination input, object info, Enum eventType)
		{
			ToggleMap();
		}
		
		void ToggleMap()
		{
			if (InMenu)
			{
				return;
			}
			
			miniMap.ToggleSize(Width, Height);
			
			if (miniMap.Maximized)
			{
				miniMapButton.Texture = Resources.GetTexture("mapbutton_minimize");
			}
			else
			{
				miniMapButton.Texture = Resources.GetTexture("mapbutton_maximize");
			}
		}
		
		void Rest(TimeSpan totalGameTime, InputCombination input, object info, Enum eventType)
		{
			Rest();
		}
		
		void ShowStatusWindow(TimeSpan totalGameTime, InputCombination input, object info, Enum eventType)
		{
			if (GUI.GetPrompt() != null)
			{
				return;
			}
			
			if (GUI.Modal)
			{
				// A modal shop is closed so the status window can open; any other modal blocks it.
				if (shopMenu.Visible && shopMenu.Modal)
				{
					CloseShop();
				}
				else
				{
					return; //Can't interrupt modals and their menu
				}
			}
			
			ShowStatusWindow(false);
		}
		
		void ShowFormsWindow(TimeSpan totalGameTime, InputCombination input, object info, Enum eventType)
		{
			if (GUI.GetPrompt() != null)
			{
				return;
			}
			
			if (GUI.Modal)
			{
				if (shopMenu.Visible && shopMenu.Modal)
				{
					CloseShop();
				}
				else
				{
					return; //Can't interrupt modals and their menu
				}
			}

			ShowFormsWindow(false);
		}
		
		void ShowEquipWindow(TimeSpan totalGameTime, InputCombination input, object info, Enum eventType)
		{
			if (GUI.GetPrompt() != null)
			{
				return;
			}
			
			if (GUI.Modal)
			{
				if (shopMenu.Visible && shopMenu.Modal)
				{
					CloseShop();
				}
				else
				{
					return; //Can't interrupt modals and their menu
				}
			}

			ShowEquipWindow(false);
		}

		void Move(TimeSpan totalGameTime, InputCombination input, object info, Enum eventType)
		{
			Direction dir;
			// The direction comes from the event type's name; events whose name is not a Direction
			// member are ignored.
			if (Enum.TryParse(eventType.ToString(), out dir))
			{
				Move(dir);
			}
		}

		void Move(Direction dir)
		{
			// While targeting, direction keys cycle targets instead of moving the player.
			if (targeting)
			{
				if (resting || traveling)
				{
					return;
				}
				
				if (gameOver)
				{
					return;
				}
				
				Target(dir);
				
				return;
			}
			
			// The key stays down on the mover until CommitMove releases it.
			mover.Keys[dir] = KeyState.Down;
		}

		void FastTravel(TimeSpan totalGameTime, InputCombination input, object info, Enum eventType)
		{
			// The refusal sound and log message are only given outside menus.
			if (!CanFastTravel())
			{
				if (!InMenu)
				{
					Sound sound = Resources.GetSound("sound_nope");
					if (sound != null)
					{
						sound.Play();
					}
					GameLog.Write("Can't fast travel right now!");
				}
				return;
			}
			
			// The mouse position is made relative to the viewport. When scaled, it is mapped to
			// base render target space; for example, x 800 in a 1920-wide viewport with a 960-wide
			// base target becomes 400.
			MouseState state = Mouse.GetState().Flip();
			float x = state.X - Viewport.X;
			float y = state.Y - Viewport.Y;

			if (Scaled)
			{
				x = (x * BaseTarget.Width) / (Viewport.Width * 1.0f);
				y = (y * BaseTarget.Height) / (Viewport.Height * 1.0f);
			}
			
			// Only clicks inside the minimap travel, using coordinates relative to the minimap's
			// origin.
			if (miniMap.WindowArea.Contains((int)x, (int)y))
			{
				x -= miniMap.X;
				y -= miniMap.Y;
			
				miniMap.FastTravel(x, y, FastTravelTo);
			}
			
			
		} 
		
		void CommitMove(TimeSpan totalGameTime, InputCombination input, object info, Enum eventType)
		{
			Direction dir;
			// When cancelMouseMovement is set, the release only frees the key or mouse direction
			// and clears the flag, skipping CommitMove and its animation cancel. A null event type
			// or an unparsable name is treated like a mouse release.
			if (eventType != null && Enum.TryParse(eventType.ToString(), out dir))
			{
				if (cancelMouseMovement)
				{
					if (dir != Direction.None)
					{
						mover.Keys[dir] = KeyState.Up;
					}
					else
					{
						mover.MouseDirection = Direction.None;
					}

					cancelMouseMovement = false;
					return;
				}
				
				CommitMove(dir);

				return;
			}
			
			if (cancelMouseMovement)
			{
				mover.MouseDirection = Direction.None;
				cancelMouseMovement = false;
				return;
			}
			
			CommitMove(Direction.None);
		}

		/// <summary>
		/// Releases the given key, or the mouse direction for None. When move animations are off,
		/// it also cancels the mover's current animation.
		/// </summary>
		void CommitMove(Direction dir, bool timeout = false)
		{
			if (dir != Direction.None)
			{
				mover.Keys[dir] = KeyState.Up;
			}
			else
			{
				mover.MouseDirection = Direction.None;
			}
			
			if (!Engine.MoveAnimations)
			{
				mover.CancelAnimation();
			}
		}

		void Target(Direction dir)
		{
			// Up, UpRight, Right and DownRight step forward through targets; the other four
			// directions step back, and None does nothing.
			if (dir == Direction.Up || dir == Direction.UpRight || dir == Direction.Right || dir == Direction.DownRight)
			{
				NextTarget();
			}
			else
				if (dir != Direction.None)
			{
				PrevTarget();
			}
		}

		/// <summary>
		/// Candidates are collected from render.TargetTiles and filtered by the ability's static
		/// and self rules. They are sorted by X - Y ascending, with mobiles first when that option
		/// is set. For example, (2,5) with key -3 comes before (5,2) with key 3.
		/// </summary>
		void NextTarget()
		{
			IEnumerable<IAttackable> targets = level.GetTargets(true, true, render.TargetTiles);
			if (!render.TargetAbility.TargetStatic)
			{
				targets = targets.Where(t => !(t is IStaticObject));
			}

			if (!render.TargetAbility.TargetSelf && !render.TargetAbility.GroundTarget)
			{
				targets = targets.Where(t => !(t is IMobile && ((IMobile)t).IsPlayer));
			}

			List<IAttackable> t2;
			
			if (Engine.PrioritizeMobilesKbTargeting)
			{
				t2 = targets
					.OrderBy(t => t is IMobile ? 0 : 1)
					.ThenBy(t => t.X - t.Y)
					.ToList();
			}
			else
			{
				t2 = targets
					.OrderBy(t => t.X - t.Y)
					.ToList();
			}
			
			if (t2.Count == 0)
			{
				return;
			}
			
			// A keyboard target that is no longer a candidate is dropped, along with the
			// remembered one.
			if (!t2.Contains(render.KeyboardTarget))
			{
				render.KeyboardTarget = null;
				lastKbTarget = null;
			}
			
			for (int i = 0; i < t2.Count; i++)
			{
				if (t2[i] == render.CurrentTarget)
				{
					// Takes the entry after the current target, with the index wrapped by Wrap
					// into the list range.
					render.KeyboardTarget = t2[(i + 1).Wrap(0, t2.Count)];
					
					// When the next entry is the player and the ability can't target self or
					// ground, one more entry is skipped. If that one is still the player, the
					// choice is cleared so the fallback below runs.
					if (render.KeyboardTarget.IsPlayer && !render.TargetAbility.TargetSelf && !render.TargetAbility.GroundTarget)
					{
						render.KeyboardTarget = t2[(i + 2).Wrap(0, t2.Count)];
					}

					if (!render.KeyboardTarget.IsPlayer || render.TargetAbility.TargetSelf || render.TargetAbility.GroundTarget)
					{
						break;
					}
					
					render.KeyboardTarget = null;
					
					break;
				}
			}

			// When the current target was not found or was cleared, the first non-player entry in
			// sorted order is taken.
			if (render.KeyboardTarget == null)
			{
				for (int i = 0; render.KeyboardTarget == null && i < t2.Count; i++)
				{
					render.KeyboardTarget = t2[i];
					if (render.KeyboardTarget.IsPlayer && !render.TargetAbility.TargetSelf && !render.TargetAbility.GroundTarget)
					{
						render.KeyboardTarget = null;
					}
				}
			}
		}

		void PrevTarget()
		{
			IEnumerable<IAttackable> targets = level.GetTargets(true, true, render.TargetTiles);
			// Unlike NextTarget, statics are kept for ground-target abilities here.
			if (!render.TargetAbility.TargetStatic && !render.TargetAbility.GroundTarget)
			{
				targets = targets.Where(t => !(t is IStaticObject));
			}
			
			if (!render.TargetAbility.TargetSelf && !render.TargetAbility.GroundTarget)
			{
				targets = targets.Where(t => !(t is IMobile && ((IMobile)t).IsPlayer));
			}
			
			List<IAttackable> t2;
			
			if (Engine.PrioritizeMobilesKbTargeting)
			{
				t2 = targets
					.OrderBy(t => t is IMobile ? 0 : 1)
					.ThenBy(t => t.X - t.Y)
					.ToList();
			}
			else
			{
				t2 = targets
					.OrderBy(t => t.X - t.Y)
					.ToList();
			}
			
			// Here the stale target is cleared before the empty check, so an empty list also
			// resets it.
			if (!t2.Contains(render.KeyboardTarget))
			{
				render.KeyboardTarget = null;
				lastKbTarget = null;
			}
			
			if (t2.Count == 0)
			{
				return;
			}

			for (int i = 0; i < t2.Count; i++)
			{
				if (t2[i] == render.CurrentTarget)
				{
					render.KeyboardTarget = t2[(i - 1).Wrap(0, t2.Count)];
					
					if (render.KeyboardTarget.IsPlayer && !render.TargetAbility.TargetSelf && !render.TargetAbility.GroundTarget)
					{
						render.KeyboardTarget = t2[(i - 2).Wrap(0, t2.Count)];
					}

					if (!render.KeyboardTarget.IsPlayer || render.TargetAbility.TargetSelf || render.TargetAbility.GroundTarget)
					{
						break;
					}
					
					render.KeyboardTarget = null;
					
					break;
				}
			}

			if (render.KeyboardTarget == null)
			{
				// The backward fallback starts at the last mobile when mobiles are prioritised
				// (they sort first), otherwise at the last entry. For example, with 3 mobiles and
				// 2 statics it starts at index 2.
				for (int i = Engine.PrioritizeMobilesKbTargeting ? (t2.Where(t => t is IMobile).Count() - 1).Wrap(t2.Count) : t2.Count - 1; render.KeyboardTarget == null && i >= 0; i--)
				{
					render.KeyboardTarget = t2[i];
					if (render.KeyboardTarget.IsPlayer && !render.TargetAbility.TargetSelf && !render.TargetAbility.GroundTarget)
					{
						render.KeyboardTarget = null;
					}
				}
			}
		}

		#endregion

		#region GUI

		/// <summary>
		/// Each loop stops after 100 iterations, so a dialog or prompt that never closes cannot
		/// hang it. Exceptions thrown by a prompt's Hide are swallowed.
		/// </summary>
		public void CloseMenus(bool fade = false)
		{
			int i = 0;
			
			while (GUI.TryCloseDialogWindow())
			{
				if (i >= 100)
				{
					break;
				}
				
				i++;
			}
			
			i = 0;
			
			IPrompt p;
			while ((p = GUI.GetPrompt()) != null)
			{
				if (i >= 100)
				{
					break;
				}
				
				try
				{
					p.Hide(false);
				}
				catch
				{
				}
				
				i++;
			}

			statisticsView.Hide(fade);
			mainMenu.Hide(fade);
			equipWindow.Hide(fade);
			statusMenu.Hide(fade);
			formsWindow.Hide(fade);
		}
		
		public override void ResolutionChanged()
		{
			base.ResolutionChanged();
			
			RepositionGUI();
			
			// After the layout is redone, the chunks of every level in the save are disposed, and
			// failures are ignored.
			if (save != null && save.Levels != null)
			{
				foreach (Level l in save.Levels.Values)
				{
					try
					{
						l.DisposeChunks();
					}
					catch
					{
					}
				}
			}
		}

		public void RepositionGUI()
		{
			mainMenu.SetPosition(Width / 2, (Height - mainMenu.Height) / 2);
			Options.Menu.SetPosition((Width - Options.Menu.Width) / 2, (Height - Options.Menu.Height) / 2);
			cheats.SetPosition((Width - cheats.Width) / 2, (Height - cheats.Height) / 2);
			// X is the smaller of the collapsed-width centre and a right edge 16 px inside for the
			// full width. Y is kept between the quickbar's bottom and the screen bottom. For
			// example, Width 1280, FullWidth 600 and CollapsedWidth 300 give min(664, 490) = 490.
			equipWindow.SetPosition(Math.Min(Width - equipWindow.FullWidth - 16, (Width - equipWindow.CollapsedWidth) / 2), Calc.Clamp((Height - equipWindow.Height) / 2, itemQuickbar.Bottom + 6, Height - equipWindow.Height));
			// If the full window still reaches the right margin, it is centred on its full width
			// instead.
			if (equipWindow.X + equipWindow.FullWidth >= Width - Engine.GuiMargin - 8)
			{
				equipWindow.SetX((Width - equipWindow.FullWidth) / 2);
			}
			statisticsView.SetPosition((Width - statisticsView.Width) / 2, (Height - statisticsView.Height) / 2);
			formsWindow.SetPosition((Width - formsWindow.Width) / 2, (Height - formsWindow.Height) / 2);
			statusMenu.SetPosition((Width - statusMenu.Width) / 2, (Height - statusMenu.Height) / 2);
			// The shop is centred but kept at least 180 px from the left and 16 px from the right;
			// when the two bounds conflict, the right bound wins.
			shopMenu.SetPosition(Math.Min(Math.Max((Width - shopMenu.Width) / 2, 180), Width - 16 - shopMenu.Width), (Height - shopMenu.Height) / 2);
			
			// The log keeps its current position unless it would run off the right or bottom edge.
			log.SetPosition(log.X + log.Width >= Width ? Width - log.Width - 1 : log.X, log.Y + log.Height >= Height ? Height - log.Height - 1 : log.Y);
			miniMap.SetPosition(Width - 15 - miniMapSize - Engine.GuiMargin, 15 + Engine.GuiMargin);
			miniMap.ResolutionChanged(miniMap.X, miniMap.Y);
			if (miniMap.Maximized)
			{
				// Toggling twice keeps the minimap maximised while resizing it to the new Width
				// and Height.
				miniMap.ToggleSize(Width, Height);
				miniMap.ToggleSize(Width, Height);
			}

			// Order matters here: the abilities widget follows miniMap.Y, the quickbar follows the
			// widget's bottom, and the turn display follows the minimap.
			abilitiesWidget.SetOriginalPosition(Width / 2, miniMap.Y);
			itemQuickbar.SetPosition(Width / 2, abilitiesWidget.Bottom + 6);
			turnDisplay.SetX(miniMap.Right - 32 - 4);
			turnDisplay.SetY(miniMap.Bottom + 8);

			healthbar.SetPosition((Width - healthbar.Width) / 2, Height - 53 - Engine.GuiMargin);
			// Stamina and the other bar sit side by side under the health bar's centre, 5 px apart
			// from it on each side.
			stabar.SetPosition(healthbar.X + healthbar.Width / 2 - 5 - stabar.Width, healthbar.Y + 20);
			spbar.SetPosition(healthbar.X + healthbar.Width / 2 + 5, healthbar.Y + 20);

			buffsWidget.SetOriginalPosition(healthbar.X + healthbar.Width / 2, healthbar.Y - 6);
			
			status.SetPosition(Engine.GuiMargin + 15, Height - 15 - status.Height - Engine.GuiMargin);
			menuButtons.SetPosition(status.X, status.Y - 5 - menuButtons.Height);
			midIndicator.SetPosition(Width - 32 - midIndicator.Width - Engine.GuiMargin, Height - 32 - midIndicator.Height - Engine.GuiMargin);
			
			miniMapButton.SetPosition(Width - 15 - Engine.GuiMargin - 5 - 16, 15 + Engine.GuiMargin + 5);
			
			UpdateConvoWindowPosition();
		}
		
		/// <summary>
		/// The shop is always closed, but the main menu is only disabled on request.
		/// </summary>
		public void DisableUI(bool disableMainMenu = false)
		{
			statusMenu.Disable();
			formsWindow.Disable();
			equipWindow.Disable();
			abilitiesWidget.Disable();
			
			if (disableMainMenu)
			{
				mainMenu.Disable();
			}
			
			shopMenu.Close();
		}
		
		public void EnableUI()
		{
			statusMenu.Enable();
			formsWindow.Enable();
			equipWindow.Enable();
			abilitiesWidget.Enable();
			mainMenu.Enable();
		}
		
		void UpdateConvoWindowPosition()
		{
		}
		
		public void ShowAltar(Altar altar)
		{
			// Each call builds a new modal altar menu, centred using its drop-down height.
			AltarMenu menu = new AltarMenu(GUI.DefaultFont, altar);
			menu.SetPosition((Width - menu.Width) / 2, (Height - (int)menu.DropDownHeight) / 2);
			GUI.Add(menu);
			menu.Modal = true;
			menu.Show(false);
		}
		
		#endregion
    }
}
