/*
 * Handles the main game's menu input and window switching. Confirm and Cancel send one accept or
 * back key to whichever window or mode has priority at that moment. The Open, Close and Show
 * methods switch the status, forms and equip windows so that showing one hides the other two, then
 * commit changes and refresh the toolbar buttons. The debug commands change player, level and
 * renderer state directly, and LoadContent registers the fonts that the damage particles are built
 * from. All of these read and write the shared possessWindow, targeting, resting, traveling and
 * gameOver state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Galsavel.Framework.Xna.Fonts;
using Galsavel.Framework.Xna.GUI;
using MidBoss.Entities;
using MidBoss.Graphics;
using MidBoss.GUI;
using MidBoss.PC;
using MidBoss.Combat;
using MidBoss.Convo;
using MidBoss.Environments;
using MidBoss.Entities.StatusEffects;

namespace MidBoss.GameModes
{
	public partial class MainGame : Galsavel.Framework.Xna.SteppedGameMode, IMidBossGameMode
	{
		/// <summary>
		/// Checks in a fixed order: possess window, then any prompt, then the options menu (unless
		/// it is confirming changes), then targeting. Each branch returns, so one press acts on
		/// only one thing, and nothing happens if no case matches.
		/// </summary>
		private void Confirm()
		{
			if(possessWindow != null && possessWindow.Visible)
			{
				this.possessWindow.Accept();
				return;
			}

			MidBoss.GUI.IPrompt prompt = base.GUI.GetPrompt();
			if(prompt != null)
			{
				prompt.Accept();
				return;
			}

			if(MidBoss.GUI.Options.Menu.Visible && !MidBoss.GUI.Options.Menu.ConfirmingChanges)
			{
				// Returns to the main menu, applies and saves the options, then rebinds keys from
				// them.
				mainMenu.Show();
				MidBoss.GUI.Options.Menu.Apply(true);
				MidBoss.GUI.Options.Save();
				RebindKeys();
				return;
			}

			if(targeting)
			{
				ConfirmTarget();
				return;
			}
		}

		/// <summary>
		/// An else-if chain from the most transient UI to the least, so only the first matching
		/// branch runs. Dialogs and prompts come first, then modal windows, then the game windows,
		/// then targeting, rest and travel. The main menu opens only as a last resort, and only
		/// when the game is not over or once the game-over text is done.
		/// </summary>
		private void Cancel()
		{
			// Declared here so the modal branch can assign it inside its condition and use it in
			// the body.
			ItemDropDown itemDropDown = null;
			// Closing the dialog happens as a side effect of this call, so the empty body only
			// stops the chain.
			if(base.GUI.TryCloseDialogWindow())
			{
			}
			else if(base.GUI.GetPrompt() != null)
				base.GUI.GetPrompt().Cancel();
			else if(equipWindow.IsCapturing)
				equipWindow.StopCapture();
			else if(MidBoss.GUI.Options.Menu.Visible && !MidBoss.GUI.Options.Menu.ConfirmingChanges)
			{
				// Unlike Confirm, this hides the options menu without calling Apply, but it still
				// saves and rebinds keys.
				mainMenu.Show();
				MidBoss.GUI.Options.Menu.Hide();
				MidBoss.GUI.Options.Save();
				RebindKeys();
			}
			else if(AltarMenuVisible)
				CloseAltarMenu();
			else if(base.GUI.Modal && (itemDropDown = (from w in base.GUI.Widgets where w is ItemDropDown select (ItemDropDown)w).FirstOrDefault<ItemDropDown>()) != null)
				itemDropDown.Hide();
			else if(statisticsView.Visible)
				statisticsView.Hide();
			else if(mainMenu.Visible)
				Continue_OnClick(null);
			else if(possessWindow != null && possessWindow.Visible)
				possessWindow.Cancel();
			else if(statusMenu.Visible)
				ShowStatusWindow(false);
			else if(formsWindow.Visible)
				ShowFormsWindow(false);
			else if(equipWindow.Visible)
				ShowEquipWindow(false);
			else if(shopMenu.Visible)
				CloseShop();
			else if(targeting)
				StopTargeting(true);
			else if(resting)
			{
				// Rest and travel are stopped with a log line so the player can see the cancel
				// took effect.
				StopResting();
				MidBoss.GUI.GameLog.Write("Rest cancelled.");
			}
			else if(traveling)
			{
				StopTraveling();
				MidBoss.GUI.GameLog.Write("Fast travel cancelled.");
			}
			else if(!gameOver && player.Mobile != null && (!(player.Mobile is MidBoss.Entities.Imp) || !(player.Mobile.Animation is MidBoss.Graphics.DeathAnimation)))
				mainMenu.Show(false);
			else if(gameOver && gameOverText.Done)
				mainMenu.Show(false);
		}
		/// <summary>
		/// Searches the GUI widgets for the first AltarMenu on every access, and returns false when
		/// none is registered.
		/// </summary>
		private bool AltarMenuVisible
		{
			get
			{
				// Find instances of windows
				MidBoss.GUI.AltarMenu altarMenu = (from w in base.GUI.Widgets
											where w is MidBoss.GUI.AltarMenu
											select (MidBoss.GUI.AltarMenu)w).FirstOrDefault<MidBoss.GUI.AltarMenu>();
				return altarMenu != null && altarMenu.Visible;
			}
		}
		public void CloseAltarMenu()
		{
			// Find instances of windows
			MidBoss.GUI.AltarMenu altarMenu = (from w in base.GUI.Widgets
										where w is MidBoss.GUI.AltarMenu
										select (MidBoss.GUI.AltarMenu)w).FirstOrDefault<MidBoss.GUI.AltarMenu>();
			// Does nothing when no altar menu exists. Removing the menu from the GUI means the
			// next lookup by AltarMenuVisible finds none.
			if(altarMenu != null)
			{
				altarMenu.Close();
				base.GUI.Remove(altarMenu, true);
			}
		}
		private void ClosePossessWindow(bool lerpCamera = true)
		{
			if(possessWindow != null)
			{
				// When the possess target is not the player's current mobile and a PossessAction
				// is running, the action and the camera both get a 0.25 second lerp so they move
				// in step.
				if(lerpCamera && possessWindow.Target != Engine.Player.Mobile && MidBoss.Combat.ActiveActions.ActiveAction is PossessAction)
				{
					((PossessAction)MidBoss.Combat.ActiveActions.ActiveAction).Lerping = true;
					((PossessAction)MidBoss.Combat.ActiveActions.ActiveAction).LerpTime = TimeSpan.FromSeconds(0.25);
					render.Camera.LerpToPlayer(0.25);
				}
				base.GUI.Remove(possessWindow, true);
				// Set to null because Confirm and Cancel test this field for null before using it.
				possessWindow = null;
			}
		}

		private void CommitMenuChanges()
		{
			// Commits only once all three windows are hidden. Moving from status to equip keeps
			// one visible and defers the commit. Closing equip then leaves none visible and
			// commits.
			if(!statusMenu.Visible && !formsWindow.Visible && !equipWindow.Visible)
			{
				statusMenu.Commit();
				equipWindow.Commit();

			}
		}

		/// <summary>
		/// Calls the toggling ShowStatusWindow only when the window is hidden, so calling
		/// OpenStatus twice does not close it.
		/// </summary>
		public void OpenStatus(bool force = false)
		{
			if(!statusMenu.Visible)
				ShowStatusWindow(force);
		}
		public void CloseStatus(bool force = false)
		{
			if(statusMenu.Visible)
				ShowStatusWindow(force);
		}
		private void ShowStatusWindow(bool force = false)
		{
			if(!statusMenu.Visible)
			{
				// Opening is refused while logic is paused, when it is not the player's input
				// turn, or while the game-over text is still playing, unless force is set. Closing
				// is never blocked.
				if(Engine.PauseLogic || !TurnHandler.PlayerInput || gameOver && !gameOverText.Done)
				{
					if(!force)
						return;
				}

				statusMenu.Show(false);

				if(formsWindow.Visible)
					formsWindow.Hide(false);
				if(equipWindow.Visible)
					equipWindow.Hide(false);

			}
			else
			{
				statusMenu.Hide(false);
			}
			CommitMenuChanges();
			UpdateMenuButtons();
		}
		public void OpenForms(bool force = false)
		{
			if(!formsWindow.Visible)
				ShowFormsWindow(force);
		}
		public void CloseForms(bool force = false)
		{
			if(formsWindow.Visible)
				ShowFormsWindow(force);
		}
		/// <summary>
		/// Other menus are closed first. The merchant is turned toward the player only when the
		/// player has a mobile.
		/// </summary>
		private void ShowShop(MidBoss.Entities.Merchant merchant)
		{
			CloseMenus(false);
			shopMenu.Open(merchant);

			if(Engine.Player.Mobile != null)
				merchant.Direction = Entity.GetDirection(merchant.Position, Engine.Player.Mobile.Position);
		}
		private void CloseShop()
		{
			// After hiding the shop, calls FinishSave, StartSave and FinishSave in that order, so
			// a new save is started between two finishes.
			shopMenu.Hide(false);
			save.FinishSave();
			save.StartSave();
			save.FinishSave();
		}
		private void ShowFormsWindow(bool force = false)
		{
			if(!formsWindow.Visible)
			{
				// Uses the same gate as the status window: opening is blocked unless force is set,
				// and hiding always proceeds.
				if(Engine.PauseLogic || !TurnHandler.PlayerInput || gameOver && !gameOverText.Done)
				{
					if(!force)
						return;
				}

				formsWindow.Show(false);

				if(statusMenu.Visible)
					statusMenu.Hide(false);
				if(equipWindow.Visible)
					equipWindow.Hide(false);

				// No longer need the tutorial once you go here
				Tutorial.OpenedFormsWindow = true;
			}
			else
			{
				formsWindow.Hide(false);
			}
			CommitMenuChanges();
			UpdateMenuButtons();
		}

		public void OpenEquip(bool force = false)
		{
			if(!equipWindow.Visible)
				ShowEquipWindow(force);
		}
		public void CloseEquip(bool force = false)
		{
			if(equipWindow.Visible)
				ShowEquipWindow(force);
		}
		private void ShowEquipWindow(bool force = false)
		{
			if(!equipWindow.Visible)
			{
				// Uses the same gate as the status and forms windows.
				if(Engine.PauseLogic || !TurnHandler.PlayerInput || gameOver && !gameOverText.Done)
				{
					if(!force)
						return;
				}

				equipWindow.Show(false);

				if(statusMenu.Visible)
					statusMenu.Hide(false);
				if(formsWindow.Visible)
					formsWindow.Hide(false);
			}
			else
			{
				equipWindow.Hide(false);
			}

			CommitMenuChanges();
			UpdateMenuButtons();
		}

		/// <summary>
		/// Updates the state of the menu buttons.
		/// </summary>
		private void UpdateMenuButtons()
		{
			// Every reference is null-checked, so this can run before the buttons or windows
			// exist.
			if(menuButtons == null) return;

			if(menuButtons.StatsButton != null && statusMenu != null)
				menuButtons.StatsButton.Active = statusMenu.Visible;

			if(menuButtons.FormsButton != null && formsWindow != null)
				menuButtons.FormsButton.Active = formsWindow.Visible;

			if(menuButtons.ItemsButton != null && equipWindow != null)
				menuButtons.ItemsButton.Active = equipWindow.Visible;

			// The rest button is enabled whenever resting becomes possible. It is disabled only
			// when not resting, so it stays enabled during a rest even if CanRest turns false.
			if(CanRest() && menuButtons.RestButton.IsDisabled)
				menuButtons.RestButton.Enable();
			else if(!CanRest() && menuButtons.RestButton.IsEnabled && !resting)
				menuButtons.RestButton.Disable();

			menuButtons.RestButton.Active = resting;

		}

		private void UpdateTurnIcons()
		{
			// Show all enemy actor portraits near the player on the turn order display
			var visibleMobs = level.GetMobilesAround(player.Mobile, false, true, true);
			// playerVisible is true when GetMobilesAround returns at least one mobile.
			bool playerVisible = visibleMobs.Count() > 0;
			if(playerVisible)
			{
				Tutorial.MobsVisible = true;
				// The turn display is hidden during a conversation that does not show turn order,
				// or when the active action asks for it to be hidden.
				if(Conversation.IsActive && !Conversation.ShowTurnOrder ||
					ActiveActions.ActiveAction != null && ActiveActions.ActiveAction.HideTurnDisplay)
				{
					// Don't show the display during conversation
					if(turnDisplay.Visible)
						turnDisplay.Hide();
				}
				else
				{
					// Show it if not in conversation
					if(!turnDisplay.Visible)
						turnDisplay.Show();

					// Refreshed on every call while shown, with the top 7 mobiles taken relative
					// to the camera's logic position.
					turnDisplay.SetMobiles(TurnHandler.GetTopMobiles(render.Camera.LogicPosition, 7).ToArray<IMobile>());
				}
			}
			else
			{
				Tutorial.MobsVisible = false;
				// We should hide the turn log so it isn't a distraction
				if(turnDisplay.Visible)
					turnDisplay.Hide();
			}
		}

		private void Immortality()
		{
			if(gameOver)
				return;

			Engine.Immortality = !Engine.Immortality;
		}
		private void Heal()
		{
			if(gameOver)
				return;

			if(player.Mobile != null)
			{
				// Refills health, mana and stamina to their maximums. This is skipped when the
				// player has no mobile.
				player.Mobile.Health.Current = player.Mobile.Health.Max;
				player.Mobile.Mana.Current = player.Mobile.Mana.Max;
				player.Mobile.Stamina.Current = player.Mobile.Stamina.Max;
			}
		}

		private void RevealMap()
		{
			var points = new HashSet<Point>();
			for(int y = 0; y < level.TileHeight; y++)
			{
				for(int x = 0; x < level.TileWidth; x++)
				{
					points.Add(new Point(x, y));

					// The tile is changed and written back through the indexer. Only non-empty
					// tiles are marked explored, and the minimap is flagged dirty so it redraws.
					Tile t = level[x, y];
					if(t.Type != TileType.Empty)
					{
						t.Explored = true;
					}
					level[x, y] = t;
				}
			}
			miniMap.Dirty = true;
		}
		private void ToggleClip()
		{
			player.Mobile.Clips = !player.Mobile.Clips;
			// Logs "off" when Clips is true, since noclip is the inverse of clipping.
			GameLog.Write("Noclip {0}", player.Mobile.Clips ? "off" : "on");
		}
		private void LevelUp()
		{
			if(gameOver)
				return;

			// Grants exactly the missing experience: with 80 of 100, the player gains 20.
			player.GainExperience(player.ExperienceToLevel - player.Experience, true);
		}
		private void SpeedHack()
		{
			if(gameOver)
				return;

			// Check for recursive scaling shit
			SpeedHack spd = new SpeedHack();
			// Each of these toggles adds the buff when Buffs.Contains reports none, and removes it
			// otherwise.
			if(player.Mobile.Buffs.Contains(spd))
			{
				player.Mobile.Buffs.Remove(spd);
				return;
			}

			player.Mobile.Buffs.Add(spd);
		}
		private void Omniscience()
		{
			render.ShowAllEntities = !render.ShowAllEntities;
			if(render.ShowAllEntities)
				GameLog.Write("Omniscience: on");
			else
				GameLog.Write("Omniscience: off");
		}
		private void SuperStealth()
		{
			if(gameOver)
				return;

			SuperStealth stealth = new SuperStealth();
			if(player.Mobile.Buffs.Contains(stealth))
			{
				player.Mobile.Buffs.Remove(stealth);
				return;
			}

			player.Mobile.Buffs.Add(stealth);
		}
		private void LearnAbilities()
		{
			if(gameOver)
				return;

			// Each pass grants the experience still needed for the next level, repeating until the
			// form is mastered or locked. The labels are then refreshed to show the result.
			while(!player.CurrentForm.Mastered && !player.CurrentForm.Locked)
				player.GainFormExp(player.CurrentForm.ExpToLevel - player.CurrentForm.Experience, true);

			formsWindow.UpdateLabels();
		}
		private void FloorDown()
		{
			// Going down has no upper limit here, while FloorUp stops at floor 0.
			OnZone(level, player.Floor + 1);
		}
		private void FloorUp()
		{
			if(player.Floor > 0)
				OnZone(level, player.Floor - 1);
		}
		private void SuperSaiyimp()
		{
			if(gameOver)
				return;

			SuperSaiyimp sap = new SuperSaiyimp();
			if(player.Mobile.Buffs.Contains(sap))
			{
				player.Mobile.Buffs.Remove(sap);
				return;
			}

			player.Mobile.Buffs.Add(sap);
		}
		private void GiveMoney()
		{
			var rng = new Galsavel.Framework.Random.MersenneTwister();
			player.Currency += 25 + rng.Next(26);
			player.Cratefish += 15 + rng.Next(21);
		}

		public override void LoadContent(TimeSpan totalGameTime)
		{
			Log.WriteLine("Loading main game content");

			base.LoadContent(totalGameTime);

			fpsFont = base.Content.Load<SpriteFont>("FPSfont");

			menuFont = Resources.LoadFont("Menu Font", "menufont");
			bindFont = Resources.LoadFont("Bind Font", "bindfont");
			notifyFont = Resources.LoadFont("Notification Font", "notificationfont");
			nameplateFont = Resources.LoadFont("Nameplate Font", "nameplatefont");

			// Preload Bitstream Vera
			Resources.LoadFont("Controls font", "Bitstream High Contrast");

			if(Engine.HighContrastFont)
			{
				// The font name comes from two flags. For example, high contrast plus pixel font
				// gives "pixelvera medium high contrast".
				Resources.LoadFont("Damage Font Medium", Engine.PixelFont ? "pixelvera medium high contrast" : "damagemedium high contrast", isPixelFont: Engine.PixelFont);
				Resources.LoadFont("Damage Font Large", Engine.PixelFont ? "pixelvera large high contrast" : "damagelarge high contrast", isPixelFont: Engine.PixelFont);
			}
			else
			{
				Resources.LoadFont("Damage Font Medium", Engine.PixelFont ? "pixelvera medium" : "damagemedium", isPixelFont: Engine.PixelFont);
				Resources.LoadFont("Damage Font Large", Engine.PixelFont ? "pixelvera large" : "damagelarge", isPixelFont: Engine.PixelFont);
			}

			// Built after the loads above, because it fetches fonts by the names they registered.
			DamageParticles p = new DamageParticles(null, 
				base.GUI.DefaultFont.GetFont(true, false), 
				Resources.GetFont("Damage Font Medium").GetFont(false, false), 
				Resources.GetFont("Damage Font Large").GetFont(false, false), 
				Resources.GetFont("Bind Font").GetFont(false, false));
			Engine.DamageParticles = p;
		}

		public override void UnloadContent()
		{
			base.UnloadContent();
			Log.WriteLine("Unloading main game content");

			// The base unload and the log line always run, but the renderer is unloaded only when
			// loaded is set.
			if(!loaded)
				return;

			render.Unload();
		}

		private void InitializeGraphics()
		{
			// Passes this mode's own graphics device and content manager to the overload.
			InitializeGraphics(GraphicsDevice, Content);
		}
	}
}
