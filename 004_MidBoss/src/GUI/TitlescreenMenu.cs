/*
 * Builds the title screen's vertical stack of menu buttons, starting hidden. Each button is placed
 * below the previous one, and an Events button is added only when special events exist. The widget
 * is then sized to its buttons, and every child is right-aligned.
 */
using System.Linq;

using Galsavel.Framework.Xna;
using Galsavel.Framework.Xna.Fonts;
using Galsavel.Framework.Xna.GUI;
using Galsavel.Framework.Xna.GUI.Widgets;

using Microsoft.Xna.Framework;
using Galsavel.Framework;

namespace MidBoss.GUI {
	public class TitlescreenMenu : Widget {
		public MenuButton NewGame { get; set; }
		public MenuButton Continue { get; set; }
		public MenuButton Statistics { get; set; }
		public MenuButton DeathCards { get; set; }
		public MenuButton Options { get; set; }
		public MenuButton Events { get; set; }
		public MenuButton Credits { get; set; }
		public MenuButton Quit { get; set; }
		
		/// <summary>
		/// The 1x1 rectangle is a placeholder that SetSize replaces once all buttons exist.
		/// </summary>
		public TitlescreenMenu(int x, int y, Font font) : base(new Rectangle(x, y, 1, 1)) {
			this.Hide();
			this.EnforceClipping = false;
			
			var w = new MenuButton("New Game", font, font.DefaultSize);
			this.AddChild(w);
			this.NewGame = w;
			
			// Each Y is the previous button's Y plus 0.9 of its height, so rows overlap slightly;
			// at Y 0 with height 40, the next lands at 36.
			w = new MenuButton(Text: "Continue", Font: font, Size: font.DefaultSize, Y: Calc.Round(w.Y + w.Height * 0.9f));
			this.AddChild(w);
			this.Continue = w;
			
			w = new MenuButton(Text: "Statistics", Font: font, Size: font.DefaultSize * 0.7f, Y: Calc.Round(w.Y + w.Height * 1));
			this.AddChild(w);
			this.Statistics = w;
			
			w = new MenuButton(Text: "Death Cards", Font: font, Size: font.DefaultSize * 0.7f, Y: Calc.Round(w.Y + w.Height * 0.9f));
			this.AddChild(w);
			this.DeathCards = w;
			
			w = new MenuButton(Text: "Options", Font: font, Size: font.DefaultSize * 0.7f, Y: Calc.Round(w.Y + w.Height * 0.9f));
			this.AddChild(w);
			this.Options = w;
			
			w = new MenuButton(Text: "Credits", Font: font, Size: font.DefaultSize * 0.7f, Y: Calc.Round(w.Y + w.Height * 0.9f));
			this.AddChild(w);
			this.Credits = w;
			
			// With no special events, Events stays null and Quit follows Credits directly.
			if (MidBoss.Events.SpecialEvent.Events.Count > 0) {
				w = new MenuButton(Text: "Events", Font: font, Size: font.DefaultSize * 0.7f, Y: Calc.Round(w.Y + w.Height * 1));
				this.AddChild(w);
				this.Events = w;
			}
			
			w = new MenuButton(Text: "Quit", Font: font, Size: font.DefaultSize * 0.7f, Y: Calc.Round(w.Y + w.Height * 0.9f));
			this.AddChild(w);
			this.Quit = w;

			// The width is the widest child, and the height ends at Quit's bottom edge, since Quit
			// is always added last.
			this.SetSize(Calc.Max(this.children.Select((c) => { return c.Width; }).ToArray()), w.Y + w.Height);
			
			foreach (var child in this.Children) {
				if (child is MenuButton) {
					var mb = (MenuButton)child;
					// For width 100 and MinScale 0.8, width_dif is 20, so X becomes Width - 100 +
					// 10.
					int width_dif = child.Width - Calc.Round(child.Width * mb.MinScale);
					child.SetX(this.Width - child.Width + width_dif/2);
					mb.ClickSound = Resources.GetSound("sound_ui_click");
					continue;
				}
				child.SetX(this.Width - child.Width);
			}
		}
	}
}
