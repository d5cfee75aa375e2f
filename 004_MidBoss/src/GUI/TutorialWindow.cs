/*
 * Builds a tutorial popup for a message: a centred title, a word-wrapped short description, a
 * close button and, only when the message has a long description, a More button that swaps in the
 * long text. Sizes are derived from the description labels, so the window grows to fit the text,
 * and expanding resizes it again and raises OnExpand. Closing marks the message seen.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Audio = Galsavel.Framework.Xna.Audio;
using Galsavel.Framework.Xna.GUI;
using Galsavel.Framework.Xna.GUI.Widgets;
using Galsavel.Framework.Xna;
using Galsavel;
using Galsavel.Framework;
using Galsavel.Framework.Xna.Input;
using Galsavel.Framework.Xna.Fonts;

namespace MidBoss.GUI {
	public class TutorialWindow : FrameWidget {
		public event TutorialWindowExpandHandler OnExpand;
		TutorialMessage message;
		Label title;
		Label shortDesc;
		Label longDesc;
		ButtonWidget expandButton;
		MenuButton closeButton;
		
		public TutorialWindow(TutorialMessage message, Font font) : base(Color.Black, 0, 0, 10, 10, 0.85f) {
			this.message = message;
			this.Font = font;
			this.FontSize = Font.DefaultSize;

			this.title = new Label(message.Title, Font, FontSize, 10, 10, 10, 10, Padding.Zero, false, true, false, true, false);
			title.EnforceClipping = false;
			title.ClickThrough = true;
			// The width is fixed at 400 with wrapping, and the height is then shrunk to the
			// wrapped text so later layout can rely on Bottom.
			this.shortDesc = new Label(message.ShortDesc, Font, FontSize, 10, title.Bottom, 400, 150, Padding.Zero, false, false, false, false, false);
			shortDesc.WordWrap = true;
			shortDesc.SetHeight(shortDesc.TextSize.Y);
			shortDesc.EnforceClipping = false;
			shortDesc.ClickThrough = true;
			var str = message.LongDesc;
			if(!str.IsNullOrEmpty()) {
				// Placed where shortDesc sits and kept hidden until the window is expanded.
				this.longDesc = new Label(message.LongDesc, Font, FontSize, 10, title.Bottom, 400, 150, Padding.Zero, false, false, false, false, false);
				longDesc.WordWrap = true;
				longDesc.SetHeight(longDesc.TextSize.Y);
				longDesc.EnforceClipping = false;
				longDesc.ClickThrough = true;
				longDesc.Hide();
			}

			SetWidth(shortDesc.Width + 30);
			title.SetPosition((Width - title.Width) / 2, 10);

			closeButton = new MenuButton("X", Font, FontSize, 0, 7, null, null, true, false);
			closeButton.EnforceClipping = false;
			closeButton.SetX(Width - 7 - closeButton.Width);
			closeButton.OnClick += closeButton_OnClick;
			if(!str.IsNullOrEmpty()) {
				// The button is 1.5 times the text width and line height, centred 8 pixels below
				// the short text; the window ends 10 pixels below its lowest element.
				expandButton = new ButtonWidget("More", Font, 0, 0, (Font.CalcWidth("More", Font.DefaultSize) * 1.5).Round(), (Font.GetLineSize(false, false) * 1.5).Round());
				expandButton.OnClick += expandButton_OnClick;
				expandButton.SetPosition((Width - expandButton.Width) / 2, shortDesc.Bottom + 8);
				SetHeight(expandButton.Bottom + 10);
			} else {
				SetHeight(shortDesc.Bottom + 10);
			}

			AddChild(title);
			AddChild(shortDesc);
			// longDesc and expandButton are created together, so checking one covers both.
			if(expandButton != null) {
				AddChild(longDesc);
				AddChild(expandButton);
			}
			AddChild(closeButton);
		}
		
		void expandButton_OnClick(Widget source) {
			expandButton.Hide();
			shortDesc.Hide();
			longDesc.Show();
			// The width may change here, so the close button and title are re-aligned to the new
			// right edge and centre after resizing.
			SetSize(longDesc.Width + 30, longDesc.Bottom + 10);
			closeButton.SetX(Width - 7 - closeButton.Width);
			title.SetPosition((Width - title.Width) / 2, 10);
			if(OnExpand != null)
				OnExpand(this);
		}

		void closeButton_OnClick(Widget source) {
			message.Seen();
			Close();
		}

		public TutorialMessage Message {
			get {
				return message;
			}
		}
	}
}
