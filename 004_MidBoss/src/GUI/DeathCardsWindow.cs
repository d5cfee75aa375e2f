/*
 * Shows the saved death cards as a scrollable grid of thumbnails. Clicking one swaps the grid for
 * that card shown large, with a side text and Replay, Delete and Back buttons. Whether a large
 * card is shown decides which widgets are visible, and LayoutGallery rebuilds the thumbnails and
 * sets that visibility after every change. Each card's data is XML compressed with Deflate and
 * read back out of its texture. That data feeds the info text and the replay. A replay either
 * raises OnReplay straight away or, for a victory card, first asks through a New Game+ dialog what
 * to carry over.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Xml.Linq;
using Galsavel.Framework;
using Galsavel.Framework.IO;
using Galsavel.Framework.Networking;
using Galsavel.Framework.Xml;
using Galsavel.Framework.Xna;
using Galsavel.Framework.Xna.Fonts;
using Galsavel.Framework.Xna.GUI;
using Galsavel.Framework.Xna.GUI.Widgets;
using Microsoft.Xna.Framework;
using MidBoss.GameModes;
using MidBoss.Graphics.DeathCard;
using MidBoss.Items;
using MidBoss.Items.Upgrades;
using MidBoss.PC;

namespace MidBoss.GUI
{
	/// <summary>
	/// A plain replay passes null for the equipment, inventory, upgrades and forms, false for
	/// newGamePlus and 0 for the boost. Only a confirmed New Game+ fills them in.
	/// </summary>
	public delegate void DeathCardReplayHandler(GameSettings settings, Equipment equipment, Inventory inventory, List<IItem> upgrades, List<Form> forms, bool newGamePlus, int ngPlusBoost);

	/// <summary>
	/// The death cards gallery of the title screen: the saved cards (cards/*.png) as thumbnails, one
	/// shown large on a click with its player, date and cause of death, and replayed with its seed and
	/// settings (New Game+ for victory cards).
	/// </summary>
	public class DeathCardsWindow : MidBossWindow
	{
		/// <summary>
		/// Thumbnails are laid out in this many columns with an 8 pixel gap, each 5/4 as tall as it
		/// is wide.
		/// </summary>
		private const int Columns = 4;

		private readonly ContentManagerEx content;
		private readonly ButtonWidget replayButton, deleteButton, backButton;
		private readonly Label infoLabel, emptyLabel;
		private readonly Widget gallery;
		/// <summary>
		/// Filled by FinishLoadingCards, newest first. Thumbnail i of the grid is entry i of this
		/// list.
		/// </summary>
		private List<CardInfo> cards = new List<CardInfo>();
		/// <summary>
		/// The large card widget, or null while the grid is shown. LayoutGallery switches every
		/// widget's visibility on whether this is null.
		/// </summary>
		private DeathCardWidget shown;
		/// <summary>
		/// Set and cleared together with shown, so Replay and Delete always act on the card that is
		/// on screen.
		/// </summary>
		private CardInfo shownInfo;
		/// <summary>
		/// Pixels the grid is scrolled down. Scroll keeps it between 0 and the grid's overflow.
		/// </summary>
		private int scroll;

		public event DeathCardReplayHandler OnReplay;

		public DeathCardsWindow(ContentManagerEx content) : base(Color.Black, 0, 0, 600, 420, 0.9f)
		{
			this.content = content;
			Font = Engine.GUI.DefaultFont;
			FontSize = Font.DefaultSize;
			SetPadding(8);

			// Buttons are 5/3 of a text line tall.
			int buttonHeight = Font.GetLineSize() * 5 / 3;
			replayButton = new ButtonWidget("Replay", Font, FontSize, 0, 0, 90, buttonHeight);
			deleteButton = new ButtonWidget("Delete", Font, FontSize, 0, 0, 90, buttonHeight);
			backButton = new ButtonWidget("Back", Font, FontSize, 0, 0, 90, buttonHeight);
			infoLabel = new Label("", Font, FontSize, 0, 0, 220, 200, Padding.Zero) { WordWrap = true, AutoSize = false };
			emptyLabel = new Label("No death cards yet. Cards are saved after a game over.", Font, 0, 0, false, false, false);
			// Clipping cuts off thumbnails that scrolling pushes past the gallery's edges.
			gallery = new Widget(0, 0, 1, 1) { EnforceClipping = true };
			AddChild(gallery);
			AddChild(infoLabel);
			AddChild(emptyLabel);
			AddChild(replayButton);
			AddChild(deleteButton);
			AddChild(backButton);
			replayButton.OnClick += w => Replay();
			deleteButton.OnClick += w => DeleteShown();
			backButton.OnClick += w => Cancel();
			// Runs last, because it positions children that must already exist.
			Initialize();
		}

		#region Layout

		/// <summary>
		/// Fits the window to the screen and lays out the gallery or the card shown.
		/// </summary>
		public void Initialize()
		{
			var viewport = Engine.GUI.Viewport;
			// The window is at most 640 by 460 but leaves a 30 pixel margin inside smaller
			// screens.
			SetSize(Math.Min(640, viewport.Width - 30), Math.Min(460, viewport.Height - 30));
			gallery.SetPosition(0, 0);
			gallery.SetSize(ClientWidth, ClientHeight);
			backButton.SetPosition(ClientWidth - backButton.Width, ClientHeight - backButton.Height);
			deleteButton.SetPosition(backButton.X - deleteButton.Width - 8, backButton.Y);
			replayButton.SetPosition(deleteButton.X - replayButton.Width - 8, backButton.Y);
			emptyLabel.SetPosition((ClientWidth - emptyLabel.Width) / 2, (ClientHeight - emptyLabel.Height) / 2);
			LayoutGallery();
		}

		private void LayoutGallery()
		{
			// Removes from the end, so that each removal leaves the remaining indices unchanged.
			for (int i = gallery.Children.Count - 1; i >= 0; i--)
			{
				gallery.RemoveChild(gallery.Children[i]);
			}
			// Splits the width among the columns after the three gaps. For example, a gallery 624
			// wide gives (624 - 24) / 4 = 150 wide and 150 * 5 / 4 = 187 tall.
			int cardWidth = (gallery.Width - (Columns - 1) * 8) / Columns;
			int cardHeight = cardWidth * 5 / 4;
			for (int i = 0; i < cards.Count; i++)
			{
				// With 150 by 187 cards, card 5 sits in column 1, row 1: x = 158 and y = 195 minus
				// the scroll.
				int x = (i % Columns) * (cardWidth + 8), y = (i / Columns) * (cardHeight + 8) - scroll;
				var card = cards[i];
				var widget = new DeathCardWidget(card.File, card.Texture, x, y, cardWidth, cardHeight, new Rectangle(x, y, cardWidth, cardHeight)) { Glow = false };
				// card is declared inside the loop, so each lambda keeps its own card and each
				// thumbnail opens the right one.
				widget.OnClick += w => ShowCard(card);
				gallery.AddChild(widget);
			}
			bool showing = shown != null;
			gallery.SetVisible(!showing);
			// The empty message appears only when no card is loaded and none is shown large.
			emptyLabel.SetVisible(!showing && cards.Count == 0);
			infoLabel.SetVisible(showing);
			replayButton.SetVisible(showing);
			deleteButton.SetVisible(showing);
			backButton.SetVisible(showing);
		}

		public override void Scroll(ref double? units)
		{
			// This must match the card height in LayoutGallery, or the scroll limit and the drawn
			// grid disagree.
			int cardHeight = (gallery.Width - (Columns - 1) * 8) / Columns * 5 / 4;
			// Rounds the row count up: 9 cards give (9 + 3) / 4 = 3 rows.
			int rows = (cards.Count + Columns - 1) / Columns;
			// The farthest scroll lets the last row just reach the bottom. 3 rows of 187 plus gaps
			// make 585, so a gallery 400 tall can scroll 185.
			int max = Math.Max(0, rows * (cardHeight + 8) - gallery.Height);
			// Each unit moves half a card height, and positive units lower the offset, toward the
			// top.
			scroll = Calc.Clamp(scroll - (int)(units.Value * cardHeight / 2), 0, max);
			LayoutGallery();
		}

		#endregion

		#region Showing cards

		protected override void Shown(ref bool cancel)
		{
			base.Shown(ref cancel);
			if (!cancel)
			{
				// The cards are reloaded every time the window opens, so cards saved since the
				// last visit appear.
				FinishLoadingCards();
			}
		}

		/// <summary>
		/// Loads the saved cards, newest first.
		/// </summary>
		public void FinishLoadingCards()
		{
			// The loader finishes before this callback runs, so the grid is rebuilt at once,
			// scrolled back to the top.
			LoadCardsCoroutine(true, loaded =>
			{
				cards = loaded;
				scroll = 0;
				LayoutGallery();
			});
		}

		/// <summary>
		/// Shows the saved card at a path large.
		/// </summary>
		public void ShowCard(string path)
		{
			string file = Path.GetFileName(path);
			// Matches on the file name alone. A path that is not among the loaded cards does
			// nothing.
			var card = cards.FirstOrDefault(c => c.File == file);
			if (card != null)
			{
				ShowCard(card);
			}
		}

		private void ShowCard(CardInfo card)
		{
			// Removes any earlier large card first, so at most one exists as a child.
			HideShown();
			shownInfo = card;
			// Fills the height above the button row and its 8 pixel gap, at the thumbnails' 4:5
			// ratio. A client height of 444 with 30 pixel buttons gives 406 by 324.
			int height = ClientHeight - backButton.Height - 8;
			int width = height * 4 / 5;
			shown = new DeathCardWidget(card.File, card.Texture, 0, 0, width, height, new Rectangle(0, 0, width, height)) { Glow = false };
			AddChild(shown);
			string cause;
			bool victory, charge;
			string name, dateString;
			// The date and the version come out too, but only the name, date text, cause, victory
			// and grave goods flag are used here.
			GetNameDateTimeCauseVersionCharge("Unknown", card.Texture, out name, out _, out dateString, out cause, out victory, out _, out charge);
			infoLabel.SetPosition(width + 12, 0);
			infoLabel.SetSize(ClientWidth - width - 12, height);
			infoLabel.Text = name + "\n" + dateString + "\n\n" + cause + (charge ? "\n\nGrave goods available" : "");
			replayButton.Text = victory ? "New Game+" : "Replay";
			// Relayout hides the grid and shows the side text and buttons.
			LayoutGallery();
		}

		private void HideShown()
		{
			if (shown != null)
			{
				RemoveChild(shown);
				shown = null;
				shownInfo = null;
			}
		}

		/// <summary>
		/// Goes back from a card shown large to the gallery. Returns whether there was one to go back from.
		/// </summary>
		public bool Cancel()
		{
			if (shown == null)
			{
				return false;
			}
			HideShown();
			LayoutGallery();
			return true;
		}

		private void DeleteShown()
		{
			// The card leaves the list only if the file was deleted. On failure it stays, the
			// error is logged, and the view still returns to the grid.
			var card = shownInfo;
			try
			{
				File.Delete(Path.Combine(Engine.GetCardsPath(), card.File));
				cards.Remove(card);
			}
			catch (Exception ex)
			{
				Log.WriteLine(LogType.Error, "Could not delete death card " + card.File + ": " + ex.Message);
			}
			Cancel();
		}

		#endregion

		#region Replay

		private void Replay()
		{
			XElement xml = GetXml(shownInfo.Texture);
			// The card's game again: its settings, seed and generator, which the new game takes from the settings
			var settings = Engine.Settings.FromXml(xml.Element("Settings")).Clone();
			settings.Seed = xml.AttributeToInt("seed", 0);
			settings.TextSeed = xml.AttributeToString("textSeed", null);
			// Falls back to generator 1.0.0 when the attribute is missing or does not parse.
			settings.GeneratorVersion = VersionInfo.TryParse(xml.AttributeToString("generatorVersion", ""), out var generator) ? generator : new VersionInfo(1, 0, 0);
			// A card with no causeOfDeath element counts as a loss.
			bool victory = xml.ElementByName("causeOfDeath")?.AttributeToBool("victory", false) ?? false;
			if (!victory)
			{
				OnReplay?.Invoke(settings, null, null, null, null, false, 0);
				return;
			}
			// Victory cards open New Game+ with the card's own lives. The settings object is
			// changed inside the confirm handler.
			var dialog = new NewGamePlusDialog(content, settings, settings.Lives);
			dialog.OnConfirm += (keepItems, keepForms, boost, randomizeSeed, resetLives) =>
			{
				if (randomizeSeed)
				{
					// Clears both seeds, so the new game rolls its own.
					settings.Seed = null;
					settings.TextSeed = null;
				}
				// The card's items, upgrades and forms are made here, at the title: their graphics and references first, as grave goods make them
				MainGame.InitializeGraphics(content.GetGraphicsDevice(), content);
				Entities.EntityReferences.Initialize();
				if (resetLives)
				{
					// Restores the standard lives in place of the card's.
					settings.Lives = GameSettings.Standard.Lives;
				}
				Equipment equipment = null;
				Inventory inventory = null;
				List<IItem> upgrades = null;
				if (keepItems)
				{
					ReadItems(xml, out equipment, out inventory);
					// Upgrade names missing from Upgrade.Upgrades are skipped. A card with no
					// Player or Upgrades element gives null.
					upgrades = xml.Element("Player")?.Element("Upgrades")?.Elements("Upgrade").Where(u => Upgrade.Upgrades.ContainsKey(u.Value)).Select(u => (IItem)Upgrade.Upgrades[u.Value]).ToList();
				}
				// Forms are null when they are not kept or the card lists none.
				List<Form> forms = keepForms ? xml.Element("Player")?.Element("Forms")?.Elements("Form").Select(Form.FromXml).ToList() : null;
				OnReplay?.Invoke(settings, equipment, inventory, upgrades, forms, true, boost);
			};
			Engine.GUI.Add(dialog);
			dialog.ShowDialog(true);
		}

		/// <summary>
		/// Always gives non-null equipment and inventory. They stay empty when the card has no
		/// Player element or no matching section.
		/// </summary>
		private static void ReadItems(XElement xml, out Equipment equipment, out Inventory inventory)
		{
			equipment = new Equipment();
			inventory = new Inventory();
			XElement player = xml.Element("Player");
			if (player == null)
			{
				return;
			}
			XElement equipmentXml = player.ElementByName("equipment");
			XElement inventoryXml = player.ElementByName("inventory");
			if (equipmentXml != null)
			{
				equipment = (Equipment)equipment.FromXml(equipmentXml);
			}
			if (inventoryXml != null)
			{
				inventory = (Inventory)inventory.FromXml(inventoryXml);
			}
		}

		#endregion

		#region Card data

		/// <summary>
		/// The run's data hidden in a card: the save header with the player's name, the date and the cause of death.
		/// </summary>
		public static XElement GetXml(SourceTexture card)
		{
			// The card's hidden bytes are Deflate-compressed XML, inflated here without writing
			// them to disk.
			byte[] deflated = Card.ReadEncodedData(card);
			using (var input = new MemoryStream(deflated))
			using (var inflate = new DeflateStream(input, CompressionMode.Decompress))
			{
				return XDocument.Load(inflate).Root;
			}
		}

		public static void GetNameDateTime(string defaultName, SourceTexture card, out string name, out DateTime date, out string dateString)
		{
			GetNameDateTimeCauseVersionCharge(defaultName, card, out name, out date, out dateString, out _, out _, out _, out _);
		}

		public static void GetNameDateTimeCauseVersionCharge(string defaultName, SourceTexture card, out string name, out DateTime date, out string dateString, out string cause, out bool victory, out VersionInfo version, out bool graveGoodsCharge)
		{
			XElement xml = GetXml(card);
			// Falls back to defaultName when the card has no player name.
			name = xml.ElementByName("playerName").ToInvariantString(null) ?? defaultName;
			// A missing date becomes the current time, so such cards sort as the newest.
			date = xml.ElementByName("gameDate").ToDateTime(DateTime.UtcNow);
			// Shown in local time as year-month-day and 24-hour time.
			dateString = date.ToLocalTime().ToString("yyyy-MM-dd HH:mm", CultureInfo.InvariantCulture);
			XElement causeXml = xml.ElementByName("causeOfDeath");
			cause = causeXml.ToInvariantString("");
			// A card counts as a victory only if its causeOfDeath element says so.
			victory = causeXml != null && causeXml.AttributeToBool("victory", false);
			// VersionInfo.Zero marks a card with no Version element.
			version = xml.Element("Version") != null ? new VersionInfo().FromXml(xml.Element("Version")) : VersionInfo.Zero;
			// A missing flag counts as a charge still available.
			graveGoodsCharge = xml.ElementByName("graveGoodsCharge").ToBool(true);
		}

		/// <summary>
		/// Shortens a name with "..." to fit a width.
		/// </summary>
		public static string ClipName(string name, Font font, int width)
		{
			// Measures at the font's default size, whatever size the caller draws at.
			if (font.CalcWidth(name, font.DefaultSize) <= width)
			{
				return name;
			}
			// Drops one character at a time and returns the longest prefix plus "..." that fits.
			for (int length = name.Length - 1; length > 0; length--)
			{
				string clipped = name.Substring(0, length) + "...";
				if (font.CalcWidth(clipped, font.DefaultSize) <= width)
				{
					return clipped;
				}
			}
			// Returned when even one character plus "..." is too wide.
			return "...";
		}

		/// <summary>
		/// Loads the saved cards from the cards folder and hands them on.
		/// </summary>
		/// <param name="newestFirst">Order the cards newest first, else by file name.</param>
		/// <param name="done">Receives the loaded cards.</param>
		public static void LoadCardsCoroutine(bool newestFirst, Action<List<CardInfo>> done)
		{
			// An ordinal sort gives a fixed load order, which the ordering below keeps when
			// newestFirst is false.
			var files = Directory.GetFiles(Engine.GetCardsPath(), "*.png").OrderBy(f => f, StringComparer.Ordinal).ToList();
			var loaded = new List<CardInfo>();
			// Runs the loader to its end; it disposes of itself when done
			new Resumable<CardsLoader>(new CardsLoader(files, loaded)).Run(null);
			// OrderByDescending is stable, so cards with the same date keep their file name order.
			done(newestFirst ? loaded.OrderByDescending(c => c.Date).ToList() : loaded);
		}

		#endregion
	}
}
