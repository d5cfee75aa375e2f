/*
 * Shows one shop item as a widget, with a square icon on the left, the item's name coloured by
 * rarity, a price line and a row of glyphs that compare the item with the player's equipped gear.
 * Setting Item rebuilds the name, price and info labels. Enabling or disabling the widget
 * recolours the price. Each Update copies a stackable consumable's current charges into an
 * optional stack-count label. Render draws a tinted background, then the child widgets, then
 * restarts the sprite batch to draw the icon, while AddSellStackButtons adds bulk-sell buttons
 * that pass a quantity to OnSellStack.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Galsavel.Framework;
using Galsavel.Framework.Xna;
using Galsavel.Framework.Xna.Fonts;
using Galsavel.Framework.Xna.GUI;
using Galsavel.Framework.Xna.GUI.Widgets;
using TextureFontLib;

namespace MidBoss.GUI {
	/// <summary>
	/// An item displayed in a shop.
	/// </summary>
	public class ShopItem : Widget {
		/// <summary>
		/// One instance is shared by every ShopItem and is used only when the item reports
		/// Palettized.
		/// </summary>
		private static Effect paletteEffect =
			new PaletteEffect(Engine.Palette, Resources.Content, null);
		private Label infoLabel,
					  nameLabel,
					  valueLabel,
					  stackLabel;
		private Items.IItem item;
		private int cost;
		/// <summary>
		/// Stays null until AddSellStackButtons adds the buttons, and Render uses a non-null list
		/// to decide whether to look for a hovered button.
		/// </summary>
		private List<ButtonWidget> stackButtons = null;

		/// <summary>
		/// Invoked when one or more of the item in the stack are sold.
		/// </summary>
		/// <remarks>The accepting handler must ensure that the quantity is valid.</remarks>
		public Action<ShopItem, int> OnSellStack = null;

		public ShopItem(Font font, int x, int y, int width, int cost, Items.IItem item = null, bool showStackLabel = true) :
		base(x, y, width, 1) {
			Font = font;
			FontSize = Font.DefaultSize;
			EnforceClipping = true;
			this.cost = cost;

			int pad = 4;
			int size = 32;
			// With pad 4 and size 32 the height is at least 40; with a line size of 20 it becomes
			// max(40, 20*2+8) = 48.
			SetHeight(Math.Max(size + pad * 2, Font.GetLineSize(false, false) * 2 + pad * 2));

			// Insets the client area by 2 pixels on every side, matching the 2-pixel border that
			// Render leaves around the background.
			clientArea = new Rectangle(X + 2, Y + 2, Width - 4, Height - 4);

			// Starts at x = Height, because Render draws the icon in a Height-by-Height square at
			// the left edge.
			nameLabel = new Label("", Font, FontSize, Height, 0, true, false, false) {
				ClickThrough = true,
				TextPadding = 0
			};
			// This placeholder lasts only until the Item assignment below calls UpdateCostLabel.
			valueLabel = new Label("\uE000???",
								   Font, FontSize, nameLabel.X, nameLabel.Bottom, false, true, false) {
				ClickThrough = true,
				TextPadding = 0
			};
			infoLabel = new Label("", Font, 0, valueLabel.Y, clientArea.Width - 4, valueLabel.Height) {
				ClickThrough = true,
				TextPadding = 0,
				TextAlign = TextAlign.TopRight
			};

			AddChild(nameLabel);
			AddChild(valueLabel);
			AddChild(infoLabel);

			// Must run after all three labels exist, since the Item setter writes their text.
			Item = item;

			ToolTipEnabled = true;
			OnShowToolTip += ShopItem_OnShowToolTip;
			ToolTip.Delay = TimeSpan.Zero;
			ToolTip.FadeIn = false;
			ToolTip.Opacity = Engine.ToolTipOpacity;
			ToolTip.Color = Engine.Colors.ToolTipBackground;

			Items.Consumable consumable = (this.item as Items.Consumable);
			if(showStackLabel && consumable != null && consumable.IsStack) {
				Font font2 = Resources.GetFont("Bind Font");
				stackLabel = new Label(consumable.Charges.ToStringInvariant(), font2, font2.DefaultSize, 
				                       (Height - 32) / 2, (Height - 32) / 2, 36, 32);
				stackLabel.TextAlign = TextAlign.BottomRight;
				stackLabel.ClickThrough = true;
				AddChild(stackLabel);
			}
		}

		protected override ToolTipWidget CreateToolTipWidget() {
			return new ParentToolTip(ToolTip);
		}

		private void SellBulk(int count) {
			if(OnSellStack != null)
				OnSellStack(this, count);
		}
		/// <summary>
		/// Returns without change unless the item is a stackable consumable. The buttons are laid
		/// out right to left from infoLabel's right edge with 2-pixel gaps, and the "Sell bulk:"
		/// label goes to their left.
		/// </summary>
		public void AddSellStackButtons() {
			int buttonWidth = 34;
			Items.Consumable stackable = (this.item as Items.Consumable);
			if(stackable == null || !stackable.IsStack) return;

			ButtonWidget buttonAll = new ButtonWidget("All", Font, Font.DefaultSize, 0, 0,
													  buttonWidth, Calc.Round(Font.GetLineSize(false, false) * 1.25));
			buttonAll.SetY(infoLabel.Y + (infoLabel.Height - buttonAll.Height) / 2);
			buttonAll.SetX(infoLabel.Right - buttonAll.Width);
			// Charges is read when the button is clicked, not when it is created, so the quantity
			// matches the current stack.
			buttonAll.OnClick += (Widget w) => { SellBulk(stackable.Charges); };
			AddChild(buttonAll);
			ButtonWidget button50 = new ButtonWidget("50", Font, Font.DefaultSize, 0, buttonAll.Y,
													 buttonWidth, buttonAll.Height);
			button50.SetX(buttonAll.X - 2 - button50.Width);
			// Math.Min caps the quantity at the stack size, so with 7 charges this button sells 7.
			button50.OnClick += (Widget w) => { SellBulk(Math.Min(50, stackable.Charges)); };
			AddChild(button50);
			ButtonWidget button10 = new ButtonWidget("10", Font, Font.DefaultSize, 0, button50.Y,
			                                         buttonWidth, button50.Height);
			button10.SetX(button50.X - 2 - button10.Width);
			button10.OnClick += (Widget w) => { SellBulk(Math.Min(10, stackable.Charges)); };
			AddChild(button10);

			Label label = new Label("Sell bulk:", Font, 0, 0, false, false, false) {
				ClickThrough = true,
				TextPadding = 0,
				TextAlign = TextAlign.TopRight
			};
			label.SetPosition(button10.X - label.Width, infoLabel.Y);
			AddChild(label);
			// Moves infoLabel, keeping its width, so its right edge ends 8 pixels left of the
			// "Sell bulk:" label.
			infoLabel.SetX(label.X - 8 - infoLabel.Width);

			stackButtons = new List<ButtonWidget>() { button10, button50, buttonAll };
		}

		private void ShopItem_OnShowToolTip(Widget source, ToolTip toolTip) {
			// Clearing title and text when there is no item keeps stale tooltip content from
			// showing.
			if(Item == null) {
				toolTip.Title = null;
				toolTip.Text = null;
				return;
			}
			
			ItemSlot.ShowItemToolTip(Item, ToolTipWidget, ToolTip, false);
		}

		protected override TimeSpan? Update(TimeSpan currentTime) {
			Items.Consumable consumable = (this.item as Items.Consumable);
			// Update stack info
			if(consumable != null && consumable.IsStack && stackLabel != null) {
				string text = consumable.Charges.ToStringInvariant();
				// Assigns only when the text changed, so the label is not rewritten every frame.
				if(text != stackLabel.Text) {
					stackLabel.Text = text;
				}
			}
			return base.Update(currentTime);
		}
		
		protected override void Render(SpriteBatch batch, int x, int y) {
			// A disabled widget draws at half its opacity.
			float alpha = Opacity * (IsEnabled ? 1F : 0.5F);
			if(item != null) {
				SourceTexture tex = Resources.GetTexture("white_pixel");
				if(tex != null) {
					// For a rare item this is the rarity colour at 20% strength mixed a third of
					// the way toward white, and for a common item it is white at 33%.
					Color fgColor = item.RarityCategory != Items.ItemRarity.Common ?
						(Items.Rarity.GetColor(item.RarityCategory) * 0.2F * alpha)
									.Mix(Color.White, 0.33F) :
						Color.White * 0.33F * alpha;
					Rectangle bounds = new Rectangle(x + 2, y + 2, Width - 4, Height - 4);
					// By default the overlay equals the bounds, so the intersections below cover
					// the whole item. When a bulk-sell button is hovered, the overlay shrinks to
					// that button's rectangle so only the button is highlighted.
					Rectangle overlay = new Rectangle(x + 2, y + 2, Width - 4, Height - 4);
					if(stackButtons != null) {
						foreach(ButtonWidget button in stackButtons) {
							if(button.IsMouseOver) {
								overlay = new Rectangle(x + 2 + button.X, y + 2 + button.Y, button.Width, button.Height);
								break;
							}
						}
					}

					// An item that is not common always gets a background, while a common item is
					// shaded only while hovered and enabled.
					if(item.RarityCategory != Items.ItemRarity.Common) {
						Color bgColor = Items.Rarity.GetColor(item.RarityCategory) * 0.2F * alpha;
						if(IsMouseOver && IsEnabled) {
							bgColor = fgColor;
						}
						Items.IEquippable eqp = (item as Items.IEquippable);
						if(eqp != null && eqp.IsCursed(true)) {
							// A cursed item is split into halves; with Height 48 the split is 22,
							// so the top 22 rows take the rarity colour and the bottom 22 take the
							// cursed colour.
							int split = (Height - 4) / 2;
							Rectangle bounds2 = new Rectangle(x + 2, y + 2, Width - 4, split);
							Rectangle bounds3 = new Rectangle(x + 2, y + 2 + split, Width - 4, Height - 4 - split);
							
							batch.Draw(tex, Rectangle.Intersect(bounds2, overlay), bgColor);
							
							Color bgColor3 = Engine.Colors.CursedColor * 0.2F * alpha;
							if(IsMouseOver && IsEnabled) {
								bgColor3 = bgColor3.Mix(Color.White, 0.33F);
							}
							batch.Draw(tex, Rectangle.Intersect(bounds3, overlay), bgColor3);
						} else {
							batch.Draw(tex, Rectangle.Intersect(bounds, overlay), bgColor);
						}
					} else if(IsMouseOver && IsEnabled) {
						batch.Draw(tex, Rectangle.Intersect(bounds, overlay), fgColor);
					}
				}
			}

			base.Render(batch, x, y);

			if(item != null) {
				// The batch is ended and begun again in Immediate mode so the icon can be drawn
				// with the palette effect. The item's Alpha is scaled for this draw and then
				// restored so the change does not build up across frames.
				batch.End();
				float alpha2 = item.Alpha;
				item.Alpha *= alpha;
				batch.Begin(SpriteSortMode.Immediate, item.Palettized ? paletteEffect : null);
				item.RenderInventory(batch, CenterOptions.Center, new Rectangle(x, y, Height, Height));
				item.Alpha = alpha2;
			}
		}

		protected override void Disabled() {
			base.Disabled();
			UpdateCostLabel();
		}
		protected override void Enabled() {
			base.Enabled();
			UpdateCostLabel();
		}

		private void UpdateCostLabel() {
			// The text is an optional colour code when disabled, a leading glyph, then the cost or
			// "???" when the cost is negative, then a colour reset.
			valueLabel.Text =
				(IsEnabled ? "" : (string) ControlCode.FromColor(Engine.Colors.DecreasedAttribute)) +
				'\uE000' +
				(Cost >= 0 ? Cost.ToStringInvariant(true) : "???") +
				(IsEnabled ? "" : (string) ControlCode.FromColor(null));
		}
		/// <summary>
		/// Only equippable items get info glyphs. Each flag is set by comparing bonuses both ways
		/// between the shop item and the items equipped in its slot, and both glyphs can appear
		/// together.
		/// </summary>
		private void UpdateInfoLabel() {
			infoLabel.Text = "";
			if(Item != null) {
				Items.IEquippable eq = (Item as Items.IEquippable);
				if(eq != null) {
					bool contains = false;
					bool missing = false;
					Items.IItem[] currentEquipment = Engine.Player.Equipment.GetEquipmentOfType(eq.EquipmentSlot, true).ToArray();
					if(currentEquipment.Length > 0) {
						foreach(Items.IItem item in currentEquipment) {
							// A null entry counts as an empty slot and sets missing.
							if(item == null) {
								missing = true;
								continue;
							} else {
								Items.IEquippable oeq = (item as Items.IEquippable);
								if(oeq != null) {
									foreach(Items.IEquipmentBonus bonus in oeq.Bonuses) {
										int ord = bonus.CompareTo(Item);
										if(ord > 0) {
											contains = true;
										} else if(ord < 0) {
											missing = true;
										}
									}
								}
							}
						}
						// Nulls are filtered out before the shop item's own bonuses are compared
						// against the equipped set.
						Items.IItem[] currentItems = currentEquipment.Where(i => i != null).ToArray();
						foreach(Items.IEquipmentBonus bonus in eq.Bonuses) {
							int ord = bonus.CompareTo(currentItems);
							if(ord > 0) {
								missing = true;
							} else if(ord < 0) {
								contains = true;
							}
						}
					} else {
						// Having nothing equipped of this type sets missing.
						missing = true;
					}

					if(missing) {
						infoLabel.Text +=
							Items.Equippable.ColorFromComparison(1) +
							'\uE001' +
							(string) ControlCode.FromColor(null);
					}
					if(contains) {
						infoLabel.Text +=
							Items.Equippable.ColorFromComparison(-1) +
							'\uE002' +
							(string) ControlCode.FromColor(null);
					}
					// The unidentified and cursed glyphs are added after the comparison glyphs, in
					// that order.
					if(eq.IsUnidentified(true))
						infoLabel.Text += '\uE003';
					if(eq.IsCursed(true))
						infoLabel.Text += '\uE004';
				}
			}
		}

		public Items.IItem Item {
			get { return item; }
			// This setter is the only caller of UpdateInfoLabel, so the comparison glyphs are
			// recomputed only when Item is assigned. A null item gives an empty name.
			set {
				item = value;
				nameLabel.Text = (item != null ?
				                  (string) ControlCode.FromColor(Items.Rarity.GetColor(item.RarityCategory)) +
				                  item.DisplayName + (string) ControlCode.FromColor(null) :
				                  "");
				UpdateCostLabel();
				UpdateInfoLabel();
			}
		}
		/// <summary>
		/// The cost of the item. If negative, the cost is shown as unknown.
		/// </summary>
		public int Cost {
			// Only the constructor sets the cost; no setter exists.
			get { return cost; }
		}
	}
}
