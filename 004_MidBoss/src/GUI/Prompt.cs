using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Galsavel.Framework;
using Galsavel.Framework.Xna;
using Galsavel.Framework.Xna.Fonts;
using Galsavel.Framework.Xna.GUI;
using Galsavel.Framework.Xna.GUI.Widgets;

namespace MidBoss.GUI {
	/// <summary>
	/// An all-in-one choice prompt with "OK" and "Cancel" buttons.
	/// </summary>
	/// <remarks>The purpose of this class (as opposed to using GuiManager.ShowDialog) is to show a prompt during the
	/// same frame.</remarks>
	public class SimplePrompt : MidBossWindow, IPrompt {
		private ButtonWidget okButton,
							 cancelButton;

		public event ClickEventHandler OnAccept,
									   OnCancel;
		
		/// <summary>
		/// The window starts at 1x1; its size is set below once the children are measured.
		/// </summary>
		public SimplePrompt(string text, string acceptText = "OK", string cancelText = "Cancel") :
		base(Microsoft.Xna.Framework.Color.Black, 0, 0, 1, 1, 0.9F) {
			Font = Engine.GUI.DefaultFont;
			FontSize = Font.DefaultSize;
			AlwaysOnTop = true;
			Padding pad = new Padding(8);
			SetPadding(pad);

			// Calculate control sizes
			// Text size
			Microsoft.Xna.Framework.Point textSize = Font.CalcDimensions(text, FontSize, false, false,
			                                                             Engine.GUI.MaxToolTipWidth);
			// OK
			int okWidth = Font.CalcWidth(acceptText, Font.DefaultSize, false, false, 0);
			// Cancel
			int cancelWidth = Font.CalcWidth(cancelText ?? "", Font.DefaultSize, false, false, 0);
			// Compute actual control size
			int buttonWidth = Calc.Max(80, okWidth + 20, cancelWidth + 20);

			Label label = new Label(text, Font, FontSize, 0, 0, textSize.X, textSize.Y, Padding.Zero,
			                        false, false, false, false, false);
			label.WordWrap = true;
			label.EnforceClipping = false;
			AddChild(label);

			okButton = new ButtonWidget(acceptText, Font, FontSize, 0, label.Bottom + 12, buttonWidth,
			                              Font.GetLineSize(FontSize * 1.66F), true);
			AddChild(okButton);

			// A null cancelText gives a single-button prompt and leaves cancelButton null.
			if(cancelText != null) {
				cancelButton = new ButtonWidget(cancelText, Font, FontSize, 0, okButton.Y, buttonWidth,
				                                           	 Font.GetLineSize(FontSize * 1.66F), true);
				AddChild(cancelButton);

				// Set size
				SetWidth(Calc.Max(label.Width, okButton.Width + cancelButton.Width + 16) + (Width - ClientWidth));
				// Width - ClientWidth is the frame and padding overhead, so the client area fits
				// the content. This must run before the SetX calls, which read ClientWidth.
				SetHeight(okButton.Bottom + (Height - ClientHeight));

				// Set controls' positions (relative to parent, so don't use SetPosition!)
				okButton.SetX((ClientWidth - (okButton.Width + cancelButton.Width + 16)) / 2);
				// The 16-pixel gap matches the one added into the width above.
				cancelButton.SetX(okButton.Right + 16);

				// Set own position
				SetPosition((Engine.GUI.Viewport.Width - Width) / 2, (Engine.GUI.Viewport.Height - Height) / 2);

				// Register button events
				okButton.OnClick += okButton_OnClick;
				cancelButton.OnClick += cancelButton_OnClick;
			} else {
				// Resize
				SetWidth(Calc.Max(label.Width, okButton.Width) + (Width - ClientWidth));
				SetHeight(okButton.Bottom + (Height - ClientHeight));

				// Position
				okButton.SetX((ClientWidth - okButton.Width) / 2);
				SetPosition((Engine.GUI.Viewport.Width - Width) / 2, (Engine.GUI.Viewport.Height - Height) / 2);

				// Register button events
				okButton.OnClick += okButton_OnClick;
			}
		}

		private void okButton_OnClick(Widget source) {
			// Listeners run before the window is removed.
			if(OnAccept != null) OnAccept(this);
			GuiManager.Remove(this, true);
		}
		private void cancelButton_OnClick(Widget source) {
			if(OnCancel != null) OnCancel(this);
			GuiManager.Remove(this, true);
		}

		/// <summary>
		/// Activates the accept button and hides the window.
		/// </summary>
		public void Accept() {
			okButton_OnClick(null);
		}
		/// <summary>
		/// Activates the cancel button and hides the window.
		/// </summary>
		public void Cancel() {
			// This works without a cancel button too: OnCancel still fires and the window is
			// removed.
			cancelButton_OnClick(null);
		}

		protected override void Shown(ref bool cancel) {
			base.Shown(ref cancel);
			// Replaces the viewport-centred position set in the constructor.
			Center();
		}
		public void Center() {
			// Dividing by 4 puts the window above centre: a screen height of 600 and a window
			// height of 200 give Y = 100.
			SetPosition((Engine.GUI.ScreenWidth - Width) / 2, (Engine.GUI.ScreenHeight - Height) / 4);
		}
	}
}
