/*
 * Lets the player pick up to six grave goods from saved death cards that still carry a grave-goods
 * charge, then hands them to the caller as an inventory. Showing the window lays out those cards
 * in a scrollable grid. Clicking a card parses the player's equipment and inventory from its XML
 * into a drop-down, and choosing an item fills a slot. The slotGraveGoods and itemSource arrays
 * run in parallel, so each slot remembers which card it came from. Accept rewrites every
 * contributing card with its charge cleared, saves it, and raises OnAccept, while Cancel only
 * raises OnCancel.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Xml.Linq;
using System.IO.Compression;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using MidBoss.GameModes;
using MidBoss.Items;
using MidBoss.Items.Potions;
using MidBoss.PC;
using TextureFontLib;
using Galsavel;
using Galsavel.Framework;
using Galsavel.Framework.IO;
using Galsavel.Framework.Networking;
using Galsavel.Framework.Xml;
using Galsavel.Framework.Xna;
using Galsavel.Framework.Xna.Fonts;
using Galsavel.Framework.Xna.GUI;
using Galsavel.Framework.Xna.GUI.Widgets;
using Galsavel.Framework.Xna.Input;

namespace MidBoss.GUI {
	public class GraveGoodsWindow : MidBossWindow {

		#region Constants

		/// <summary>
		/// Fixes the length of both the slot array and the parallel itemSource array.
		/// </summary>
		public const int MaxGraveGoods = 6;

		#endregion

		#region Events


		private event Action<Inventory> onAccept;
		public event Action<Inventory> OnAccept {
			add {
				onAccept += value;
			}
			remove {
				onAccept -= value;
			}
		}

		private event Action onCancel;
		public event Action OnCancel {
			add {
				onCancel += value;
			}
			remove {
				onCancel -= value;
			}
		}
		
		/// <summary>
		/// Hides the window first and closes any open item drop-down, so no selection can land in a
		/// slot afterwards; then notifies listeners.
		/// </summary>
		public void Cancel() {
			Hide();
			if (dropDown != null && dropDown.Visible)
				dropDown.Hide(false);
			if (onCancel != null)
				onCancel();
		}

		#endregion

		#region Variables

		private Widget cardContainer;
		private ScrollButton scrollUp;
		private ScrollButton scrollDown;
		private Padding padding;
		private Widget container;
		private ContentManagerEx content;
		private List<CardInfo> cards;
		private int cardWidth;
		private int cardHeight;
		private int cardColumns;
		private int cardPadding;
		private int cardOffset;
		private int cardContainerPadding;
		private Label lblGraveGoods;
		private ItemSlot[] slotGraveGoods;
		private ItemDropDown dropDown;
		private DeathCardWidget[] itemSource;
		private DeathCardWidget current;
		private bool baseUnidentifiedItems;

		#endregion

		#region Methods

		#region Initialization

		/// <summary>
		/// UnidentifiedItems is captured before any card is opened, because GetItems turns it off
		/// and Hidden restores this saved value.
		/// </summary>
		public GraveGoodsWindow(ContentManagerEx content, List<CardInfo> cards)
			: base(Engine.Colors.ItemsMenuBackground, 0, 0, 1, 1) {
			this.content = content;
			this.cards = cards;
			baseUnidentifiedItems = Engine.Settings.UnidentifiedItems;
			Font = Engine.GUI.DefaultFont;
			Initialize();
		}

		public void Initialize() {
			padding = Options.Menu.Padding;
			MainGame.InitializeGraphics(content.GetGraphicsDevice(), content);
			ClearChildren(this);
			int y = padding.Top;
			Widget topContainer = new Widget(0, y, 1, 1);
			lblGraveGoods = new Label("Grave goods:", Font, 0, 0, true, false, false);
			topContainer.AddChild(lblGraveGoods);
			slotGraveGoods = new ItemSlot[MaxGraveGoods];
			itemSource = new DeathCardWidget[MaxGraveGoods];
			int x = lblGraveGoods.Right;
			for (int i = 0; i < MaxGraveGoods; i++) {
				slotGraveGoods[i] = new ItemSlot(x, lblGraveGoods.Y);
				slotGraveGoods[i].Selectable = false;
				slotGraveGoods[i].OnClick += w => RemoveItem(w as ItemSlot);
				slotGraveGoods[i].OnMouseUp += GraveGoodsWindow_OnMouseUp;
				x += slotGraveGoods[i].Width + 3;
				topContainer.AddChild(slotGraveGoods[i]);
			}
			// Vertically centres the label against the slot row. This can only run after the slots
			// exist, since their height decides the offset.
			lblGraveGoods.SetY((slotGraveGoods[0].Height - lblGraveGoods.Height) / 2);
			topContainer.SetSize(slotGraveGoods[MaxGraveGoods - 1].Right, Galsavel.Framework.Calc.Max(lblGraveGoods.Bottom, slotGraveGoods[0].Bottom));
				
			AddChild(topContainer);


			Viewport vp = Engine.GUI.Viewport;
			int height = vp.Height - 30 - Engine.GuiMargin * 2;
			// The window is sized from the viewport height first, and the width is derived from
			// it. For example, a height of 660 gives Floor(1.7619 * 660) = 1162. If that is wider
			// than the viewport allows, the width is clamped and the height is recomputed from it
			// with the 21/37 factor.
			int width = Galsavel.Framework.Calc.Floor((1 + (16f / 21f)) * height);
			if (width > Engine.GUI.Viewport.Width - 30 - Engine.GuiMargin * 2) {
				width = Engine.GUI.Viewport.Width - 30 - Engine.GuiMargin * 2;
				height = Galsavel.Framework.Calc.Floor((21f / 37f) * width);
			}
			SetSize(width, height);

			Font = Engine.GUI.DefaultFont;
			fontSize = Font.DefaultSize;
			base.EnforceClipping = false;

			SourceTexture arrow = content.LoadTexture("widgets/scrollbutton");
			scrollUp = new ScrollButton(arrow, 0, padding.Top, ScrollButtonFacing.Up);
			scrollUp.SetX(Width - padding.Right - scrollUp.Width);
			AddChild(scrollUp);
			scrollDown = new ScrollButton(arrow, scrollUp.X, Height - padding.Bottom - scrollUp.Height, ScrollButtonFacing.Down);
			AddChild(scrollDown);
			scrollUp.OnClick += scrollUp_OnClick;
			scrollDown.OnClick += scrollDown_OnClick;
			// The card area takes the space left of the scroll buttons and below the slot row.
			// Clipping hides the cards that have been scrolled out of view.
			cardContainer = new Widget(padding.Left, topContainer.Bottom + padding.Top, scrollUp.X - padding.X, Height - padding.Y - topContainer.Bottom);
			cardContainer.EnforceClipping = true;
			container = cardContainer;
			AddChild(cardContainer);

			int columns = 2; // Magic number
			cardPadding = padding.Y;
			int cardTotalHeight = cardContainer.ClientHeight + topContainer.Height + padding.Top;
			// Two card rows are made to fit the height. For example, a total of 600 with
			// cardPadding 10 gives (600 - 10 - 0) / 2 = 295, and the width factor then rounds 295
			// * 0.8004 to 236. With a client width of 1000, the column count is 1010 / 246 = 4.
			// The offset is (1000 - 944 - 30) / 2 = 13, which centres the grid.
			cardHeight = (cardTotalHeight - cardPadding - (cardContainerPadding * 2)) / columns;
			cardWidth = Galsavel.Framework.Calc.Round(cardHeight * 0.800395256916996047430830039526);
			cardColumns = (cardContainer.ClientWidth + cardPadding - (cardContainerPadding * 2)) / (cardWidth + cardPadding);
			cardOffset = (cardContainer.ClientWidth - (cardColumns * cardWidth) - ((cardColumns - 1) * cardPadding)) / 2;

			int buttonWidth = Font.CalcWidth("Cancel", Font.DefaultSize) + 20;
			var cancelButton = new ButtonWidget("Cancel", Font, Font.DefaultSize, 0, 0, buttonWidth, Font.GetLineSize() * 5 / 3);
			cancelButton.SetPosition(scrollUp.X - padding.X - cancelButton.Width, padding.Top + (slotGraveGoods[0].Height - cancelButton.Height) / 2);
			var okButton = new ButtonWidget("Accept", Font, 0, cancelButton.Y, buttonWidth, cancelButton.Height);
			okButton.SetX(cancelButton.X - okButton.Width - 5);
			AddChild(okButton);
			AddChild(cancelButton);
			okButton.OnClick += okButton_OnClick;
			cancelButton.OnClick += cancelButton_OnClick;

			// Centres the slot row in the space left of the Accept button, which is only known
			// after the buttons are placed.
			topContainer.SetX((okButton.X - topContainer.Width) / 2);
		}

		#endregion

		#region Events

		private void cancelButton_OnClick(Widget source) {
			Cancel();
		}


		/// <summary>
		/// Filled slots are packed to the front of a 27-slot inventory. For example, items in slots
		/// 0 and 3 end up at inv[0] and inv[1].
		/// </summary>
		private void okButton_OnClick(Widget source) {
			Inventory inv = new Inventory(27);
			int j = 0;
			for (int i = 0; i < MaxGraveGoods; i++) {
				if (slotGraveGoods[i].Item != null) {
					inv[j] = slotGraveGoods[i].Item;
					j++;
				}
			}
			// Each card that supplied a kept item is re-saved with a graveGoodsCharge flag of
			// false, so AddCards skips it next time. Because dropDown_OnHide gives each card at
			// most one slot, each card is written at most once.
			for (int i = 0; i < MaxGraveGoods; i++) {
				var card = itemSource[i];
				if (card != null && slotGraveGoods[i].Item != null) {
					try {
						XElement xml = DeathCardsWindow.GetXml(card.Texture);
						xml.Add(((bool)false).ToXml("graveGoodsCharge"));
						byte[] bytes = xml.GetXDocumentBytes();
						byte[] bytes2;
						// The inner using must dispose the DeflateStream before ToArray; otherwise
						// its final compressed block would still be buffered.
						using (MemoryStream ms = new MemoryStream()) {
							using (DeflateStream ds = new DeflateStream(ms, CompressionMode.Compress)) {
								ds.Write(bytes, 0, bytes.Length);
							}
							ms.Flush();
							bytes2 = ms.ToArray();
						}
						// Finds the file by texture reference. If no entry matches, First throws,
						// and the catch below logs the error and moves on to the next card.
						CardInfo ci = cards.Where(c => c.Texture == card.Texture).First();
						Graphics.DeathCard.Card.EncodeAndSave(card.Texture, Path.Combine(Engine.GetCardsPath(), ci.File), bytes2);
					} catch (Exception ex) {
						Log.WriteLine(LogType.Error, "Exception while marking card as used: " + ex.Message);
						Log.WriteException(LogType.Error, ex, true);
					}
				}
			}
			// OnAccept still fires when saving a card failed, because each save error is only
			// logged.
			this.Hide();
			if (onAccept != null)
				onAccept(inv);
		}

		/// <summary>
		/// Both a click and a mouse-up on a slot empty it, so either event clears the item.
		/// </summary>
		private void GraveGoodsWindow_OnMouseUp(Widget source, int x, int y, MouseButton button) {
			RemoveItem(source as ItemSlot);
		}

		/// <summary>
		/// Clearing itemSource as well frees the slot, so any card can fill it again.
		/// </summary>
		private void RemoveItem(ItemSlot slot) {
			if (slot == null)
				return;
			int index = slotGraveGoods.IndexOf(slot);
			if (index < 0 || index >= slotGraveGoods.Length)
				return;
			itemSource[index] = null;
			slot.Item = null;
		}

		#endregion

		#region Update/Render

		/// <summary>
		/// Items in an open drop-down have Update called on them each frame while it is visible.
		/// </summary>
		protected override TimeSpan? Update(TimeSpan currentTime) {
			if (dropDown != null && dropDown.Visible) {
				foreach (IItem it in dropDown.Inventory) {
					if (it != null)
						it.Update(currentTime);
				}
				foreach (IItem it in dropDown.Equipment) {
					if (it != null)
						it.Update(currentTime);
				}
			}
			return base.Update(currentTime);
		}


		#endregion

		#region Event handling

		/// <summary>
		/// Cards are rebuilt on each show, and the scroll is then re-clamped, because the number of
		/// cards and so the content height may have changed.
		/// </summary>
		protected override void Shown(ref bool cancel) {
			base.Shown(ref cancel);
			if (!cancel) {
				AddCards();
				FixScroll();
			}
		}

		/// <summary>
		/// Disposes every card texture and restores the item-identification setting that GetItems
		/// switched off.
		/// </summary>
		protected override void Hidden(ref bool cancel) {
			base.Hidden(ref cancel);
			var cardWidgets = from w in cardContainer.Children
							  where w is DeathCardWidget
							  select (DeathCardWidget)w;
			foreach (var widget in cardWidgets) {
				widget.Hide(false);
				try {
					widget.Texture.Dispose();
				} catch { }
			}
			Engine.Settings.UnidentifiedItems = baseUnidentifiedItems;
		}

		#endregion

		#region Card handling

		private void AddCards() {
			AddCards(cards);
		}
		/// <summary>
		/// Textures of previously built cards are disposed before their widgets are removed. Cards
		/// without a grave-goods charge have their texture disposed and get no widget.
		/// </summary>
		private void AddCards(List<CardInfo> sortedCards) {
			int x = cardOffset;
			int y = cardContainerPadding;
			int column = 0;
			int shownCards = 0;
			Font interactionFont = Resources.GetFont("Bind Font");
			foreach (Widget widget in cardContainer.Children) {
				var card = widget as DeathCardWidget;
				if (card != null) {
					try {
						card.Texture.Dispose();
					} catch { }
					card.Texture = null;
				}
			}
			ClearChildren(cardContainer);
			foreach (CardInfo cInfo in sortedCards) {
				if (!cInfo.GraveGoodsCharge) {
					try {
						cInfo.Texture.Dispose();
					} catch { }
					continue;
				}
				SourceTexture texture = cInfo.Texture;
				string title = cInfo.PlayerName;
				DateTime date = cInfo.Date;
				string dateStr = cInfo.DateString;
				string file = cInfo.File;
				// Each cell stacks a name label and a date label above the card image, all
				// cardWidth wide and starting at the cell's top-left corner.
				var nameLabel = new Label(DeathCardsWindow.ClipName(title, interactionFont, cardWidth), interactionFont, interactionFont.DefaultSize, x, y, cardWidth, interactionFont.GetLineSize() + 2, new Padding(1))
				{
					TextAlign = TextAlign.Center,
					EnforceClipping = false
				};
				var dateLabel = new Label(dateStr, interactionFont, interactionFont.DefaultSize, x, nameLabel.Bottom, cardWidth, this.Font.GetLineSize() + 2, new Padding(1))
				{
					TextAlign = TextAlign.Center,
					EnforceClipping = false
				};

				// The header image fills the cell height left below the two labels. It uses the
				// same width factor and is centred horizontally in the cell.
				int totalHeaderHeight = (cardHeight - dateLabel.Height - nameLabel.Height);
				int headerWidth = Galsavel.Framework.Calc.Floor(0.800395256916996047430830039526 * totalHeaderHeight);
				// The widget is 40 pixels taller than the cell and centred on it, so the glow
				// extends 20 pixels above and below.
				int totalGlowHeight = cardHeight + 40;
				int totalGlowWidth = Galsavel.Framework.Calc.Floor(0.800395256916996047430830039526 * totalGlowHeight);
				var headerRect = new Rectangle(x + (cardWidth - headerWidth) / 2, y + nameLabel.Height + dateLabel.Height,
					headerWidth, totalHeaderHeight);
				var rect = new Rectangle(x + (cardWidth - totalGlowWidth) / 2, y + (cardHeight - totalGlowHeight) / 2,
					totalGlowWidth, totalGlowHeight);
				DeathCardWidget dcp = new DeathCardWidget(file, texture, rect.X, rect.Y, rect.Width, rect.Height, headerRect) {
					Glow = false,
					Shrinking = true,
					SizeTime = TimeSpan.FromSeconds(0.2),
					GlowSize = 30,
				};
				// Starts the card in its shrunk state. The handler below ties the glow to the
				// resize: the glow fades in as the card grows and fades out as it shrinks, and the
				// card stays on top while growing.
				dcp.ResizeCard(1f, dcp.Shrinking);
				dcp.OnResizeCard += (c) => {
					c.GlowOpacity = (c.Shrinking) ? (1f - c.SizeAlpha) : c.SizeAlpha;
					c.Glow = c.GlowOpacity > 0f;
					c.AlwaysOnTop = !c.Shrinking;
				};

				dcp.OnClick += card_OnClick;
				cardContainer.AddChild(nameLabel);
				cardContainer.AddChild(dateLabel);
				cardContainer.AddChild(dcp);
				shownCards++;
				x += cardWidth + cardPadding;
				column++;
				// Wraps to a new row once cardColumns cards are placed, moving down one card
				// height plus padding.
				if (column >= cardColumns) {
					column = 0;
					x = cardOffset;
					y += cardHeight + cardPadding;
				}
			}
			// The placeholder label becomes the last child, so Scroll measures the content height
			// from it when no cards are shown.
			if (shownCards == 0) {
				Label lbl = new Label("No eligible cards found in gallery", Engine.GUI.DefaultFont);
				lbl.SetPosition((cardContainer.ClientWidth - lbl.Width) / 2, (cardContainer.ClientHeight - lbl.Height) / 2);
				cardContainer.AddChild(lbl);
			}
		}

		/// <summary>
		/// Remembers which card was clicked, so that dropDown_OnHide can tie the chosen item to it.
		/// </summary>
		private void card_OnClick(Widget source) {
			DeathCardWidget w = source as DeathCardWidget;
			if (w == null)
				return;
			current = w;
			XElement xml = DeathCardsWindow.GetXml(w.Texture);
			Equipment equip;
			Inventory inv;
			GetItems(xml, out equip, out inv);

			// A new drop-down is created for each click, and it opens at the mouse position on the
			// next frame.
			dropDown = new ItemDropDown(inv, equip, Font, false, null, null, false);
			Engine.GUI.Add(dropDown, null);
			dropDown.ShowPlasma = false;

			dropDown.SetPosition(Engine.GUI.Mouse.X, Engine.GUI.Mouse.Y);
			dropDown.ShowNextFrame(this);
			dropDown.OnHide += dropDown_OnHide;
		}

		/// <summary>
		/// If the current card already fills a slot, its item is replaced there rather than a
		/// second slot being used. Otherwise the first free slot takes the item. When all six slots
		/// hold other cards, the selection is dropped.
		/// </summary>
		private void dropDown_OnHide(Widget source, ref bool cancel) {
			IItem it = ((ItemDropDown)source).SelectedItem;
			if (it != null) {
				for (int j = 0; j < MaxGraveGoods; j++) {
					if (itemSource[j] == current) {
						slotGraveGoods[j].Item = it;
						return;
					}
				}
				for (int j = 0; j < MaxGraveGoods; j++) {
					if (itemSource[j] == null) {
						slotGraveGoods[j].Item = it;
						itemSource[j] = current;
						return;
					}
				}
			}
		}

		/// <summary>
		/// Returns empty equipment and inventory when the XML has no Player element.
		/// </summary>
		private void GetItems(XElement xml, out Equipment equipment, out Inventory inventory) {

			equipment = new Equipment();
			inventory = new Inventory();

			XElement player = xml.Element("Player");
			if (player != null) {
				// Parsing needs global engine state. A fresh player with a spawned mobile is set
				// up, all potions are marked as known, and identification is switched off so items
				// display fully. The minimum save version is lowered to zero during parsing and
				// restored afterwards.
				Entities.EntityReferences.Initialize();
				VersionInfo ver = Engine.MinimumSupportedSaveVersion;
				Engine.MinimumSupportedSaveVersion = VersionInfo.Zero;
				Engine.Player = new MidBoss.PC.Player();
				Engine.Player.Mobile = (Entities.IMobile)Entities.Spawner.SpawnEntity("Imp", int.MaxValue); // Hax
				Engine.KnownPotions = new PotionKnowledge();
				Engine.KnownPotions.IdentifyAll();
				Engine.PotionColors = new PotionRandomizer();
				Engine.PotionLabels = new PotionRandomizer();
				Engine.Settings.UnidentifiedItems = false;

				XElement eqxml = player.ElementByName("equipment");
				XElement ivxml = player.ElementByName("inventory");
				if (eqxml != null) {
					equipment = (Equipment)equipment.FromXml(eqxml);
				}
				if (ivxml != null) {
					inventory = (Inventory)inventory.FromXml(ivxml);
					// Potion colours are reassigned from Potion.GetColor by potion type. A failure
					// for one item is ignored so the others still get colours.
					foreach (IItem it in inventory) {
						try {
							var pot = it as BasePotion;
							if (pot != null)
								pot.Color = Potion.GetColor(pot.PotionType);
						} catch { }
					}
				}
					// Hax...
				Engine.MinimumSupportedSaveVersion = ver;
			}
		}

		#endregion
		
		#region Control event handling

		/// <summary>
		/// Positive units move the view up. One unit is Round(lineSize * 3.4) pixels; for example,
		/// a line size of 20 gives 68.
		/// </summary>
		private void scrollUp_OnClick(Widget source) {
			double? value = 1;
			Scroll(ref value);
		}

		private void scrollDown_OnClick(Widget source) {
			double? value = -1;
			Scroll(ref value);
		}

		#endregion

		/// <summary>
		/// Scrolling by zero units only re-clamps the current view to the content bounds.
		/// </summary>
		public void FixScroll() {
			double? value = 0;
			Scroll(ref value);
		}

		/// <summary>
		/// Removes children from the end so that each removal leaves the unvisited indices
		/// unchanged.
		/// </summary>
		private void ClearChildren(Widget widget) {
			for (int i = widget.Children.Count - 1; i >= 0; i--) {
				widget.RemoveChild(widget.Children[i]);
			}
		}

		public override void Scroll(ref double? units) {
			Point view = container.View;
			view.Y -= Galsavel.Framework.Calc.Round(units.Value * Font.GetLineSize(Font.DefaultSize) * 3.4f);
			// The content height is taken from the last child's bottom edge plus cardPadding. The
			// view is clamped between 0 and that height minus the client height, and never below
			// 0.
			int scrollContainerHeight = container.Children.Count > 0 ? container.Children[container.Children.Count - 1].Bottom : 0;
			scrollContainerHeight += cardPadding;
			if (view.Y < 0)
				view.Y = 0;
			if (view.Y > Math.Max(scrollContainerHeight - container.ClientHeight, 0))
				view.Y = Math.Max(scrollContainerHeight - container.ClientHeight, 0);

			container.SetView(view);
			// Any scroll closes an open drop-down, since it would no longer line up with the card
			// it belongs to.
			if (dropDown != null && dropDown.Visible)
				dropDown.Hide(false);
		}
		#endregion
	}
}
