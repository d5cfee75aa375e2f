/*
 * Static pop-up announcing a new version. Show builds a word-wrapped label inside a small dark
 * window with a close button. Update pins the window to the bottom-right of the viewport and
 * re-adds it to the GUI if it has been removed.
 */
using Galsavel.Framework.Networking;
using Galsavel.Framework.Xna.GUI;
using Galsavel.Framework.Xna.GUI.Widgets;
using Microsoft.Xna.Framework;

namespace MidBoss.GUI
{
	public static class UpdateWindow
	{
		const string text = "A new version ({0}) is available now, click to download!";

		static FrameWidget window;
		static GUIManager gui;

		public static void Show(GUIManager gui, VersionInfo newVersion)
		{
			UpdateWindow.gui = gui;
			var lbl = new Label(string.Format(text, newVersion.ToString()), gui.DefaultFont, 0, 0, 180, 150, false, false, false, false);
			lbl.WordWrap = true;
			lbl.TextPadding = Padding.Zero;
			// The label height is set to the wrapped text height, and the window is sized from it
			// (label plus 30 wide, plus 20 tall). Placing the label at 10, 10 then leaves a
			// 10-pixel margin.
			lbl.SetHeight(lbl.TextSize.Y);
			lbl.EnforceClipping = false;
			lbl.ClickThrough = true;

			window = new MidBossWindow("UpdateWindow", Color.Black, 0, 0, lbl.Width + 30, lbl.Height + 20, 0.85f);
			window.SetPadding(0);
			lbl.SetPosition(10, 10);
			window.AddChild(lbl);

			var closeButton = new MenuButton("X", gui.DefaultFont, gui.DefaultFont.DefaultSize, 0, 7);
			closeButton.EnforceClipping = false;
			// Right-aligned with a 7-pixel inset: a window 210 wide and a button 20 wide put the
			// button at x 183.
			closeButton.SetX(window.Width - 7 - closeButton.Width);
			closeButton.OnClick += closeButton_OnClick;
			window.AddChild(closeButton);
			window.OnClick += window_OnClick;

			gui.Add(window);
		}

		static void window_OnClick(Widget source)
		{
			// Clicking anywhere on the window opens the download page with the paid flag sent as 1
			// or 0, then hides the window.
			System.Diagnostics.Process.Start("http://www.game-updates.example/update.aspx?paid=" + (Engine.Paid ? 1 : 0));
			window.Hide();
		}

		static void closeButton_OnClick(Widget source)
		{
			window.Hide();
		}

		public static void Update()
		{
			// Before Show runs, window is null and Update does nothing; gui is assigned in Show,
			// so it is always set once window exists.
			if (window != null)
			{
				window.SetPosition(gui.Viewport.Width - window.Width, gui.Viewport.Height - window.Height);

				// Whenever the window's name is missing from gui.Child, the window is added again,
				// so a removal is undone on the next Update.
				if (!gui.Child.ContainsKey(window.Name))
				{
					gui.Add(window);
				}
			}
		}
	}
}
