/*
 * Shows a yes/no prompt: a text label above two equal-size buttons, with the panel sized to fit
 * whichever is wider. Clicking Yes raises OnAccept and clicking No raises OnCancel, each passing
 * the prompt itself as the source. Accept and Cancel raise the same events from code, with no
 * click needed.
 */
using Microsoft.Xna.Framework;
using Galsavel.Framework.Xna.GUI;
using Galsavel.Framework.Xna.GUI.Widgets;

namespace MidBoss.GUI
{
	public class TeleportPrompt : MidBossWindow, IPrompt, IPortalPrompt
	{
		private ButtonWidget btnYes, btnNo;
		public event ClickEventHandler OnAccept, OnCancel;

		public TeleportPrompt(string prompt) : base(Color.Black, 0, 0, 1, 1, 0.66f)
		{
			Font = Engine.GUI.DefaultFont;
			FontSize = Font.DefaultSize;
			Padding pad = new Padding(8);
			SetPadding(pad);
			var pr = new Label(prompt, Font);
			AddChild(pr);
			btnYes = new ButtonWidget("Yes", Font, FontSize, 0, pr.Bottom + pad.Y / 2, 50, Font.GetLineSize(FontSize * 1.66f));
			btnYes.OnClick += btnYes_OnClick;
			AddChild(btnYes);
			btnNo = new ButtonWidget("No", Font, FontSize, 0, btnYes.Y, btnYes.Width, btnYes.Height);
			btnNo.OnClick += btnNo_OnClick;
			AddChild(btnNo);

			// The button row's width counts both buttons plus a pad.X / 2 gap, so the panel is
			// never narrower than the row even when the label is short.
			var w = Galsavel.Framework.Calc.Max(pr.Width, btnYes.Width + pad.X / 2 + btnNo.Width);
			SetHeight(btnYes.Bottom + pad.Y);
			SetWidth(w + pad.X);
			pr.SetX((w - pr.Width) / 2);
			// Yes ends pad.X / 4 left of centre and No starts pad.X / 4 right of it, which
			// reproduces the pad.X / 2 gap reserved in the width.
			btnYes.SetX((w / 2) - (pad.X / 4) - btnYes.Width);
			btnNo.SetX((w / 2) + (pad.X / 4));
		}

		void btnYes_OnClick(Widget source)
		{
			if (OnAccept != null) { OnAccept(this); }
		}
		void btnNo_OnClick(Widget source)
		{
			if (OnCancel != null) { OnCancel(this); }
		}

		public void Accept()
		{
			btnYes_OnClick(null);
		}

		public void Cancel()
		{
			btnNo_OnClick(null);
		}
	}
}
