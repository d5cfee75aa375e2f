/*
 * Builds a centered window where the player picks new game+ options and reports the choices to
 * whoever subscribes. The constructor stacks label-and-control rows vertically, each starting at
 * the previous row's bottom. It then widens every row to the widest one, pushes each control to
 * its row's right edge, sizes the window to fit and centers it in the viewport. OK raises
 * OnConfirm with the current control states, and Cancel raises OnCancel; both then close the
 * window, and Accept and Cancel reuse those same handlers.
 */
using System;
using MidBoss.GUI;
using Galsavel.Framework;
using Galsavel.Framework.Xna;
using Galsavel.Framework.Xna.GUI;
using Galsavel.Framework.Xna.GUI.Widgets;
using Microsoft.Xna.Framework;

namespace MidBoss.GUI
{
	/// <summary>
	/// The argument order matters: okButton_OnClick passes items, forms, rounded boost, randomize
	/// seed, then reset lives.
	/// </summary>
	public delegate void NewGamePlusConfirm(bool keepItems, bool keepForms, int boost, bool randomizeSeed, bool resetLives);

	public class NewGamePlusDialog : MidBossWindow, IPrompt
	{
		public event NewGamePlusConfirm OnConfirm;
		public event Action OnCancel;
		CheckMark chkItems;
		CheckMark chkForms;
		/// <summary>
		/// Stays null when the reset-lives row is not built, so every use checks for null first.
		/// </summary>
		CheckMark chkResetLives;
		CheckMark chkRandomizeSeed;
		Slider sldBoost;

		public NewGamePlusDialog(ContentManagerEx content, GameSettings settings, int currentLives) : base(Color.Black, 0, 0, 1, 1, 0.9f)
		{
			this.Font = Engine.GUI.DefaultFont;
			this.FontSize = this.Font.DefaultSize;

			var pad = 8;
			this.SetPadding(pad);

			var txt = "Please pick your new game+ options:";
			// Width is capped at MaxToolTipWidth, so a long heading wraps instead of stretching
			// the window.
			var size = Font.CalcDimensions(txt, FontSize, false, false, Engine.GUI.MaxToolTipWidth);
			var lblHeading = new Label(txt, Font, FontSize, 0, 0, size.X, size.Y, false, false, false) { WordWrap = true, TextAlign = TextAlign.Center, EnforceClipping = false };
			AddChild(lblHeading);

			var wLabels = new Widget(0, lblHeading.Bottom + 5, 1, 1) { EnforceClipping = false };
			var lblLabels = new Label("Keep items and upgrades ", Font) { EnforceClipping = false };
			// Horizontal text padding is cleared so that Right sits at the end of the text, and
			// the check mark goes 8 pixels past it.
			lblLabels.TextPadding = new Padding(0, lblLabels.TextPadding.Y);
			chkItems = new CheckMark(lblLabels.Right + 8, 0, content.LoadTexture("widgets/checkoff"), content.LoadTexture("widgets/checkon"), true);
			wLabels.AddChild(lblLabels);
			wLabels.AddChild(chkItems);
			// Clicking the label toggles the box too, so the whole row acts as one control.
			lblLabels.OnClick += (Widget w) => { chkItems.Checked = !chkItems.Checked; };
			// The row ends at the check mark's right edge and is as tall as its taller child.
			wLabels.SetSize(chkItems.Right, Math.Max(lblLabels.Bottom, chkItems.Bottom));
			AddChild(wLabels);

			var wKeepForms = new Widget(0, wLabels.Bottom, 1, 1) { EnforceClipping = false };
			var lblKeepForms = new Label("Keep forms and abilities ", Font) { EnforceClipping = false };
			lblKeepForms.TextPadding = new Padding(0, lblKeepForms.TextPadding.Y);
			chkForms = new CheckMark(lblKeepForms.Right + 8, 0, content.LoadTexture("widgets/checkoff"), content.LoadTexture("widgets/checkon"), true);
			wKeepForms.AddChild(lblKeepForms);
			wKeepForms.AddChild(chkForms);
			lblKeepForms.OnClick += (w) => { chkForms.Checked = !chkForms.Checked; };
			wKeepForms.SetSize(chkForms.Right, Math.Max(lblKeepForms.Bottom, chkForms.Bottom));
			AddChild(wKeepForms);


			var wRandomSeed = new Widget(0, wKeepForms.Bottom, 1, 1) { EnforceClipping = false };
			var lblRandomSeed = new Label("Randomize seed ", Font) { EnforceClipping = false };
			lblRandomSeed.TextPadding = new Padding(0, lblRandomSeed.TextPadding.Y);
			chkRandomizeSeed = new CheckMark(lblRandomSeed.Right + 8, 0, content.LoadTexture("widgets/checkoff"), content.LoadTexture("widgets/checkon"), false);
			wRandomSeed.AddChild(lblRandomSeed);
			wRandomSeed.AddChild(chkRandomizeSeed);
			lblRandomSeed.OnClick += (w) => { chkRandomizeSeed.Checked = !chkRandomizeSeed.Checked; };
			wRandomSeed.SetSize(chkRandomizeSeed.Right, Math.Max(lblRandomSeed.Bottom, chkRandomizeSeed.Bottom));
			AddChild(wRandomSeed);

			Widget wResetLives = null;
			// This row appears only when respawning is allowed, the life count is non-negative and
			// it differs from the standard count; if lives already equal the standard, there is
			// nothing to reset.
			if (settings.CanRespawn && currentLives >= 0 && currentLives != GameSettings.Standard.Lives)
			{
				wResetLives = new Widget(0, wRandomSeed.Bottom, 1, 1) { EnforceClipping = false };
				var lblResetLives = new Label(string.Format("Reset lives, currently {0}", currentLives), Font) { EnforceClipping = false };
				lblResetLives.TextPadding = new Padding(0, lblResetLives.TextPadding.Y);
				chkResetLives = new CheckMark(lblResetLives.Right + 8, 0, content.LoadTexture("widgets/checkoff"), content.LoadTexture("widgets/checkon"), false);
				wResetLives.AddChild(lblResetLives);
				wResetLives.AddChild(chkResetLives);
				lblResetLives.OnClick += (w) => { chkResetLives.Checked = !chkResetLives.Checked; };
				wResetLives.SetSize(chkResetLives.Right, Math.Max(lblResetLives.Bottom, chkResetLives.Bottom));
				AddChild(wResetLives);
			}


			// The boost row starts below the reset-lives row when it exists, otherwise below the
			// randomize-seed row.
			var wBoost = new Widget(0, (wResetLives ?? wRandomSeed).Bottom, 1, 1) { EnforceClipping = false };
			var lblBoost = new Label("Hazard boost ", Font) { EnforceClipping = false };
			lblBoost.TextPadding = new Padding(0, lblBoost.TextPadding.Y);
			sldBoost = new Slider(Font, content.LoadTexture("widgets/sliderempty"), content.LoadTexture("widgets/sliderfull"), lblBoost.Right + 8, 0, 100, 0, 100, 0, false);
			sldBoost.Label.Text = "+0";
			// The label shows the rounded value with a leading plus, matching the rounded value
			// that OK reports.
			sldBoost.OnValueChanged += (source, newVal) => {  sldBoost.Label.Text = "+" + Calc.Round(newVal).ToStringInvariant(); };
			wBoost.AddChild(lblBoost);
			wBoost.AddChild(sldBoost);
			wBoost.SetSize(sldBoost.Right, Math.Max(lblBoost.Bottom, sldBoost.Bottom));
			AddChild(wBoost);
			lblBoost.ToolTip.Text = sldBoost.ToolTip.Text = "Makes monsters harder, items more powerful, and yarn more plentiful. A boost of +20 should equal about a single playthrough.";
			lblBoost.ToolTipEnabled = sldBoost.ToolTipEnabled = true;
			lblBoost.ToolTip.Opacity = sldBoost.ToolTip.Opacity = Engine.ToolTipOpacity;
			lblBoost.ToolTip.Color = sldBoost.ToolTip.Color = Engine.Colors.ToolTipBackground;

			// An absent reset-lives row counts as width 0, so it never drives the shared width.
			var newWidth = Calc.Max(wLabels.Width, wKeepForms.Width, wBoost.Width, wRandomSeed.Width, wResetLives != null ? wResetLives.Width : 0);
			wLabels.SetWidth(newWidth);
			wKeepForms.SetWidth(newWidth);
			wRandomSeed.SetWidth(newWidth);
			if (wResetLives != null)
				wResetLives.SetWidth(newWidth);
			wBoost.SetWidth(newWidth);
			// Each row now has the shared width, so placing each control at width minus its own
			// width lines the controls up in one right-hand column.
			chkItems.SetX(wLabels.Width - chkItems.Width);
			chkForms.SetX(wKeepForms.Width - chkForms.Width);
			chkRandomizeSeed.SetX(wRandomSeed.Width - chkRandomizeSeed.Width);
			if (wResetLives != null)
				chkResetLives.SetX(wResetLives.Width - chkResetLives.Width);
			sldBoost.SetX(wBoost.Width - sldBoost.Width);

			var okButton = new ButtonWidget("OK", Font, FontSize, 0, wBoost.Bottom + 12, 80, (int)Font.GetLineSize(FontSize * 1.66f));
			var cancelButton = new ButtonWidget("Cancel", Font, FontSize, 0, okButton.Y, 80, (int)Font.GetLineSize(FontSize * 1.66f));
			AddChild(okButton);
			AddChild(cancelButton);

			// Height minus ClientHeight is the window's frame and padding overhead; adding it
			// makes the client area end exactly at the OK button's bottom.
			SetHeight(okButton.Bottom + (Height - ClientHeight));
			// The window is at least as wide as the heading, the rows and both buttons plus their
			// 16-pixel gap.
			SetWidth(Calc.Max(lblHeading.Width, newWidth, okButton.Width + cancelButton.Width + 16) + (Width - ClientWidth));
			// This centers the button pair; for example, ClientWidth 300 with two 80-wide buttons
			// gives (300 - 176) / 2 = 62, and Cancel then sits at 62 + 80 + 16 = 158.
			okButton.SetX((ClientWidth - (okButton.Width + cancelButton.Width + 16)) / 2);
			cancelButton.SetX(okButton.Right + 16);
			lblHeading.SetX((ClientWidth - lblHeading.Width) / 2);
			// All rows already share newWidth, so this offset centers the block of rows as a
			// whole.
			var xx = (ClientWidth - Calc.Max(wLabels.Width, wKeepForms.Width, wBoost.Width)) / 2;
			wLabels.SetX(xx);
			wKeepForms.SetX(xx);
			wRandomSeed.SetX(xx);
			if (wResetLives != null)
				wResetLives.SetX(xx);
			wBoost.SetX(xx);

			SetPosition((Engine.GUI.Viewport.Width - this.Width) / 2, (Engine.GUI.Viewport.Height - this.Height) / 2);

			// Handlers are attached only after layout, once the window is fully built.
			okButton.OnClick += okButton_OnClick;
			cancelButton.OnClick += cancelButton_OnClick;
		}

		void cancelButton_OnClick(Widget source)
		{
			if (OnCancel != null)
				OnCancel();
			// The cancel event fires before the window closes.
			Close();
		}

		void okButton_OnClick(Widget source)
		{
			if (OnConfirm != null)
				OnConfirm(chkItems.Checked, chkForms.Checked, Calc.Round(sldBoost.Value), chkRandomizeSeed.Checked, chkResetLives != null ? chkResetLives.Checked : false);
			Close();
		}

		/// <summary>
		/// Accept and Cancel let code outside the dialog trigger the same paths as the buttons,
		/// with the dialog itself as the source.
		/// </summary>
		public void Accept()
		{
			okButton_OnClick(this);
		}

		public void Cancel()
		{
			cancelButton_OnClick(this);
		}
	}

}
