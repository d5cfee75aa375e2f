/*
 * Handles the player's actions in the main game mode: importing a death card, ending the game,
 * bumping into things, aiming abilities, resting, fast travel, the depossess and possess dialogs,
 * and the notices for learning and levelling up. The methods share state through the fields
 * gameOver, resting, traveling, targeting, possessing, activeAbility, fastTravelInfo and
 * masteredForm, and most entry points refuse to act while any of those flags, a menu or a modal
 * dialog is active. OnPlayerTurn drives the turn-by-turn work. On each player turn it either
 * checks whether resting should stop, takes one step of fast travel, or starts a save. Fast travel
 * starts with a fade-out action whose completion sets traveling and re-enters FastTravelTo.
 * StopTraveling queues a wait-for-save followed by a fade-in.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Galsavel.Framework.Xna;
using Galsavel.Framework.Xna.GUI;
using Galsavel.Framework.Xna.Audio;
using Galsavel.Framework.AI.AStar;
using MidBoss.Entities;
using MidBoss.Entities.Abilities;
using MidBoss.Entities.StatusEffects;
using MidBoss.Environments;
using MidBoss.Combat;
using MidBoss.Graphics;
using MidBoss.GUI;
using MidBoss.Convo;
using MidBoss.PC;
using MidBoss;

namespace MidBoss.GameModes
{
	public partial class MainGame : SteppedGameMode, IMidBossGameMode
	{
		#region CardImport

		/// <summary>
		/// Reads the name, species and date from the imported card and builds the file name from
		/// the name and the date converted to UTC. It writes the card texture as a PNG into the
		/// cards folder, then leaves for the title screen and passes it the written path.
		/// </summary>
		private void cardImport_OnConfirm(CardImportDialog obj)
		{
			string name, species;
			DateTime date;

			DeathCardsWindow.GetNameDateTime("noname", obj.Card, out name, out date, out species);

			var filename = DeathCardMode.GetCardFilename(name, date.ToUniversalTime());

			var path = Path.Combine(Engine.GetCardsPath(), filename);

			// FileMode.Create overwrites a card file with the same name. The using block closes
			// the stream before the mode switch, so the PNG is fully written by the time the title
			// screen gets the path.
			using (FileStream fsCard = new FileStream(path, FileMode.Create, FileAccess.Write))
			{
				obj.Card.Texture.SaveAsPng(fsCard, obj.Card.Texture.Width, obj.Card.Texture.Height);
			}

			Log.WriteLine("Exiting to title due to card import");
			Manager.SwitchMode(new Titlescreen(Manager) { CardFile = path });
		}

		#endregion

		#region EndGame

		/// <summary>
		/// Setting gameOver makes CanMove, CanThrow, OnPlayerTurn, StartPossession and the
		/// depossess prompt ignore input from here on. The rest of the ending is handed to Scenes.
		/// </summary>
		public void StartEndGame()
		{
			gameOver = true;
			beatTheGame = true;

			Scenes.EndGame();
		}

		/// <summary>
		/// The credits are given a victory DeathCardMode built from the current save and snapshot.
		/// Only after that is the save flagged DoNotSave and deleted.
		/// </summary>
		public void EndGame()
		{
			Manager.SwitchMode(new Credits(Manager, new DeathCardMode(Manager, save, deathCardSnapshot, GetDeathCardColor(), "victory"), true));

			save.DoNotSave = true;
			save.Delete();
		}

		#endregion

		#region Events & Handlers

		/// <summary>
		/// These are plain event subscriptions, so calling this twice for the same mobile would run
		/// each handler twice.
		/// </summary>
		private void SetMobileEvents()
		{
			player.Mobile.OnDepossess += new DepossessHandler(Mobile_OnDepossess);
			player.Mobile.OnDamage += new DamageHandler(Mobile_OnDamage);
		}

		#endregion

		#region Methods

		/// <summary>
		/// Returns false as soon as any state that must swallow movement input is active: a menu,
		/// game over, resting, fast travel, targeting, a modal dialog, an open prompt, or a missing
		/// or dead player mobile.
		/// </summary>
		public bool CanMove()
		{
			if (InMenu)
				return false;

			if (gameOver)
				return false;

			if (resting)
				return false;

			if (traveling)
				return false;

			if (targeting)
				return false;

			if (GUI.Modal)
				return false;

			if (GUI.GetPrompt() != null)
				return false;

			if (player == null || player.Mobile == null || player.Mobile.IsDead)
				return false;

			return true;
		}

		/// <summary>
		/// Runs when a move is blocked and looks at the tile the player faces. A target there is
		/// attacked, except a Merchant while the MerchantAggro flag is absent, which does nothing
		/// and plays no sound. With no target, an interactible that can be used ends the method
		/// silently; otherwise the bump sound plays.
		/// </summary>
		private void mover_OnBlocked()
		{
			if (player == null || player.Mobile == null)
				return;

			var tar = player.Mobile.Position.Translate(player.Mobile.Direction);
			var target = level.GetTargets(tar.X, tar.Y, 1, 1).FirstOrDefault();

			var interactibles = level.GetEntitiesAround(tar.X, tar.Y, 1, 1).Where(e => e is IInteractible).Select(e => e as IInteractible);
			var interactible = interactibles.FirstOrDefault();

			if (target != null)
			{
				if (!(target is Merchant) || Engine.Player.Flags.Contains(GameFlags.MerchantAggro))
				{
					MeleeAttack attack = new MeleeAttack(player.Mobile, target, 0);

					// Attacks on destructible objects skip the slow wind-up so breaking objects
					// does not stall the player.
					if (attack.Target is IDestructibleObject) //don't wait for object attacks
					{
						var mAnim = attack.Animation as MeleeAnimation;

						if (mAnim != null)
							mAnim.FastWindUp = true;
					}

					player.Mobile.Attack(attack);

					return;
				}
			}
			else
			{
				if (interactible != null && interactible.CanInteract)
					return;

				var snd_bump = Resources.GetSound("sound_bump");
				snd_bump.Play();
			}
		}

		/// <summary>
		/// Same gates as CanMove, with two differences: it also requires the player's turn, and it
		/// does not check targeting, so a throw can be allowed while an ability is being aimed.
		/// </summary>
		private bool CanThrow()
		{
			if (!TurnHandler.PlayersTurn)
				return false;

			if (InMenu)
				return false;

			if (gameOver)
				return false;

			if (resting)
				return false;

			if (traveling)
				return false;

			if (GUI.Modal)
				return false;

			if (GUI.GetPrompt() != null)
				return false;

			if (player == null || player.Mobile == null || player.Mobile.IsDead)
				return false;

			return true;
		}

		/// <summary>
		/// Begins aiming an ability, or resolves it when the same ability is pressed again during
		/// targeting. If the current target is valid it is confirmed. A range-0 self-target ability
		/// targets the player, and a range-0 area ability targets the player's own area. Any other
		/// case cancels the old targeting and starts the new one.
		/// </summary>
		private void StartTargeting(Ability ability, IAbilityOwner owner)
		{
			if (!TurnHandler.PlayerInput)
				return;

			if (!owner.IsItem && InMenu)
				return;

			// When ability.Toggle is set, the ability is switched off with ToggleState(false) and
			// no targeting starts.
			bool wasToggled = ability.Toggle;

			if (wasToggled)
			{
				ability.ToggleState(false);
				return;
			}

			if (activeAbility != null)
			{
				bool sameTarget = owner.Ability.Targeting && activeAbility.Ability.InternalName == ability.InternalName;

				if (sameTarget && render.CurrentTarget != null && ability.CanTarget(render.CurrentTarget, player.Mobile))
				{
					ConfirmTarget();
					return;
				}
				else if (sameTarget && ability.TargetSelf && ability.Range == 0)
				{
					TargetSelf(false);
					return;
				}
				else if (sameTarget && ability.IsAreaOfEffect && ability.Range == 0)
				{
					TargetSelf(true);
					return;
				}
				else
				{
					//else select new target
					StopTargeting(true);
				}
			}

			// activeAbility must be set before targeting becomes true, because StopTargeting
			// dereferences it whenever targeting is set.
			activeAbility = owner;
			activeAbility.Ability.Targeting = true;
			activeAbility.Activate();

			targeting = true;

			render.TargetAbility = ability;

			cursor = Cursor.Target;
		}

		/// <summary>
		/// While a menu is open this returns early, so targeting, the target ability on the
		/// renderer and the target cursor all stay active. The canceled value is passed on to
		/// Deactivate.
		/// </summary>
		private void StopTargeting(bool canceled)
		{
			if (!targeting)
				return;

			if (InMenu)
				return;

			render.TargetAbility = null;
			activeAbility.Deactivate(canceled);
			activeAbility.Ability.Targeting = false;
			activeAbility = null;

			targeting = false;

			cursor = Cursor.Default;
		}

		/// <summary>
		/// Rest ends the first turn itself through Pass; OnPlayerTurn then keeps passing turns
		/// until a stop condition hits.
		/// </summary>
		private void Rest()
		{
			if (resting || traveling)
				return;

			if (!TurnHandler.PlayerInput)
				return;

			if (InMenu)
				return;

			if (!CanRest())
				return;

			// The normal move duration is saved before it is shortened to 0.05 s so StopResting
			// can restore it. The resting guard above keeps a second call from saving the
			// shortened value instead.
			preRestMoveDuration = Engine.MoveDuration;
			Engine.MoveDuration = TimeSpan.FromSeconds(0.05d);

			resting = true;

			if (player != null && player.Mobile != null)
				player.Mobile.Pass();
		}

		/// <summary>
		/// Restores the saved move duration and clears the flag. A save starts only when the
		/// current turn belongs to the player.
		/// </summary>
		private void StopResting()
		{
			if (!resting)
				return;

			Engine.MoveDuration = preRestMoveDuration;

			resting = false;

			//Save on these events
			if (TurnHandler.Current != null && TurnHandler.Current.IsPlayer)
				save.StartSave();
		}

		/// <summary>
		/// Default overload: a failed path search plays the nope sound.
		/// </summary>
		private void FastTravelTo(Func<Microsoft.Xna.Framework.Point> originalTarget, Microsoft.Xna.Framework.Point pathTarget, bool allowUnexplored)
		{
			FastTravelTo(originalTarget, pathTarget, allowUnexplored, true);
		}

		/// <summary>
		/// originalTarget is kept as a function so later replanning can ask the minimap again from
		/// a fresh target. When not yet traveling, the method only queues a fade-out; its
		/// completion sets traveling and calls this again with the same arguments, which recomputes
		/// the path. When already traveling, it stores the path and takes the first step at once.
		/// </summary>
		void FastTravelTo(Func<Microsoft.Xna.Framework.Point> originalTarget, Microsoft.Xna.Framework.Point pathTarget, bool allowUnexplored, bool playNopeSound)
		{
			var path = level.GetPath(Engine.Player.Mobile.Position, pathTarget, false, true, true);

			if (path.Count == 0)
			{
				if (playNopeSound)
				{
					var snd_nope = Resources.GetSound("sound_nope");
					if (snd_nope != null)
						snd_nope.Play();
				}
				// StopTraveling does nothing if travel never started, so a failed first call only
				// plays the sound and logs the message.
				StopTraveling();

				GameLog.Write("Cannot find path to fast travel target.");

				return;
			}

			if (!traveling)
			{
				var fadeOut = new FadeOutAction(player.Mobile, TimeSpan.FromSeconds(0.1));

				fadeOut.OnFinish += (GameAction a) =>
				{
					traveling = true;
					FastTravelTo(originalTarget, pathTarget, allowUnexplored, playNopeSound);
				};

				ActiveActions.AddToQueue(fadeOut);
			}
			else
			{
				fastTravelInfo = new FastTravelInfo(originalTarget, pathTarget, allowUnexplored, path);

				FollowFastTravelPath();
			}
		}

		/// <summary>
		/// Looks at most four nodes past the blocked node, popping and discarding each one it
		/// checks. For the first popped node that is enterable and reachable, it splices a fresh
		/// path from the current position onto the rest. The detour may be at most i + 3 nodes
		/// long, e.g. 3 when i is 0 and 6 when i is 3; a longer detour gives up.
		/// </summary>
		private bool TryCircumventObstacle()
		{
			for (var i = 0; i < 4; ++i)
			{
				if (fastTravelInfo.Path.Count == 0)
					return false;

				var node = (GridNode)fastTravelInfo.Path.Pop();

				if (player.Mobile.CanMoveTo(node.X, node.Y, false, false))
				{
					var newPath = level.GetPath(player.Mobile.Position, new Point(node.X, node.Y), false, true, false);

					if (newPath.Count > 0)
					{
						if (newPath.Count > i + 3)
							return false;

						var newSum = new Stack<IPathNode>();

						// A Stack enumerates from top to bottom, so pushing its reversed contents
						// rebuilds the same order. The remaining path goes in first and the detour
						// goes on top, so the detour is walked first.
						foreach (var p in fastTravelInfo.Path.Reverse())
							newSum.Push(p);
						foreach (var n in newPath.Reverse())
							newSum.Push(n);

						fastTravelInfo.Path = newSum;

						return true;
					}
				}
			}

			return false;
		}

		/// <summary>
		/// Takes exactly one step per call, and OnPlayerTurn calls it again on the next turn.
		/// Travel stops if a nearby mobile is hostile or is aggroed on the player. With one node or
		/// none left, the trip counts as completed.
		/// </summary>
		private void FollowFastTravelPath()
		{
			var mobs = level.GetMobilesAround(player.Mobile);

			foreach (var m in mobs)
			{
				if (m.AggroType == AggressionType.Hostile || (m.Aggro && m.Target == player.Mobile))
				{
					GameLog.Write(Engine.Colors.DetrimentalLog, "Fast travel interrupted!");
					StopTraveling();
					return;
				}
			}

			if (fastTravelInfo.Path.Count <= 1)
			{
				GameLog.Write("Fast travel completed!");
				StopTraveling();
				return;
			}

			var node = (GridNode)fastTravelInfo.Path.Pop();

			var p = new Point(node.X, node.Y);

			if (player.Mobile.CanMoveTo(p))
			{
				if (!player.Mobile.Move(Entity.GetDirection(player.Mobile.Position, p)))
				{
					StopTraveling();

					GameLog.Write("Cannot find path to fast travel target.");
					return;
				}

				player.Mobile.EndTurn();
				return;
			}
			else
			{
				// The next node is blocked but the destination can still be entered, so the method
				// tries a short detour first and falls back to a silent full replan.
				if (player.Mobile.CanMoveTo(fastTravelInfo.PathTarget, false))
				{
					if (TryCircumventObstacle())
					{
						FollowFastTravelPath();
						return;
					}
					else
					{
						FastTravelTo(fastTravelInfo.Target, fastTravelInfo.PathTarget, fastTravelInfo.AllowUnexplored, false);
						return;
					}
				}
			}

			// This is reached when the destination itself cannot be entered. The minimap is asked
			// for a new point based on the re-evaluated original target, and travel stops if it
			// returns null.
			var newTargetPoint = miniMap.GetTravelTarget(fastTravelInfo.Target(), fastTravelInfo.AllowUnexplored);

			if (newTargetPoint != null)
			{
				FastTravelTo(fastTravelInfo.Target, (Point)newTargetPoint, fastTravelInfo.AllowUnexplored, false);
				return;
			}

			StopTraveling();

			GameLog.Write("Cannot find path to fast travel target.");
		}

		/// <summary>
		/// The fade-in is chained behind the wait-for-save action, so the player reappears only
		/// after the pending save finishes.
		/// </summary>
		private void StopTraveling()
		{
			if (!traveling)
				return;

			traveling = false;

			var waitSave = new WaitForSaveAction(player.Mobile, save, true);

			var fadeIn = new FadeInAction(player.Mobile, TimeSpan.FromSeconds(0.1));

			waitSave.Next = fadeIn;

			ActiveActions.AddToQueue(waitSave);
		}

		/// <summary>
		/// Counts the turn and the turns spent in each equipped form. masteredForm is cleared only
		/// once the player is in that form and not an Imp; until then it stays pending. It is
		/// cleared even when ShowMasterPrompt is off.
		/// </summary>
		private void OnPlayerTurn()
		{
			if (gameOver)
				return;

			if (Engine.Player != null && Engine.Player.Stats != null)
			{
				Engine.Player.Stats.IncrementTurnCount(1);
				Engine.Player.Stats.IncrementFormEquippedTurns(Engine.Player.EquippedForms, 1);
			}

			if (masteredForm != null && Engine.Player.Mobile.FormName == masteredForm.FormName && !(Engine.Player.Mobile is Imp))
			{
				if (Engine.ShowMasterPrompt)
				{
					if (resting)
						StopResting();
					if (traveling)
						StopTraveling();

					var depossessWindow = new MasterWindow(GUI.DefaultFont, GUI.DefaultFont.DefaultSize, player);

					GUI.Add(depossessWindow);
					depossessWindow.ShowDialog(false);

					depossessWindow.OnAccept += new ClickEventHandler(depossessWindow_OnAccept);
					depossessWindow.OnCancel += new ClickEventHandler(depossessWindow_OnCancel);

					depossessWindow.Center();
				}

				masteredForm = null;
			}

			if (resting)
			{
				if (player != null && player.Mobile != null)
				{
					// Since && binds tighter than ||, resting stops when mana below its max did
					// not change since the previous rest turn, or when stamina below its max did
					// not. For example, mana 5 of 10 on two turns in a row ends the rest.
					if (player.Mobile.Mana.Current == prevRestMana && (int)player.Mobile.Mana < player.Mobile.Mana.Max ||
						player.Mobile.Stamina.Current == prevRestSta && (int)player.Mobile.Stamina < player.Mobile.Stamina.Max)
					{
						StopResting();

						GameLog.Write("You are rested.");
					}

					//Stop if an enemy is around
					if (resting)
					{
						var mobs = level.GetMobilesAround(player.Mobile);

						foreach (var m in mobs)
						{
							if (m.AggroType == AggressionType.Hostile || (m.Aggro && m.Target == player.Mobile))
							{
								GameLog.Write(Engine.Colors.DetrimentalLog, "Rest interrupted!");
								StopResting();
							}
						}
					}

					if (resting)
					{
						// The int casts compare the truncated current values, so resting ends once
						// both truncated values reach their maximums. Otherwise this turn's values
						// are stored for the next no-progress check.
						if ((int)player.Mobile.Mana >= player.Mobile.Mana.Max && (int)player.Mobile.Stamina >= player.Mobile.Stamina.Max)
						{
							StopResting();

							GameLog.Write("You are rested.");
						}
						else
						{
							prevRestMana = player.Mobile.Mana.Current;
							prevRestSta = player.Mobile.Stamina.Current;
						}
					}
				}
				else
					StopResting();
			}
			else if (traveling)
			{
				FollowFastTravelPath();
			}
			else
			{
				// An ordinary player turn, with no rest or travel going on, starts a save.
				save.StartSave();
			}
		}

		/// <summary>
		/// Opens the depossess dialog, titled for changing forms when the player is an Imp.
		/// Targeting in progress is canceled first. The dialog shares its accept and cancel
		/// handlers with the mastered-form prompt.
		/// </summary>
		private void player_OnStartDepossess()
		{
			if (resting || traveling)
				return;

			if (!TurnHandler.PlayerInput)
				return;

			if (InMenu)
				return;

			if (Engine.HasDyingEntities)
				return;

			if (gameOver)
				return;

			StopTargeting(true);

			string title;

			if (player.Mobile != null && player.Mobile.FormName == "Imp")
				title = "Change forms?";
			else
				title = "Depossess now?";

			var depossessWindow = new MasterWindow(GUI.DefaultFont, GUI.DefaultFont.DefaultSize, player, title);

			GUI.Add(depossessWindow);
			depossessWindow.ShowDialog(false);

			depossessWindow.OnAccept += new ClickEventHandler(depossessWindow_OnAccept);
			depossessWindow.OnCancel += new ClickEventHandler(depossessWindow_OnCancel);

			depossessWindow.Center();
		}

		void depossessWindow_OnCancel(Widget source)
		{
			source.Hide();
			GUI.Remove(source, true);
		}

		/// <summary>
		/// As an Imp, the selected forms fill equipped slots starting at 1, then soul fatigue is
		/// checked and the equip window commits. Any other form casts the player's Depossess
		/// ability on itself with the selected forms, and throws if the ability is missing.
		/// </summary>
		void depossessWindow_OnAccept(Widget source)
		{
			source.Hide();
			GUI.Remove(source, true);

			var window = source as MasterWindow;

			if (player.Mobile.FormName == "Imp")
			{
				//EquipWindow and player.EquippedForms use one-based for setting equipped forms
				if (window != null)
				{
					int i = 1;

					foreach (Form form in window.SelectedForms)
					{
						player.SetEquippedForm(i, form);
						++i;
					}
				}

				equipWindow.CheckSoulFatigue();
				equipWindow.Commit();
			}
			else
			{
				var dep = player.GetAbilities().Where(abl => abl is Depossess).FirstOrDefault() as Depossess;

				if (dep == null)
					throw new NullReferenceException("Depossess not found in player abilities.");

				dep.Target(player.Mobile, player.Mobile, false, window != null ? window.SelectedForms.ToList() : null);
			}
		}
		/// <summary>
		/// If menuButtons is null the method returns before the notification and before the forms
		/// window is updated; only the tutorial flag is set.
		/// </summary>
		private void player_OnLearnedForm(Player player, Form form)
		{
			Tutorial.LearnedForm = true;

			if (menuButtons == null)
				return;

			if (menuButtons.FormsButton != null)
				menuButtons.FormsButton.Blink();

			if (menuButtons.ItemsButton != null)
				menuButtons.ItemsButton.Blink();

			Notifications.Add("Form unlocked!", Engine.Colors.NotifyForm);

			formsWindow.SetCurrentForm(form);
		}

		/// <summary>
		/// A mastered form is stored in masteredForm so that OnPlayerTurn can show the mastery
		/// prompt. A magical damage type, in either string form, marks the damage-types tutorial.
		/// </summary>
		private void player_OnLearnedAbility(Player player, Form form, Ability ability)
		{
			if (ability.Innate)
				Tutorial.LearnedInnateAbility = true;

			Tutorial.LearnedAbility = true;

			if (form.Mastered)
			{
				Tutorial.MasteredForm = true;
			}

			PlayLevelUpSound();

			//Equip automatically on Imp
			if (form.Name == "Imp" && !ability.Innate)
			{
				// A learned non-innate Imp ability takes the first slot that is empty or holds an
				// innate ability. If every slot holds a non-innate ability, nothing is equipped.
				for (int i = 0; i < form.EquippedAbilities.Length; i++)
				{
					var abl = form.EquippedAbilities[i];

					if (abl == null || abl.Innate)
					{
						player.FormEquipAbility(form, i, ability.InternalName, false);
						break;
					}
				}
			}

			Notifications.Add("Ability learned!", Engine.Colors.NotifyAbility);

			if (form.Mastered)
			{
				Notifications.Add("Form mastered!", Engine.Colors.NotifyAbility);
				masteredForm = form;
			}

			if (ability.GetDamageType() == BaseAttack.DamageTypeToString(DamageType.Magical, true) ||
				ability.GetDamageType() == BaseAttack.DamageTypeToString(DamageType.Magical, false))
				Tutorial.DamageTypes = true;

			if (menuButtons == null)
				return;

			if (menuButtons.FormsButton != null)
				menuButtons.FormsButton.Blink();
		}

		private void player_OnLevelUp(Player player)
		{
			Tutorial.LeveledUp = true;
			Tutorial.GetMessage<GUI.TutorialMessages.LevelUpMessage>().SetReminder(true);

			PlayLevelUpSound();

			if (menuButtons == null)
				return;

			if (menuButtons.StatsButton != null)
				menuButtons.StatsButton.Blink();

			Notifications.Add("Level up!", Engine.Colors.NotifyLevel);
		}

		/// <summary>
		/// A new sound starts only if none is playing, so learning an ability and levelling up on
		/// the same turn plays it once.
		/// </summary>
		private void PlayLevelUpSound()
		{
			if (levelUpSound == null || levelUpSound.Instance.State != SoundState.Playing)
				levelUpSound = Resources.GetSound("sound_levelup").Play();
		}

		/// <summary>
		/// Player deaths go to PlayerDeath; minion and summon deaths are ignored. Kill credit goes
		/// to the player when the killer, or any listed damage source, is the player or a minion.
		/// Experience and kill stats depend on that credit.
		/// </summary>
		private void OnMobileDeath(IMobile mobile, IMobile killedBy, IEnumerable<IEntity> allSources, ref bool cancelUnload)
		{
			if (mobile.IsPlayer)
			{
				PlayerDeath(ref cancelUnload, killedBy, allSources);
			}
			else
			{
				if (mobile.IsMinion || mobile.IsSummon)
					return;

				bool wasKilled = killedBy != null ? (killedBy.IsPlayer || killedBy.IsMinion) : false;

				if (!wasKilled && allSources != null)
				{
					foreach (var src in allSources)
					{
						var mb = src as IMobile;

						if (mb != null)
						{
							if (mb.IsPlayer || mb.IsMinion)
							{
								wasKilled = true;
								break;
							}
						}
					}
				}

				if (wasKilled && !mobile.IsSummon)
				{
					player.GainExperienceFrom(mobile, Engine.GetExpMultiplier(player));
				}

				if (wasKilled  && Engine.Player != null && Engine.Player.Stats != null)
				{
					Engine.Player.Stats.IncrementMonstersKilled(1);
					Engine.Player.Stats.IncrementMonsterTypesKilled(mobile.FormName, 1);
				}

				// Possession needs a Vessel buff, and either line of sight, a place among the
				// tiles visible within 7 of the player, or the setting that drops the sight
				// requirement. cancelUnload keeps the dead mobile loaded. While one possession
				// dialog is open, further vessels wait in possessQueue.
				if (wasKilled || Engine.PossessIfNotPlayerDamaged)
				{
					//See if player possess it
					if (player.Mobile != null && player.Mobile.World != null && mobile.Buffs.Contains(typeof(Vessel)))
					{
						if(player.Mobile.World.LineOfSight(player.Mobile.Position, mobile.Position, false, true) ||
							Renderer.GetVisibleTiles(level, player.Mobile.Position, 7, true, null).Contains(mobile.Position) ||
							!Engine.Settings.PossessionNeedsLos)
						{
							cancelUnload = true;

							//Force target within view to update players turn
							if (level.TurnHandler.PlayersTurn)
								player.Mobile.Pause();
							else
								mobile.Pause();

							if (!possessing)
							{
								StartPossession(mobile);
							}
							else
							{
								possessQueue.Enqueue(mobile);
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Inserts a PossessAction and shows a modal PossessWindow. Each of its three outcomes runs
		/// its handler and then sets WindowClosed on that action.
		/// </summary>
		private void StartPossession(IMobile mobile) 
		{
			if (gameOver)
				return;

			possessing = true;

			var action = new PossessAction(mobile);

			ActiveActions.InsertActive(action);

			//show menu
			possessWindow = new PossessWindow(GUI.DefaultFont, GUI.DefaultFont.DefaultSize, player, mobile, Resources.GetFont("Bind Font"));

			GUI.Add(possessWindow);

			possessWindow.Center();
			possessWindow.ShowDialog(true);

			possessWindow.OnAccept += s =>
			{
				Possess_OnAccept(s);
				action.WindowClosed = true;
			};
			possessWindow.OnCancel += s =>
			{
				Possess_OnCancel(s);
				action.WindowClosed = true;
			};
			possessWindow.OnDrain += s =>
			{
				Possess_OnDrain(s);
				action.WindowClosed = true;
			};

			//set camera lerping
			render.Camera.Lerp(mobile, 0.25);
		}

		#endregion

		#region Helpers

		/// <summary>
		/// A mobile still using the palette's default color gets a palette color derived from a
		/// fixed orange for the Imp, or from its type color otherwise. Alpha is forced to 255 in
		/// every case.
		/// </summary>
		public Color GetDeathCardColor()
		{
			Color color;

			if (Engine.Player.Mobile.Color == Engine.Palette.DefaultColor)
			{
				if (Engine.Player.Mobile.FormName == "Imp")
				{
					var clr = (new Color(200, 120, 0)); //Imp color
					color = Player.GetPaletteColor(new List<Color>() { clr });
				}
				else
				{
					color = Player.GetPaletteColor(new List<Color>() { Engine.Player.Mobile.TypeColor });
				}
			}
			else
			{
				color = Engine.Player.Mobile.Color;
			}

			color.A = 255;

			return color;
		}

		#endregion
	}
}
