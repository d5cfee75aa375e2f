/*
 * Shows the end-of-run death card and lets the player name it, pick a theme, save it, share it or
 * discard it before returning to the title screen. LoadContent loads the themes, renders the first
 * card from the snapshot and the run stats, and works out which themes are locked. Start builds
 * the GUI and chains timed steps that slide the card in, pause, shrink it and then set introDone;
 * the input handlers do almost nothing until that flag is set. Choosing a theme or submitting a
 * name rebuilds the card through GenerateCard. Saving and sharing first pass the card through
 * EncodeData, which embeds compressed run data in the image. Drawing goes through render targets
 * held on the Manager.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Galsavel.Framework;
using Galsavel.Framework.Easing;
using Galsavel.Framework.IO;
using Galsavel.Framework.Time;
using Galsavel.Framework.Xna;
using Galsavel.Framework.Xna.GUI;
using Galsavel.Framework.Xna.GUI.Widgets;
using Galsavel.Framework.Xna.Fonts;
using Galsavel.Framework.Xna.Input;
using Galsavel.Framework.Xml;
using MidBoss.Entities;
using MidBoss.Entities.Abilities;
using MidBoss.Entities.Attributes;
using MidBoss.Events;
using MidBoss.GUI;
using MidBoss.Graphics;
using MidBoss.Graphics.DeathCard;
using MidBoss.Steam;
namespace MidBoss.GameModes
{
	/// <summary>
	/// Game mode for the death card screen, stepped at a fixed rate and drawn through the manager's
	/// shared base, filter and gamma targets.
	/// </summary>
	public class DeathCardMode : SteppedGameMode, IMidBossGameMode
	{
		public const string VictoryThemeName = "Gold (victory)";

		private Mist mist;
		private SpriteBatch spriteBatch;
		private Environments.SaveFile save;
		/// <summary>
		/// Key into themes that GenerateCard indexes directly, so it must always name a loaded
		/// theme.
		/// </summary>
		private string currentTheme = "Default theme";
		private SourceTexture cardTexture;
		private DeathCardWidget cardWidget;
		private Point mousePos;
		private Texture2D snapshot;
		private Color cardColor;
		/// <summary>
		/// Card size with the card centred during the intro and the smaller size above the controls
		/// afterwards; both are computed in InitializeGUI.
		/// </summary>
		private Point fullSize, smallSize;
		private Point fullPosition, smallPosition;
		private Widget widgetContainer;
		private string defaultName;
		private string name;
		/// <summary>
		/// Set when the intro ends or is skipped; Confirm, the first branch of Cancel and
		/// ProcessCards all depend on it.
		/// </summary>
		private bool introDone;
		private string deathSource;
		private Label nameInstructions;
		private TextBox nameText;
		/// <summary>
		/// Captured once, so the embedded gameDate and the saved file's timestamp come from the
		/// same moment.
		/// </summary>
		private DateTime now;
		private Dictionary<string, CardTheme> themes = new Dictionary<string, CardTheme>();
		/// <summary>
		/// Themes that UnlockThemes leaves exactly as their special event set them.
		/// </summary>
		private HashSet<string> skipUnlockThemes = new HashSet<string>();
		private string cardName;
		/// <summary>
		/// Result of the latest EncodeData call; it is replaced on each save or share.
		/// </summary>
		private Texture2D encodedImage;
		private CardImportDialog cardImport;

		/// <summary>
		/// The step length is one sixtieth of a second: 10,000,000 ticks / 60 = 166,666 ticks,
		/// about 16.7 ms per step.
		/// </summary>
		public DeathCardMode(GameManager manager, Environments.SaveFile save, Texture2D snapshot, Color cardColor, string deathSource) :
			base(TimeSpan.FromTicks(TimeSpan.FromSeconds(1).Ticks / 60L), manager)
		{
			this.screenshotName = Path.Combine(Engine.GetScreenshotPath(), "MidBoss");
			this.save = save;
			this.snapshot = snapshot;
			this.cardColor = cardColor;
			this.deathSource = deathSource;
			this.defaultName = null;
			// The default name comes from the hidden "Player name" option; it stays null if that
			// option is missing or is not a string option.
			if (Options.Menu.HiddenOptions.ContainsKey("Player name"))
			{
				var option = Options.Menu.HiddenOptions["Player name"] as GameOption<string>;
				if (option != null)
				{
					this.defaultName = option.CastedValue;
				}
			}
			this.now = DateTime.Now;
		}

		/// <summary>
		/// Only the most recently queued texture is offered for import and the rest are dropped;
		/// during the intro the whole queue is discarded.
		/// </summary>
		public void ProcessCards(Queue<SourceTexture> queue)
		{
			if (this.introDone)
			{
				var img = queue.Last();
				queue.Clear();

				this.cardImport = new CardImportDialog(img, true);
				Engine.GUI.Add(this.cardImport);
				this.cardImport.ShowDialog(false);
				this.cardImport.OnConfirm += cardImport_OnConfirm;
				this.cardImport.OnHide += cardImport_OnHide;
			}
			else
			{
				queue.Clear();
			}
		}

		private void cardImport_OnHide(Widget source, ref bool cancel)
		{
			Engine.GUI.Remove(source, true);
			this.cardImport = null;
		}

		/// <summary>
		/// Takes a label and a time from the imported card, falling back to "noname", and writes it
		/// as a PNG in the cards folder. FileMode.Create overwrites a file with the same name. It
		/// then opens the title screen with that file selected.
		/// </summary>
		private void cardImport_OnConfirm(CardImportDialog obj)
		{
			string label, filename;
			DateTime time;
			DeathCardsWindow.GetNameDateTime("noname", obj.Card, out label, out time, out filename);

			var cardFilename = GetCardFilename(label, time.ToUniversalTime());
			var newPath = Path.Combine(Engine.GetCardsPath(), cardFilename);
			using (var stream = new FileStream(newPath, FileMode.Create, FileAccess.Write))
			{
				obj.Card.Texture.SaveAsPng(stream, obj.Card.Texture.Width, obj.Card.Texture.Height);
			}

			Log.WriteLine("Exiting to title due to card import");
			this.Manager.SwitchMode(new Titlescreen(this.Manager)
			{
				CardFile = newPath
			});
		}

		/// <summary>
		/// Escape goes to Cancel and the configured confirm bindings go to Confirm.
		/// </summary>
		public override void BindKeys()
		{
			base.BindKeys();
			this.inputHandler.Bind(Keys.Escape, 0, KeyboardEvent.Pressed, this.Cancel);
			this.inputHandler.Bind(Options.GetBindings(InputTypes.Confirm), Cursor.Any, InputEvents.Press, this.Confirm);
		}

		private void Confirm(TimeSpan totalGameTime, InputCombination input, object info, Enum eventType)
		{
			this.Confirm();
		}

		/// <summary>
		/// Checks run in priority order: nothing happens before the intro ends; a focused text box
		/// keeps Enter for name submission; an open prompt is accepted; otherwise the save dialog
		/// opens, but only for an unlocked theme.
		/// </summary>
		private void Confirm()
		{
			if (!this.introDone)
				return;
			if (this.GUI.FocussedWidget is TextBox)
				return;
			IPrompt prompt;
			if ((prompt = this.GUI.GetPrompt()) != null)
			{
				prompt.Accept();
				return;
			}
			if (!this.themes.TryGetValue(this.currentTheme, out var theme) || theme.Locked)
				return;
			var discard = new CardSaveDiscardDialog("Save this card and return to the title screen?", CardSaveDiscardDialog.DialogType.Save);
			this.GUI.Add(discard);
			discard.ShowDialog(false);
			discard.OnConfirm += dialog_OnConfirm;
		}

		private void Cancel(TimeSpan totalGameTime, InputCombination input, object info, Enum eventType)
		{
			this.Cancel();
		}

		/// <summary>
		/// Escape first skips the intro. After that it reverts an unsubmitted name, then closes a
		/// dialog, then cancels a prompt, and only then asks whether to discard the card.
		/// </summary>
		private void Cancel()
		{
			if (!this.introDone)
			{
				this.introDone = true;
				this.cardWidget.SizeLocked = false;
				this.cardWidget.SetPosition(this.smallPosition.X, this.smallPosition.Y);
				this.cardWidget.SetSize(this.smallSize.X, this.smallSize.Y);
				this.cardWidget.Color = Color.White;
				// Clearing the real-time durations cancels the pending slide, pause and shrink
				// chain, so its completion handler never runs; that is why this branch sets
				// introDone, unlocks the size and shows the controls itself.
				Galsavel.Framework.Xna.Timing.RealTimeDurations.Clear();
				this.widgetContainer.Show();
				this.ShowTutorial();
				return;
			}
			if (this.GUI.FocussedWidget is TextBox)
			{
				this.SubmitName(this.GUI.FocussedWidget, null);
				return;
			}
			if (this.GUI.TryCloseDialogWindow())
				return;
			IPrompt prompt;
			if ((prompt = this.GUI.GetPrompt()) != null)
			{
				prompt.Cancel();
				return;
			}
			this.DiscardCard(true);
		}

		private void dialog_OnConfirm(CardSaveDiscardDialog obj)
		{
			if (obj.Type == CardSaveDiscardDialog.DialogType.Discard)
			{
				this.DiscardCard(false);
			}
			else
			{
				this.SaveCard();
			}
		}

		/// <summary>
		/// Builds an XML record from the save header, player name, game date, the player's
		/// attributes and level, and the cause of death. The record is deflated and embedded into
		/// the card texture, and the resulting PNG is read back as encodedImage. A locked theme
		/// leaves encodedImage as it was.
		/// </summary>
		private void EncodeData()
		{
			if (!this.themes.TryGetValue(this.currentTheme, out var theme) || theme.Locked)
				return;
			// A typed name wins over the default; a name that is empty after trimming becomes
			// null.
			this.cardName = this.name ?? this.defaultName;
			if (this.cardName != null)
				this.cardName = this.cardName.Trim();
			if (this.cardName == "")
				this.cardName = null;
			var root = new System.Xml.Linq.XElement(this.save.Header.Save());
			root.Add(this.cardName.ToXml("playerName"));
			root.Add(this.now.ToXml("gameDate"));
			var causeOfDeath = DeathCardMode.GetCauseOfDeath(this.deathSource);
			if (!causeOfDeath.IsNullOrEmpty())
			{
				// Only the first letter is upper-cased, so "slipped up and died without help!"
				// becomes "Slipped up and died without help!".
				causeOfDeath = causeOfDeath.Substring(0, 1).ToUpperInvariant() + causeOfDeath.Substring(1);
			}
			if (Engine.Player.Mobile != null)
			{
				var attrsNode = new System.Xml.Linq.XElement("Attributes");
				root.Add(attrsNode);
				foreach (var attr in Engine.Player.Mobile.Attributes)
				{
					attrsNode.Add(attr.ToXml());
				}
				attrsNode.Add(Engine.Player.Mobile.Level.ToXml());
			}
			var causeOfDeathNode = causeOfDeath.ToXml("causeOfDeath");
			if (this.deathSource == "victory")
			{
				causeOfDeathNode.Add(new System.Xml.Linq.XAttribute("victory", true));
			}
			root.Add(causeOfDeathNode);
			var bytes = root.GetXDocumentBytes();
			byte[] deflated;
			using (var stream = new MemoryStream())
			{
				// The deflate stream is disposed before ToArray so that its final compressed block
				// is in the buffer.
				using (var deflateStream = new System.IO.Compression.DeflateStream(stream, System.IO.Compression.CompressionMode.Compress))
				{
					deflateStream.Write(bytes, 0, bytes.Length);
				}
				stream.Flush();
				deflated = stream.ToArray();
			}
			if (this.encodedImage != null)
			{
				try
				{
					this.encodedImage.Dispose();
					this.encodedImage = null;
				}
				catch { }
			}
			using (var stream = new MemoryStream())
			{
				// Writes the card texture with the compressed data embedded into the memory stream
				// as an image.
				Graphics.DeathCard.Card.EncodeAndSave(this.cardWidget.Texture, stream, deflated);
				stream.Flush();
				// Rewinds so the image just written can be read back from the start.
				stream.Seek(0, SeekOrigin.Begin);
				this.encodedImage = Graphics.DeathCard.Card.LoadPngWithoutShenanigens(stream);
			}
		}

		private void SaveCard()
		{
			if (!this.themes.TryGetValue(this.currentTheme, out var theme) || theme.Locked)
				return;
			// A name typed but not submitted is applied first, so the saved card and its filename
			// carry it.
			this.RegenCardIfNamesDiffer();
			this.EncodeData();
			// The filename uses the UTC form of the moment captured in the constructor.
			var filename = GetCardFilename(this.cardName, now.ToUniversalTime());
			var path = Path.Combine(Engine.GetCardsPath(), filename);
			using (var stream = new FileStream(path, FileMode.Create, FileAccess.Write))
			{
				this.encodedImage.SaveAsPng(stream, this.encodedImage.Width, this.encodedImage.Height);
			}
			this.Manager.SwitchMode(new Titlescreen(this.Manager));
		}

		/// <summary>
		/// Commits the text box contents as if Enter had been pressed when the trimmed text differs
		/// from the committed name; empty text keeps the previous name.
		/// </summary>
		private void RegenCardIfNamesDiffer()
		{
			string enteredName = this.nameText.Text.Trim();
			if (enteredName != this.name && !enteredName.IsNullOrEmpty())
				this.SubmitName(this.nameText, this.nameText.Text);
		}

		/// <summary>
		/// The timestamp is always 14 digits in the invariant culture, so locale never changes it;
		/// a null name becomes "noname" before the whole string is slugified and ".png" is
		/// appended.
		/// </summary>
		public static string GetCardFilename(string name, DateTime date)
		{
			return string.Format(
				"{0} {1}",
				name ?? "noname",
				date.ToString("yyyyMMddHHmmss", System.Globalization.CultureInfo.InvariantCulture)
			).Slugify() + ".png";
		}

		/// <summary>
		/// With prompt set, asks first, and the dialog's confirm calls back here with false; with
		/// false, returns to the title without saving.
		/// </summary>
		private void DiscardCard(bool prompt)
		{
			if (prompt)
			{
				var discard = new CardSaveDiscardDialog("Discard this card and return to the title screen? You will not be able to start with an item from this run as grave goods when you start a new game!", CardSaveDiscardDialog.DialogType.Discard);
				this.GUI.Add(discard);
				discard.ShowDialog(false);
				discard.OnConfirm += dialog_OnConfirm;
			}
			else
			{
				this.Manager.SwitchMode(new Titlescreen(this.Manager));
			}
		}

		/// <summary>
		/// The floor shown is the highest level key plus one, so keys 0 to 4 give 5. Unlike
		/// EncodeData, only an exactly empty name becomes null here.
		/// </summary>
		private Graphics.DeathCard.DeathCardInfo GetCardInfo()
		{
			string playerName = this.name ?? this.defaultName;
			if (playerName == "")
				playerName = null;
			// Used for: Shame they {0}!
			string causeOfDeath = this.deathSource == "victory"
				? "Beat the final boss and became the new void keeper!"
				: "Shame they " + DeathCardMode.GetCauseOfDeath(this.deathSource);
			string form, locomotion;
			this.GetLocomotionMessage(out form, out locomotion);
			string ability = this.GetAbilityMessage();
			return new Graphics.DeathCard.DeathCardInfo(
				this.cardColor,
				playerName,
				this.save.Levels.Keys.Max() + 1,
				Engine.Player.Stats.TurnCount,
				form,
				locomotion,
				ability,
				causeOfDeath
			);
		}

		/// <summary>
		/// Uses the union of abilities spent with stamina or mana, leaving out Possess and
		/// Depossess. Each is scored as stamina + 3 × mana: 10 stamina and no mana scores 10, while
		/// 1 stamina and 4 mana scores 13 and wins. Any exception gives a generic line.
		/// </summary>
		private string GetAbilityMessage()
		{
			string ability;
			try
			{
				var sumativeAbilityUse = new Dictionary<string, Tuple<int, int>>();
				var names = Engine.Player.Stats.AbilityManaUsed.Keys.Concat(Engine.Player.Stats.AbilityStaUsed.Keys).ToList();
				var possessName = MidBoss.Entities.Abilities.Ability.Abilities
					.Where(kvp => kvp.Value == typeof(Possess))
					.Select(kvp => kvp.Key)
					.FirstOrDefault();
				var depossessName = MidBoss.Entities.Abilities.Ability.Abilities
					.Where(kvp => kvp.Value == typeof(Depossess))
					.Select(kvp => kvp.Key)
					.FirstOrDefault();
				foreach (var name in names)
				{
					if (name == possessName || name == depossessName)
						continue;
					int manaUsed, staUsed;
					if (Engine.Player.Stats.AbilityManaUsed.ContainsKey(name))
					{
						manaUsed = Engine.Player.Stats.AbilityManaUsed[name];
					}
					else
					{
						manaUsed = 0;
					}
					if (Engine.Player.Stats.AbilityStaUsed.ContainsKey(name))
					{
						staUsed = Engine.Player.Stats.AbilityStaUsed[name];
					}
					else
					{
						staUsed = 0;
					}
					// A name in both usage maps appears twice in names, but both passes write the
					// same tuple.
					sumativeAbilityUse[name] = new Tuple<int, int>(staUsed, manaUsed);
				}
				// OrderByDescending is stable, so on a tie the ability listed first in names wins.
				var ablName = sumativeAbilityUse
					.OrderByDescending(kvp => kvp.Value.Item1 + kvp.Value.Item2 * 3)
					.Select(kvp => kvp.Key)
					.FirstOrDefault();
				if (ablName == null)
				{
					ability = "Not using any abilities";
				}
				else
				{
					var abl = Ability.CreateAbility(ablName);
					if (abl == null)
					{
						ability = "Using some unknown ability";
					}
					else
					{
						ability = abl.CardText ?? ("Using " + abl.Name + " on things");
					}
				}
			}
			catch
			{
				ability = "Using various abilities";
			}
			return ability;
		}

		private void GetLocomotionMessage(out string formMessage, out string locomotionMessage)
		{
			// Picks the form equipped for the most turns, ignoring "Imp"; with no such form the
			// default "themselves" lines are used.
			var biggestForm = Engine.Player.Stats.FormEquippedTurns
				.OrderByDescending(kvp => kvp.Value)
				.Where(kvp => kvp.Key != "Imp")
				.Select(kvp => kvp.Key)
				.FirstOrDefault();
			locomotionMessage = null;
			if (biggestForm == null || biggestForm.Length == 0)
			{
				formMessage = "Loved to be themselves";
				locomotionMessage = "Strolling through the dungeon";
			}
			else
			{
				const string MESSAGE_FORMAT = "Loved to be {0}{1}";
				// The article comes from the first letter of the form key, before it is swapped
				// for the display name; plural spawnables get no article. For example, a key "Rat"
				// gives "Loved to be a rat".
				string mode = biggestForm[0].IsVowel() ? "an " : "a ";
				locomotionMessage = "{0} through the dungeon";
				try
				{
					// Mobiles that fly are "flying" when winged and "floating" otherwise; others
					// are "strolling".
					var ent = Spawner.InstanceEntity(biggestForm);
					biggestForm = ent.DisplayName;
					var spawnable = ent?.GetType().GetCustomAttribute(typeof(SpawnableAttribute)) as SpawnableAttribute;
					if (spawnable != null && spawnable.Plural)
						mode = "";
					var mob = ent as IMobile;
					if (mob != null)
					{
						if (mob.Flies)
						{
							if (mob.Winged)
								locomotionMessage = string.Format(locomotionMessage, "flying");
							else
								locomotionMessage = string.Format(locomotionMessage, "floating");
						}
						else
						{
							locomotionMessage = string.Format(locomotionMessage, "strolling");
						}
					}
				}
				catch { }
				formMessage = string.Format(MESSAGE_FORMAT, mode, biggestForm.ToLowerInvariant());
			}
			if (locomotionMessage == null)
				locomotionMessage = "Going through the dungeon";
		}

		/// <summary>
		/// Returns a lowercase phrase that completes "Shame they ..." for ordinary sources. Victory
		/// returns a full sentence. Other sources build the entity and ask it for its phrase, and a
		/// null result or an exception falls back to the unknown-cause phrase.
		/// </summary>
		public static string GetCauseOfDeath(string source)
		{
			if (source == null || source == "unknown")
				return "tragically died of some unknown cause!";
			else if (source == "self")
				return "slipped up and died without help!";
			else if (source == "victory")
				return "Beat the final boss and became the new void keeper!";
			else
			{
				try
				{
					var ent = Spawner.InstanceEntity(source);
					return ent.GetCauseOfDeath() ?? "tragically died of some unknown cause!";
				}
				catch (Exception)
				{
					return "tragically died of some unknown cause!";
				}
			}
		}

		/// <summary>
		/// Disposes the previous texture, then turns the generated image bytes into a new texture.
		/// The widget exists only once InitializeGUI has run, so the first call from LoadContent
		/// just stores the texture.
		/// </summary>
		private void GenerateCard()
		{
			if (this.cardTexture != null)
			{
				try
				{
					this.cardTexture.Dispose();
				}
				catch
				{
				}
				this.cardTexture = null;
			}
			Log.WriteLine("Generating death card");
			var data = Graphics.DeathCard.Card.Generate(
				this.snapshot,
				this.GetCardInfo(),
				this.themes[this.currentTheme]
			);
			using (var memStream = new MemoryStream(data))
			{
				this.cardTexture = new SourceTexture(Texture2D.FromStream(this.GraphicsDevice, memStream));
			}
			if (this.cardWidget != null)
				this.cardWidget.Texture = this.cardTexture;
		}

		public override void LoadContent(TimeSpan totalGameTime)
		{
			base.LoadContent(totalGameTime);
			this.spriteBatch = new SpriteBatch(this.GraphicsDevice);

			Log.WriteLine("Loading card themes");
			// short.MinValue gives the default theme the lowest priority so far; victory themes
			// below get one less, which places them ahead of it in the ordered list.
			this.themes.Add("Default theme", new CardTheme(this.Content, "Default theme", "textures") { Priority = short.MinValue });
			List<string> subtextures;
			try
			{
				subtextures = Directory.EnumerateDirectories(Path.Combine(this.Content.RootDirectory, "cardthemes")).ToList();
			}
			catch (Exception e)
			{
				Log.WriteLine(LogType.Error, "An exception occurred while enumerating card theme directories: " + e.Message);
				subtextures = new List<string>();
			}
			foreach (var subtexture in subtextures)
			{
				try
				{
					var theme = CardTheme.TryLoad(this.Content, subtexture);
					// Victory themes load only for victory runs, and "Gold (victory)" becomes the
					// selected theme.
					if (theme != null && (!theme.Victory || this.deathSource == "victory"))
					{
						this.themes[theme.Name] = theme;
						if (theme.Victory)
						{
							theme.Priority = short.MinValue - 1;
							if (theme.Name == DeathCardMode.VictoryThemeName)
							{
								this.currentTheme = theme.Name;
							}
						}
					}
				}
				catch (Exception e)
				{
					Log.WriteLine(LogType.Error, "An exception occurred while trying to load card theme from path " + subtexture + ": " + e.Message);
				}
			}
			foreach (var ev in SpecialEvent.Events)
			{
				bool fromEvent;
				bool skipUnlock;
				var theme = ev.GetTemporaryCardTheme(this.Content, out fromEvent, out skipUnlock);
				if (theme != null)
				{
					this.themes[theme.Name] = theme;
					// An event's theme becomes the selection on non-victory runs; skipUnlock keeps
					// UnlockThemes from overriding its lock state.
					if (fromEvent && this.deathSource != "victory")
					{
						this.currentTheme = theme.Name;
					}
					if (skipUnlock)
						this.skipUnlockThemes.Add(theme.Name);
				}
			}
			this.mist = new Mist(this.Content, this);
			this.GenerateCard();

			this.UnlockThemes();

			// When the Steam inventory refresh finishes, UnlockThemes runs again with the updated
			// items.
			var inventoryResult = MidBossSteam.UpdateItems(Engine.Steam);
			if (inventoryResult != null)
			{
				inventoryResult.OnReady += this.InventoryUpdated;
			}
		}

		private void InventoryUpdated(InventoryResult result)
		{
			this.UnlockThemes();
		}

		/// <summary>
		/// Recomputes locks from scratch: the default and victory themes are open and others are
		/// locked, except skip-listed ones. Owned Steam items, then saved totals, unlock further
		/// themes. Finally an unlocked event theme marked ShowFirst becomes current, and later
		/// events override earlier ones.
		/// </summary>
		private void UnlockThemes()
		{
			foreach (var kvp in this.themes)
			{
				if (this.skipUnlockThemes.Contains(kvp.Key))
					continue;
				if (kvp.Key == "Default theme" || kvp.Value.Victory)
					kvp.Value.Locked = false;
				else
					kvp.Value.Locked = true;
			}

			foreach (var kvp in MidBossSteam.Items)
			{
				if (kvp.Key == SteamItems.PlatinumCardBorder && kvp.Value.Quantity > 0)
				{
					this.themes["Platinum (closed beta)"].Locked = false;
				}
				if (kvp.Key == SteamItems.PrideCardBorder && kvp.Value.Quantity > 0)
				{
					this.themes["Pride"].Locked = false;
				}
				if (kvp.Key == SteamItems.StPatrickCardBorder && kvp.Value.Quantity > 0)
				{
					this.themes["Shamrock"].Locked = false;
				}
			}
			if (Engine.TotalsStats != null && Engine.TotalsStats.UnlockedThemes != null)
			{
				foreach (var themeName in Engine.TotalsStats.UnlockedThemes)
				{
					if (this.themes.TryGetValue(themeName, out var theme))
					{
						theme.Locked = false;
					}
				}
			}
			foreach (var ev in SpecialEvent.OrderedEvents)
			{
				foreach (var theme in ev.AssociatedThemes)
				{
					if (this.themes.TryGetValue(theme.Name, out var cardTheme) && !cardTheme.Locked && theme.ShowFirst)
					{
						this.currentTheme = cardTheme.Name;
					}
				}
			}
		}

		public override void UnloadContent()
		{
			base.UnloadContent();
			if (this.spriteBatch != null)
			{
				try
				{
					this.spriteBatch.Dispose();
				}
				catch
				{
				}
				this.spriteBatch = null;
			}
		}

		/// <summary>
		/// Builds the controls at provisional positions and sizes the container to its children's
		/// bounds. It then centres each row within that width, derives the full and small card
		/// sizes, and starts the container hidden until the intro ends.
		/// </summary>
		private void InitializeGUI()
		{
			Log.WriteLine("Initializing death card GUI");
			this.GUI.Clear(false);
			this.widgetContainer = new Widget(0, 0, 1, 1) { EnforceClipping = false };
			int spacer = 8;

			var nameLabel = new Label("Name ", this.GUI.DefaultFont, 0, 0, true, false, false);
			this.widgetContainer.AddChild(nameLabel);

			this.nameText = new TextBox(this.GUI.DefaultFont, nameLabel.Right, nameLabel.Y, 175, false, false, true)
			{
				StripControlCodes = true,
				MaxTextWidth = 150
			};
			var frame = new FrameWidget(Color.Black, this.nameText.X, this.nameText.Y, this.nameText.Width, this.nameText.Height, Engine.ToolTipOpacity) { ClickThrough = true };
			this.widgetContainer.AddChild(frame);
			this.widgetContainer.AddChild(nameText);

			this.nameText.Text = this.defaultName ?? "";
			this.nameText.OnSubmit += this.SubmitName;
			var tinyFont = Resources.LoadFont("Bind Font", "bindfont");
			this.nameInstructions = new Label("Enter to confirm, escape to revert", tinyFont, 0, 0, false, false, false)
			{
				TextPadding = Padding.Zero
			};
			this.widgetContainer.AddChild(this.nameInstructions);
			this.nameInstructions.Hide(false);
			this.nameText.OnFocus += w => { this.nameInstructions.Show(); };

			var info = new DeathCardInfoWidget(this.Content, this.nameText.Right + 16, 0);
			info.SetY((nameLabel.Height.Max(this.nameText.Height) - info.Height) / 2);
			this.widgetContainer.AddChild(info);

			// Unlocked themes come first because false sorts before true; ties are broken by
			// ascending priority.
			var themesOrdered = themes
				.OrderBy(kvp => kvp.Value.Locked)
				.ThenBy(kvp => kvp.Value.Priority)
				.Select(kvp => kvp.Key)
				.ToList();
			int buttonsWidth = 45;
			// The list is at least 300 pixels wide including the 45-pixel buttons, and wider if a
			// theme name needs it.
			int lockMessageWidth = 300 - buttonsWidth;
			foreach (var theme in themesOrdered)
			{
				lockMessageWidth = Math.Max(lockMessageWidth, this.GUI.DefaultFont.CalcWidth(theme, this.GUI.DefaultFont.DefaultSize, true, false, 0));
			}

			// Names missing from themes count as locked.
			var themeList = new LockingListWidget<string>(this.Content, this.GUI.DefaultFont, 0, Math.Max(nameLabel.Bottom, nameText.Bottom) + spacer, lockMessageWidth + buttonsWidth, themesOrdered)
			{
				Bold = true,
				ButtonsBold = true,
				ScrollRightOnClick = true,
				IsItemLocked = val => !this.themes.ContainsKey(val) || this.themes[val].Locked
			};
			themeList.ToolTip.Text = "Locked";
			themeList.ToolTip.Opacity = Engine.ToolTipOpacity;
			themeList.ToolTip.Color = Engine.Colors.ToolTipBackground;
			themeList.ToolTipEnabled = true;
			themeList.OnShowToolTip += this.themeList_OnShowToolTip;
			this.widgetContainer.AddChild(themeList);

			// Share card
			var bottomRow = new Widget(0, themeList.Bottom + spacer, 1, 1);
			var shareLabel = new Label("Share card to", this.GUI.DefaultFont, 0, 0, true, false, false);
			var twitterTexture = this.Content.LoadTexture(Path.Combine("widgets", "twitter_share"));
			var twitterShare = new ImageWidget(
				twitterTexture,
				shareLabel.Right,
				shareLabel.Y + shareLabel.TextPadding.Top
			);
			var twitterColor = twitterShare.Color = new Color(29, 161, 242);
			// Hovering mixes the brand colour halfway to white; a disabled icon is dimmed to 0.67.
			twitterShare.OnMouseOver += (w, x, y) =>
			{
				twitterShare.Color = twitterColor.Mix(Color.White, 0.5F) * (twitterShare.IsEnabled ? 1F : 0.67F);
			};
			twitterShare.OnMouseOut += (w, x, y) =>
			{
				twitterShare.Color = twitterColor * (twitterShare.IsEnabled ? 1F : 0.67F);
			};
			twitterShare.ToolTip.Text = "Share on Twitter";
			twitterShare.ToolTipEnabled = true;
			twitterShare.ToolTip.Opacity = Engine.ToolTipOpacity;
			twitterShare.ToolTip.Color = Engine.Colors.ToolTipBackground;
			bottomRow.AddChild(shareLabel);
			bottomRow.AddChild(twitterShare);
			bottomRow.SetSize(
				bottomRow.Children.Select(c => c.Right).Max(),
				bottomRow.Children.Select(c => c.Bottom).Max()
			);
			this.widgetContainer.AddChild(bottomRow);

			// Applies the same lock check and name commit as saving before encoding. It collects
			// hashtags from the theme and its event, and re-checks unlocks and inventory when the
			// event counts the share.
			twitterShare.OnClick += w =>
			{
				if (!this.themes.TryGetValue(this.currentTheme, out var theme) || theme.Locked)
					return;
				this.RegenCardIfNamesDiffer();
				this.EncodeData();
				var hashtags = new List<string>();
				if (theme.ShareHashtags != null)
				{
					hashtags.AddRange(theme.ShareHashtags);
				}
				if (theme.AssociatedEvent != null && theme.AssociatedEvent.ShareHashtags != null)
				{
					hashtags.AddRange(theme.AssociatedEvent.ShareHashtags);
				}
				CardShare.TwitterShare(this.encodedImage, DeathCardMode.GetCauseOfDeath(this.deathSource), hashtags);
				if (theme.AssociatedEvent != null && theme.AssociatedEvent.SharedCard(SocialPlatform.Twitter))
				{
					this.UnlockThemes();
					var inventoryResult = MidBossSteam.UpdateItems(Engine.Steam);
					if (inventoryResult != null)
					{
						inventoryResult.OnReady += this.InventoryUpdated;
					}
				}
			};

			const string SAVE_TEXT = "Save";
			const string DISCARD_TEXT = "Discard";
			// Both buttons share the width of "Discard" scaled by 4/3 with integer division, so 60
			// becomes 80.
			var maxLen = this.GUI.DefaultFont.CalcWidth(DISCARD_TEXT, this.GUI.DefaultFont.DefaultSize, false, false, 0);
			maxLen = maxLen * 4 / 3;
			var saveButton = new ButtonWidget(
				SAVE_TEXT,
				this.GUI.DefaultFont,
				this.GUI.DefaultFont.DefaultSize,
				0, 0, maxLen, this.GUI.DefaultFont.GetLineSize() * 3 / 2, true
			);
			var discardButton = new ButtonWidget(
				DISCARD_TEXT,
				this.GUI.DefaultFont,
				this.GUI.DefaultFont.DefaultSize,
				0, 0, maxLen, this.GUI.DefaultFont.GetLineSize() * 3 / 2, true
			);
			saveButton.Bold = discardButton.Bold = true;

			var saveFrame = new FrameWidget(Color.Black, 0, bottomRow.Bottom + spacer * 2, saveButton.Width, saveButton.Height, 0.5F);
			var discardFrame = new FrameWidget(Color.Black, saveFrame.Right + spacer * 2, saveFrame.Y, discardButton.Width, discardButton.Height, 0.5F);
			saveFrame.AddChild(saveButton);
			this.widgetContainer.AddChild(saveFrame);
			discardFrame.AddChild(discardButton);
			this.widgetContainer.AddChild(discardFrame);

			saveButton.OnClick += w => this.SaveCard();
			saveButton.ToolTip.Text = "Save and continue to title screen";
			saveButton.ToolTipEnabled = true;
			saveButton.ToolTip.Opacity = Engine.ToolTipOpacity;
			saveButton.ToolTip.Color = Engine.Colors.ToolTipBackground;
			discardButton.OnClick += w => this.DiscardCard(true);
			discardButton.ToolTip.Text = "Discard and continue to title screen";
			discardButton.ToolTipEnabled = true;
			discardButton.ToolTip.Opacity = Engine.ToolTipOpacity;
			discardButton.ToolTip.Color = Engine.Colors.ToolTipBackground;

			this.widgetContainer.SetVisible(false);
			this.GUI.Add(this.widgetContainer);
			this.widgetContainer.SetSize(
				this.widgetContainer.Children.Select(c => c.Right).Max(),
				this.widgetContainer.Children.Select(c => c.Bottom).Max()
			);
			// outerOffset spans from the name label to the right edge of the info widget; the
			// label is moved so that span sits centred.
			var outerOffset = info.Right - nameLabel.X;
			nameLabel.SetX((this.widgetContainer.Width - outerOffset) / 2);
			this.nameText.SetX(nameLabel.Right);
			frame.SetX(this.nameText.X);
			info.SetX(nameLabel.X + outerOffset - info.Width);
			themeList.SetX((this.widgetContainer.Width - themeList.Width) / 2);
			bottomRow.SetX((this.widgetContainer.Width - bottomRow.Width) / 2);
			saveFrame.SetX((this.widgetContainer.Width - saveFrame.Width - discardFrame.Width - spacer * 2) / 2);
			discardFrame.SetX(saveFrame.Right + spacer * 2);
			this.nameInstructions.SetPosition(
				nameLabel.X + (outerOffset - this.nameInstructions.Width) / 2,
				this.nameText.Y - this.nameInstructions.Height
			);

			// The full height is the screen height minus both margins and 30, capped at the
			// texture height. With a screen height of 540, a margin of 10, a texture 600 tall and
			// a ratio of 0.75, that gives 490 × 368. Removing a 200-pixel container and 32 more
			// gives a small height of 258 and a width of 194.
			var ratio = (double)cardTexture.Width / cardTexture.Height;
			var fullHeight = (Height - Engine.GuiMargin * 2 - 30).Min(this.cardTexture.Height);
			var fullWidth = (int)Math.Round(ratio * fullHeight);
			this.fullSize = new Point(fullWidth, fullHeight);

			var smallHeight = Math.Min(fullHeight, Height - Engine.GuiMargin * 2 - 30 - this.widgetContainer.Height - 32);
			var smallWidth = (int)Math.Round(smallHeight * ratio);
			this.smallSize = new Point(smallWidth, smallHeight);

			this.fullPosition = new Point((this.Width - fullSize.X) / 2, (this.Height - fullSize.Y) / 2);
			this.smallPosition = new Point((this.Width - smallSize.X) / 2, 15 + Engine.GuiMargin);

			this.cardWidget = new DeathCardWidget(
				cardTexture, fullPosition.X, fullPosition.Y,
				fullSize.X, fullSize.Y,
				new Rectangle(
					this.smallPosition.X, this.smallPosition.Y,
					this.smallSize.X, this.smallSize.Y
				)
			);
			this.cardWidget.OnResizeCard += this.cardWidget_OnResizeCard;
			this.GUI.Add(this.cardWidget);

			// Anchors the controls near the bottom, below the small card position.
			this.widgetContainer.SetPosition((this.Width - this.widgetContainer.Width) / 2, this.Height - 15 - Engine.GuiMargin - this.widgetContainer.Height - 12);

			// Each selection rebuilds the card; a locked theme disables saving and sharing and
			// dims the share icon.
			themeList.OnValueChanged += (w, val) =>
			{
				if (this.themes.ContainsKey(val))
				{
					this.currentTheme = val;
					this.GenerateCard();
					var theme = this.themes[this.currentTheme];
					if (theme.Locked)
					{
						saveButton.Disable();
						twitterShare.Disable();
						shareLabel.Disable();
						twitterShare.Color = twitterColor * 0.67F;
					}
					else
					{
						saveButton.Enable();
						twitterShare.Enable();
						shareLabel.Enable();
						twitterShare.Color = twitterColor;
					}
				}
			};
			// Setting the initial value drives the handler above, so the button states match the
			// starting theme.
			themeList.SetValue(this.currentTheme);
		}

		private void themeList_OnShowToolTip(Widget source, ToolTip toolTip)
		{
			var castSource = (LockingListWidget<string>)source;
			if (this.themes.TryGetValue(castSource.Value, out var theme))
			{
				if (theme.UnlockMethod != null)
				{
					var method = theme.UnlockMethod;
					if (!method.IsNullOrEmpty())
					{
						// Only the first letter is lowered, so "Reach floor 5" is shown as
						// "Unlocked by: reach floor 5"; this text is shown even for an unlocked
						// theme.
						method = method.Substring(0, 1).ToLowerInvariant() + method.Substring(1);
					}
					toolTip.Text = "Unlocked by: " + method;
					toolTip.Title = null;
					return;
				}
				else if (theme.Locked)
				{
					toolTip.Text = "Locked";
					toolTip.Title = null;
					return;
				}
			}
			toolTip.Text = null;
			toolTip.Title = null;
		}

		/// <summary>
		/// While the card is shrinking, the controls appear once it is past 67% of the resize;
		/// growing the card hides them.
		/// </summary>
		private void cardWidget_OnResizeCard(DeathCardWidget obj)
		{
			if (obj.Shrinking)
			{
				if (obj.SizeAlpha > 0.67F && !this.widgetContainer.Visible)
				{
					this.widgetContainer.Show();
				}
			}
			else
			{
				if (this.widgetContainer.Visible)
				{
					this.widgetContainer.Hide();
				}
			}
		}

		private void SubmitName(Widget source, object info)
		{
			var castSource = source as TextBox;
			if (castSource == null)
				return;

			// Any info that is not a string, such as the null sent by Cancel, reverts to the
			// default name and drops focus. A submitted name becomes the new default, rebuilds the
			// card and is stored in the hidden option.
			if (info as string == null)
			{
				this.name = this.defaultName ?? "";
				castSource.Text = this.name;

				this.GUI.SetFocus(null);
			}
			else
			{
				this.name = castSource.Text.Trim();
				this.defaultName = name;
				this.GenerateCard();

				if (Options.Menu.HiddenOptions.ContainsKey("Player name"))
				{
					var option = Options.Menu.HiddenOptions["Player name"] as GameOption<string>;
					if (option != null)
					{
						option.Value = this.defaultName;
					}
				}
			}
		}

		private void ShowTutorial()
		{
			var tut = Tutorial.GetMessage<GUI.TutorialMessages.DeathCardMessage>();
			// Shows the death card tutorial only when its check passes, and marks it as seen.
			if (tut != null && tut.Check())
			{
				tut.IsTutorial = true;
				Tutorial.ShowMessage(tut);
				tut.Seen();
			}
		}

		public override void Start(TimeSpan totalGameTime)
		{
			base.Start(totalGameTime);
			this.InitializeGUI();

			// Chain run in real time: slide 1.5 s, pause 1.67 s, shrink 1 s; 0.5 s after the
			// shrink ends, the card size is unlocked.
			var cardResizeDelay = new Duration(
				TimeSpan.FromSeconds(0.5),
				null,
				null,
				null,
				dur =>
				{
					this.cardWidget.SizeLocked = false;
				}
			);

			// Each step eases the size toward the small size and re-centres the card horizontally
			// at its new width.
			var shrink = new Duration(
				TimeSpan.FromSeconds(1),
				new SineEase(),
				null,
				dur =>
				{
					this.cardWidget.SetSize(
						(int)Calc.Lerp(this.fullSize.X, this.smallSize.X, dur.Modifier),
						(int)Calc.Lerp(this.fullSize.Y, this.smallSize.Y, dur.Modifier)
					);
					var y = (int)Calc.Lerp(this.fullPosition.Y, this.smallPosition.Y, dur.Modifier);
					this.cardWidget.SetPosition((this.Width - this.cardWidget.Width) / 2, y);
				},
				dur =>
				{
					this.widgetContainer.Show();
					this.introDone = true;
					Galsavel.Framework.Xna.Timing.Add(cardResizeDelay, TimingType.RealTime);
					this.ShowTutorial();
				}
			);

			var pause = new Duration(
				TimeSpan.FromSeconds(1.67),
				null,
				null,
				null,
				dur =>
				{
					this.cardWidget.Shrinking = true;
					Galsavel.Framework.Xna.Timing.Add(shrink, TimingType.RealTime);
				}
			);

			// The card enters from fully off-screen to the left, and the back ease overshoots past
			// the centre before settling.
			var slide = new Duration(
				TimeSpan.FromSeconds(1.5),
				new BackEase(overshoot: 1D),
				null,
				dur =>
				{
					this.cardWidget.SetX((int)Calc.Lerp(-this.fullSize.X, this.fullPosition.X, dur.Modifier));
					// The fade uses Progress clamped to 0..1, so the colour factor stays in range.
					this.cardWidget.Color = Color.White * Calc.Clamp(dur.Progress, 0F, 1F);
				},
				dur =>
				{
					Galsavel.Framework.Xna.Timing.Add(pause, TimingType.RealTime);
				}
			);
			Galsavel.Framework.Xna.Timing.Add(slide, TimingType.RealTime);
			// The size stays locked for the whole intro; the delay above or the intro skip in
			// Cancel releases it.
			this.cardWidget.SizeLocked = true;

			Log.WriteLine("Prepping conversation system");
			var convoWindow = new ConvoWindow(
				this.GUI.DefaultFont,
				this.GUI.DefaultFont.DefaultSize,
				Resources.LoadFont("Nameplate Font", "nameplatefont"),
				this.Content.LoadTexture(Path.Combine("widgets", "nameplate"))
			);
			convoWindow.Hide(false);
			Tutorial.OnDeathCardScreen = true;
			// Conversations are set up here so tutorial messages can appear on this screen; a
			// screenshot request goes to TakeScreenshot.
			Convo.Conversation.Init(
				null,
				this.inputHandler,
				this.Manager as Manager,
				() => this.TakeScreenshot(),
				convoWindow,
				null
			);
		}

		/// <summary>
		/// Clears the tutorial flag and the temporary files created for sharing.
		/// </summary>
		public override void Stop()
		{
			Tutorial.OnDeathCardScreen = false;
			base.Stop();
			CardShare.ClearTemporaryFiles();
		}

		protected override void OnScreenshotSaved(string screenshot)
		{
			base.OnScreenshotSaved(screenshot);
			((Manager)this.Manager).ScreenshotNotifier.ScreenshotSaved(screenshot);
		}

		public override void Update(TimeSpan totalGameTime)
		{
			base.Update(totalGameTime);
			if (!this.nameText.HasFocus && this.nameInstructions.Visible)
			{
				this.nameInstructions.Hide();
			}
			// The mouse is made relative to the viewport, then scaled to the base target's
			// resolution when Scaled is set.
			var mouse = Mouse.GetState().Flip();
			var mouseX = mouse.X - this.Viewport.X;
			var mouseY = mouse.Y - this.Viewport.Y;
			((Manager)this.Manager).MusicEngine.UpdateVolume();

			if (this.Scaled)
			{
				// For example, a 1280-wide viewport over a 640-wide target maps x = 400 to 200.
				mouseX = (int)(mouseX * (float)this.BaseTarget.Width / this.Viewport.Width);
				mouseY = (int)(mouseY * (float)this.BaseTarget.Height / this.Viewport.Height);
			}
			this.mousePos = new Point(mouseX, mouseY);

			if (!this.Scaled)
				this.GUI.Update(totalGameTime);
			else
				this.GUI.Update(totalGameTime, mouse.SetPosition(mouseX, mouseY));

			this.inputHandler.Keyboard.HandleEvents(totalGameTime, 0, this.IsActive);
			this.inputHandler.Mouse.HandleEvents(totalGameTime, 0, this.IsActive, this.GUI.HasMouseFocus, this.mousePos);
		}

		public override void Draw(TimeSpan totalGameTime)
		{
			// Targets stack from gamma (outermost) through filter to base, and each SaveState is
			// matched by a RestoreState in reverse order below.
			if (Engine.Gamma.Factor != 1F)
			{
				if (this.GammaTarget == null || this.GammaTarget.IsDisposed)
					((Manager)this.manager).CreateGammaTarget();
				this.GraphicsDevice.SaveState();
				this.GraphicsDevice.SetRenderTarget(this.GammaTarget);
			}
			if (this.FilterEnabled)
			{
				this.GraphicsDevice.SaveState();
				this.GraphicsDevice.SetRenderTarget(this.FilterTarget);
			}
			this.GraphicsDevice.SaveState();
			this.GraphicsDevice.SetRenderTarget(this.BaseTarget);

			mist.Render(this.spriteBatch, totalGameTime);
			this.GUI.Render();

			if (this.Scaled)
			{
				this.Scale2x.NearestNeighbor = !Engine.UseTBScale2x;
				this.GraphicsDevice.RestoreState();
				var viewport = this.GraphicsDevice.Viewport;
				// An exact 2× window draws straight through Scale2x; any other size scales to a
				// texture and stretches it over the viewport.
				if (viewport.Bounds.Width == this.BaseTarget.Width * 2 &&
					viewport.Bounds.Height == this.BaseTarget.Height * 2)
				{
					// exact scale, we need to use the draw method for exact scaling behavior
					this.GraphicsDevice.Clear(Color.Black);
					this.GraphicsDevice.SetViewport(this.Viewport);
					this.Scale2x.DrawScaled(this.BaseTarget);
				}
				else
				{
					// inexact scale, we use the draw call
					this.GraphicsDevice.SetViewport(this.Viewport);
					this.Scale2x.ScaleToTexture(this.BaseTarget);
					this.GraphicsDevice.Clear(Color.Black);
					this.spriteBatch.Begin();
					this.spriteBatch.Draw(this.Scale2x.ScaledTexture, new Rectangle(0, 0, this.Viewport.Width, this.Viewport.Height), Color.White);
					this.spriteBatch.End();
				}
			}
			else
			{
				this.GraphicsDevice.RestoreState();
				this.spriteBatch.Begin();
				this.spriteBatch.Draw(this.BaseTarget, Vector2.Zero, Color.White);
				this.spriteBatch.End();
			}

			if (this.FilterEnabled)
			{
				this.GraphicsDevice.RestoreState();
				if (this.Filter == GraphicsFilter.Retro)
				{
					this.Retro.Draw(this.FilterTarget);
				}
				else // Sketch
				{
					this.Sketch.DrawSketched(this.FilterTarget);
				}
			}
			if (Engine.Gamma.Factor != 1F)
			{
				this.GraphicsDevice.RestoreState();
				Engine.Gamma.DrawCorrected(this.GammaTarget);
			}
			base.Draw(totalGameTime);
		}

		/// <summary>
		/// Uses the base target's size once it exists and the viewport's size before then.
		/// </summary>
		public int Width
		{
			get 
			{
				if (this.BaseTarget == null)
					return this.Viewport.Width;
				return this.BaseTarget.Width;
			}
		}

		public int Height
		{
			get
			{
				if (this.BaseTarget == null)
					return this.Viewport.Height;
				return this.BaseTarget.Height;
			}
		}

		private PC.Player player
		{
			get { return this.save.Player; }
			set { this.save.Player = value; }
		}

		/// <summary>
		/// These properties pass through to state held on the Manager, so this mode draws into the
		/// manager's targets and settings.
		/// </summary>
		public bool Scaled
		{
			get
			{
				return ((Manager)this.Manager).Scaled;
			}
			set
			{
				((Manager)this.Manager).Scaled = value;
			}
		}

		public RenderTarget2D BaseTarget
		{
			get
			{
				return ((Manager)this.Manager).BaseTarget;
			}
			set
			{
				((Manager)this.Manager).BaseTarget = value;
			}
		}

		public TBScale2x Scale2x
		{
			get
			{
				return ((Manager)this.Manager).Scale2x;
			}
			set
			{
				((Manager)this.Manager).Scale2x = value;
			}
		}

		public bool FilterEnabled
		{
			get
			{
				return ((Manager)this.Manager).FilterEnabled;
			}
		}

		public GraphicsFilter Filter
		{
			get
			{
				return ((Manager)this.Manager).Filter;
			}
			set
			{
				((Manager)this.Manager).Filter = value;
			}
		}

		public RetroMode RetroMode
		{
			get
			{
				return ((Manager)this.Manager).RetroMode;
			}
			set
			{
				((Manager)this.Manager).RetroMode = value;
			}
		}

		public RenderTarget2D FilterTarget
		{
			get
			{
				return ((Manager)this.Manager).FilterTarget;
			}
			set
			{
				((Manager)this.Manager).FilterTarget = value;
			}
		}

		public RenderTarget2D GammaTarget
		{
			get
			{
				return ((Manager)this.manager).GammaTarget;
			}
		}

		public Galsavel.Framework.Xna.Retro Retro
		{
			get
			{
				return ((Manager)this.Manager).Retro;
			}
		}

		public Sketch Sketch
		{
			get
			{
				return ((Manager)this.Manager).Sketch;
			}
		}
	}
}
