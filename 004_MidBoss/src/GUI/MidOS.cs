/*
 * Emulates a small text-mode operating system inside a widget: a boot screen, a shortcut menu, a
 * command prompt with a few commands, and a scrolling text viewer. Almost every public or
 * input-driven method only queues closures on a shared command buffer. Render runs them in order
 * until a queued Sleep sets a positive sleep time, which pauses the queue until Render has counted
 * that time down. Written characters land in a grid of char rows, and each row is mirrored by a
 * SpriteString that Render reveals row by row. Keyboard edges found in Update go to KeyDown, which
 * dispatches by the current mode flags (welcoming, shortcutMenu, showingTxt, moreActive,
 * prompting).
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Galsavel.Framework;
using Galsavel.Framework.Collections;
using Galsavel.Framework.Xna;
using Galsavel.Framework.Xna.GUI.Widgets;
using Galsavel.Framework.Xna.Input;
using static Galsavel.Framework.Xna.Timing;
using MidBoss.Convo;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using TextureFontLib;

namespace MidBoss.GUI
{
	/// <summary>
	/// Fixed-cell terminal: each cell is 8 by 16 pixels, so the widget size sets how many columns
	/// and rows the grid has.
	/// </summary>
	public class MidOS : FrameWidget
	{
		#region -- Constants --

		/// <summary>
		/// Set once by the static constructor, either from the readme file or from the text of the
		/// exception that reading it threw.
		/// </summary>
		private static readonly List<string> readmeLines;
		private static readonly List<string> godModeLines;
		
		/// <summary>
		/// Drawn line by line, centered, by Welcome.
		/// </summary>
		private static readonly List<string> welcomeScreen = new List<string> {
			"               MNN:.        .-                  ",
			"   o:          Mmymyoooo    oMo-                ",
			"   Mmdh/       :sNyhhoyhddh oMddh               ",
			"   hhdydNNNN::::sNNmdds+/+smmNyysMy:NNM         ",
			"    :omhyyyymmmysoosyyyy////+oyo/yhmodM         ",
			"   dddMmyys+yyys+//////+//////+////+/yM         ",
			"   hhd+//yyy////+s/:-////. -:/ .//::/sm:.       ",
			"    oMysoyyyo+/////. .:/.`  `. `./. .:/Mo       ",
			"    oMyyyyyyyo//-`/.  ``         ``  ``oyh      ",
			"   :. Mmyds//+s/.        `..`       ... +m:.    ",
			"   Mo MmyMmy////.       /smms/    ./mmm/:.Mo    ",
			"   MmdhhyMy-mmm/::      Ns--sN    +N--:N+ oyh   ",
			"   MNNyyyMo  .-hdm      Mo  oM    oM   Mo :yM   ",
			"   MmyyyyMy/ .//:.      Mo  oM    oM   Mo  oM   ",
			"   -sNyyyhmN `.yso .::::-ohho-    .:hhh-:::yM   ",
			"    /hdhyydNd/ ooo .---..`             ...:yM   ",
			"      oymysoMy/       /ymyooooooooooooomhy.sM   ",
			"       .-NhsohNh/     `.My:::::::::::::Ms.ms-   ",
			"          /ho+//.       ohNMmhooooyhMmh ``Mo    ",
			"            osy/:.       ./oooooooooo-  /yo-    ",
			"             .-ms/:.        .-:::---   :yM      ",
			"                /ho+/```      ooo   `:oh/       ",
			"                  osyyo/...      ./oyso         ",
			"                   .--smmmmhhhhhhms--.          "
		};

		#endregion

		#region -- Fields/Prop --

		/// <summary>
		/// One char array per text row, charWidth long; unwritten cells hold '\0' until GetLine
		/// turns them into spaces.
		/// </summary>
		private Buffer<char[]> screen = null;
		/// <summary>
		/// Parallel to screen: the sprite drawn for the row at the same index, or null if that row
		/// was never written.
		/// </summary>
		private Buffer<SpriteString> text = null;
		/// <summary>
		/// Number of text columns (widget width / 8), not a pixel width.
		/// </summary>
		private int charWidth = 0;
		/// <summary>
		/// Number of text rows (widget height / 16), also the capacity of both row buffers.
		/// </summary>
		private int charHeight = 0;
		private int textSpeed = 2000;
		private TextureFont font = null;
		/// <summary>
		/// Queue of deferred steps, run front to back by Render; appending here is how output and
		/// mode changes are ordered behind sleeps.
		/// </summary>
		private List<Action> commandBuffer = null;
		private string promptPrefix = null;
		/// <summary>
		/// Characters typed since the last prompt was issued; Confirm parses it.
		/// </summary>
		private StringBuilder command = null;
		private bool prompting = false;
		/// <summary>
		/// Text cursor in cells (X column, Y row from the top), used by Write, WriteLine padding
		/// and the blinking cursor.
		/// </summary>
		private Point textPos = new Point();
		private bool shortcutMenu = false;
		private int shortcutPos = 0;
		private KeyboardState lastState;
		private bool showingTxt = false;
		/// <summary>
		/// Index in txtLines of the first line shown by the text viewer.
		/// </summary>
		private int txtOffset = 0;
		private Color fontColor = Color.Gray.Mix(Color.White, 0.62f);
		private List<string> txtLines = null;
		/// <summary>
		/// Whether Escape from the viewer returns to the shortcut menu (true) or to a cleared
		/// prompt (false).
		/// </summary>
		private bool txtFromMenu = false;
		private bool moreActive = false;
		private List<string> moreLines = null;
		/// <summary>
		/// Index in moreLines of the next line the pager will print.
		/// </summary>
		private int moreOffset = 0;
		/// <summary>
		/// Remaining pause; Sleep adds to it, Render subtracts the frame time and clamps it at
		/// zero.
		/// </summary>
		private TimeSpan sleepTime = new TimeSpan();
		/// <summary>
		/// Frame time measured in Update and consumed in Render.
		/// </summary>
		private TimeSpan elapsed = new TimeSpan();
		private static readonly string DefaultPrompt = "A:\\>";
		private bool welcoming = false;

		public bool Sleeping { get { return sleepTime > TimeSpan.Zero; } }
		public bool Stopped { get; private set; }

		#endregion

		#region -- Construction --

		/// <summary>
		/// The god mode banner is built in code, and the readme is loaded once for all instances.
		/// </summary>
		static MidOS()
		{
			godModeLines = new List<string> {
				"",
				"                                 CHEATZ BY",
				"      __      __              .__                 __             __________",
				"     /  \\    /  \\_____ _______|  |   ____   ____ |  | __         \\____    /",
				"     \\   \\/\\/   /\\__  \\\\_  __ \\  |  /  _ \\_/ ___\\|  |/ /  ______   /     / ",
				"      \\        /  / __ \\|  | \\/  |_(  <_> )  \\___|    <  /_____/  /     /_ ",
				"       \\__/\\  /  (____  /__|  |____/\\____/ \\___  >__|_ \\         /_______ \\",
				"            \\/        \\/                       \\/     \\/                 \\/",
				"",
				"  In order to turn on god mode run MidBoss Classic with the -godmode argument",
				"",
				"                           mbclassc.exe -godmode"
			};
			try
			{
				// Path is relative to the working directory: Content/MBClassic/readme.txt.
				readmeLines = File.ReadAllLines(Path.Combine("Content", "MBClassic", "readme.txt")).ToList();
			}
			catch (Exception ex)
			{
				// A failed read does not stop the type from loading; the exception text is split
				// on any line break style and shown wherever the readme would be.
				readmeLines = ex.ToString().Split(new string[] { Environment.NewLine, "\n", "\r" }, StringSplitOptions.None).ToList();
			}
		}

		/// <summary>
		/// For example a 640 by 480 widget gives 80 columns and 30 rows.
		/// </summary>
		public MidOS(int width, int height)
			: base(Color.Black, 0, 0, width, height, 1.0f)
		{
			this.canFocus = true;
			this.font = Resources.GetFont("Fixedsys").GetFont(false, false);
			this.charWidth = width / 8;
			this.charHeight = height / 16;
			this.commandBuffer = new List<Action>();
			this.screen = new Buffer<char[]>(this.charHeight);
			this.text = new Buffer<SpriteString>(this.charHeight);
		}

		#endregion
		#region -- Methods --

		#region Boot Sequence

		/// <summary>
		/// The pause is queued rather than applied at once, so it starts only after every earlier
		/// queued step has run; a negative remainder is reset to zero before the new time is added.
		/// </summary>
		public void Sleep(int ms)
		{
			this.commandBuffer.Add(() =>
			{
				if (this.sleepTime < TimeSpan.Zero)
					this.sleepTime = TimeSpan.Zero;
				this.sleepTime += TimeSpan.FromTicks((long)(ms * TimeSpan.TicksPerMillisecond));
			});
		}

		/// <summary>
		/// Sequence: short pause, welcome art, 4.5 s pause (which Enter, Space or Escape can cut
		/// short while welcoming), clear, pause, then the shortcut menu.
		/// </summary>
		public void BootSequence()
		{
			this.Sleep(500);
			this.Welcome();
			this.Sleep(4500);
			this.commandBuffer.Add(() => {
				this.welcoming = false;
			});
			this.ClearScreen();
			this.Sleep(500);
			this.Shortcuts();
		}

		#endregion
		#region Shortcuts menu

		/// <summary>
		/// Lays out three header rows and two blank rows, so the four entries fall on rows 5 to 8;
		/// Render and the Nav methods draw the arrow at column 3 of row 5 + shortcutPos.
		/// </summary>
		public void Shortcuts()
		{
			this.ClearScreen();
			this.WriteLine(new string('=', this.charWidth), false);
			this.WriteLine("Mid OS shortcut menu", true);
			this.WriteLine(new string('=', this.charWidth), false);
			this.WriteLine("", false);
			this.WriteLine("", false);
			this.WriteLine("      mbclassc.exe", false);
			this.WriteLine("      readme.txt", false);
			this.WriteLine("      Command prompt", false);
			this.WriteLine("      Shut down", false);
			// Menu input is enabled only after the menu text has been queued, so keys are not
			// handled against a half-drawn menu.
			this.commandBuffer.Add(() =>
			{
				this.shortcutMenu = true;
			});
		}

		#endregion
		#region Command prompt

		/// <summary>
		/// The command builder is reset immediately, but typing is accepted only once the queued
		/// step sets prompting and prints the prefix at the cursor.
		/// </summary>
		public void Prompt()
		{
			this.promptPrefix = DefaultPrompt;
			this.commandBuffer.Add(() =>
			{
				this.prompting = true;
				this.Write(this.promptPrefix);
			});
			this.command = new StringBuilder();
		}

		#endregion
		#region -- Text Manipulation --

		/// <summary>
		/// welcoming is set immediately, not queued, so Enter or Escape can skip the boot pause as
		/// soon as this is called.
		/// </summary>
		public void Welcome()
		{
			this.welcoming = true;
			this.ClearScreen();
			this.WriteLine("", false);
			foreach (var line in welcomeScreen)
				this.WriteLine(line, true);
			this.WriteLine("", false);
			this.WriteLine("Mid OS version 1.0", true);
			this.WriteLine("Copyright (c) Boss Productions", true);
			this.WriteLine("All rights reserved", true);
		}

		/// <summary>
		/// Replaces '\0' cells with spaces and stores the converted array back in the buffer before
		/// trimming the trailing blanks for display.
		/// </summary>
		private string GetLine(int index)
		{
			var e = this.screen[index];
			if (e.Contains('\0'))
			{
				var sb = new StringBuilder(e.Length);
				for (int j = 0; j < e.Length; j++)
					sb.Append(e[j] == '\0' ? ' ' : e[j]);
				e = sb.ToString().ToCharArray();
				this.screen[index] = e;
			}
			return new string(e).TrimEnd();
		}

		public void Write(string str)
		{
			this.Write(str, this.textPos.X, this.textPos.Y, true);
		}
		/// <summary>
		/// Writes str into row y from column x, either now or as a queued step, and always moves
		/// the cursor past the text at call time.
		/// </summary>
		private void Write(string str, int x, int y, bool immediate)
		{
			if (str == null)
				return;
			// Rows are stored in reverse: row y lives at buffer index charHeight - y - 1, e.g.
			// with 30 rows row 0 is index 29 and row 29 is index 0.
			int i = this.charHeight - y - 1;

			// Fills an empty or short buffer with blank rows so the index above exists.
			while (this.screen.Count < this.charHeight)
			{
				this.screen.Add(new char[this.charWidth]);
				this.text.Add(null);
			}
			var characters = this.screen[i];

			// The row array is captured by reference; when the step runs it looks the row up again
			// because scrolling may have moved it, and does nothing if a ClearScreen has since
			// replaced the buffers.
			Action draw = () =>
			{
				if (!this.screen.Contains(characters))
					return;
				i = this.screen.IndexOf(characters);
				y = this.charHeight - i - 1;
				// Characters beyond the last column are dropped.
				for (int j = x; j < Math.Min(this.charWidth, x + str.Length); j++)
					characters[j] = str[j - x];
				if (this.text[i] == null)
				{
					// A new row sprite starts hidden at pixel y * 16; Render makes it visible once
					// the row before it has finished.
					this.text[i] = new SpriteString(this.font, this.GetLine(i), 0, y * 16, this.fontColor, 0, this.textSpeed, FontAlign.Left);
					this.text[i].Visible = false;
				}
				else
				{
					this.text[i].Text = this.GetLine(i);
				}
			};
			if (immediate)
				draw();
			else
				this.commandBuffer.Add(draw);
			// With str "dir" written at x 4 the cursor ends at column 7; reaching charWidth wraps
			// it in CursorTo.
			this.CursorTo(x + str.Length, y);
		}

		/// <summary>
		/// Wraps at most one row: any X at or past the last column moves the cursor to column 0 of
		/// the next row, whatever the overflow.
		/// </summary>
		private void CursorTo(int x, int y)
		{
			this.textPos = new Point(x, y);
			if (this.textPos.X >= this.charWidth)
			{
				this.textPos.Y++;
				this.textPos.X = 0;
			}
			this.ScrollToCursor();
		}
		/// <summary>
		/// Each step past the bottom adds a blank row and moves the sprites at buffer indices 1 and
		/// up one cell (16 px) higher, then pulls the cursor back up a row.
		/// </summary>
		private void ScrollToCursor()
		{
			while (this.textPos.Y >= this.charHeight)
			{
				this.screen.Add(new char[this.charWidth]);
				this.text.Add(null);
				for (int i = 1; i < this.text.Count; i++)
					if (this.text[i] != null)
						this.text[i].Y -= 16;
				this.textPos.Y--;
			}
		}

		/// <summary>
		/// A line is ended by padding it to the right edge, so the write reaches charWidth and
		/// CursorTo moves to the next row; a line already at or past the width is not padded and
		/// still wraps one row.
		/// </summary>
		public void WriteLine(string str, bool center = false)
		{
			int xOffset = this.textPos.X;
			if (center && str.Length < this.charWidth)
			{
				// Example: 80 columns and an 18-character string give 31 leading spaces.
				int off = (this.charWidth - str.Length) / 2;
				if (off > 0)
					str = new string(' ', off) + str;
			}
			// Padding is measured from the cursor column at call time, which is why ClearScreen
			// resets textPos immediately as well as in its queued step.
			if (xOffset + str.Length < this.charWidth)
				str += new string(' ', this.charWidth - (xOffset + str.Length));
			this.commandBuffer.Add(() =>
			{
				this.Write(str);
			});
		}

		/// <summary>
		/// Old rows are not erased; new empty buffers replace them, and pending draws for old rows
		/// find nothing and skip.
		/// </summary>
		public void ClearScreen()
		{
			this.textPos = Point.Zero;
			this.commandBuffer.Add(() =>
			{
				this.textPos = Point.Zero;
				this.screen = new Buffer<char[]>(this.charHeight);
				this.text = new Buffer<SpriteString>(this.charHeight);
			});
		}
				
		/// <summary>
		/// Called when the game ends: the OS reappears and, if it was at the prompt, starts a fresh
		/// one on a cleared screen.
		/// </summary>
		public void ExitedGame()
		{
			this.Show(false);
			if (this.prompting)
			{
				this.ClearScreen();
				this.Prompt();
			}
		}

		#endregion
		#region Commands

		/// <summary>
		/// The parent must be an MBClassicContainer; after a one-second pause it starts the game
		/// with the god mode flag and this widget hides itself.
		/// </summary>
		public void RunMidBossClassic(bool godMode = false)
		{
			this.Sleep(1000);
			this.commandBuffer.Add(() => {
				var parent = (this.Parent as MBClassicContainer);
				parent.Start(godMode);
				this.Hide(false);
			});
		}

		/// <summary>
		/// The mode it came from is turned off at once, so keys stop going to the menu or prompt
		/// while the viewer is queued.
		/// </summary>
		public void ShowTxt(List<string> txt, bool fromMenu = true)
		{
			this.txtLines = txt;
			this.txtFromMenu = fromMenu;
			if (fromMenu)
				this.shortcutMenu = false;
			else
				this.prompting = false;
			this.Sleep(250);
			this.commandBuffer.Add(() =>
			{
				this.showingTxt = true;
				this.txtOffset = 0;
				this.UpdateTxtScreen();
			});
		}
		#endregion

		#region Events

		/// <summary>
		/// Only printable ASCII reaches the command while prompting; '\0' is consumed without
		/// effect.
		/// </summary>
		protected override bool KeyPressed(char c)
		{
			if (c == '\0')
				return true;
			if (c.IsPrintableAscii() && this.prompting)
			{
				this.Write(c.ToStringInvariant());
				this.command.Append(c);
				return true;
			}
			return false;
		}

		/// <summary>
		/// Redraws the whole viewer: up to charHeight - 1 lines from txtOffset, then the key help
		/// centered on the last row.
		/// </summary>
		private void UpdateTxtScreen()
		{
			this.ClearScreen();
			int i;
			for (i = 0; i < this.charHeight - 1; i++)
			{
				int j = i + this.txtOffset;
				if (j >= this.txtLines.Count)
					break;
				this.WriteLine(this.txtLines[j]);
			}
			string instructions = "- Up/Down & PageUp/PageDown to scroll, Escape to quit -";
			var extra = this.charWidth - instructions.Length;
			// Example: 80 columns and the 56-character help text give 12 leading spaces.
			instructions = new string(' ', extra / 2) + instructions;
			// Written at the fixed bottom row rather than the cursor, so it stays in place however
			// many lines the file filled.
			this.commandBuffer.Add(() => {
				this.Write(instructions, 0, this.charHeight - 1, true);
			});
		}

		public void RunCommandPrompt()
		{
			this.shortcutMenu = false;
			this.Sleep(250);
			this.ClearScreen();
			this.WriteLine("To return to shortcuts menu, type 'shrtcuts'.");
			this.WriteLine("To shut down Mid OS, type 'shutdown'.");
			this.WriteLine("");
			this.Prompt();
		}

		/// <summary>
		/// Starts paging through lines; prompting is turned off so Enter goes to the pager instead
		/// of the command parser.
		/// </summary>
		private void More(List<string> lines)
		{
			this.moreActive = true;
			this.moreLines = lines;
			this.prompting = false;
			this.moreOffset = 0;
			this.More();
		}
		/// <summary>
		/// Prints at most charHeight - 2 lines, then a centered "-- More --" and returns, keeping
		/// moreOffset for the next Enter; with 30 rows each page shows 28 lines.
		/// </summary>
		private void More()
		{
			bool more = false;
			int i = 0;
			while (this.moreOffset < this.moreLines.Count)
			{
				if (i == this.charHeight - 2)
				{
					this.WriteLine("-- More --", true);
					more = true;
					break;
				}
				this.WriteLine(this.moreLines[this.moreOffset]);
				this.moreOffset++;
				i++;
			}
			// Once all lines are printed, paging ends and a new prompt is queued.
			if (!more)
			{
				this.moreActive = false;
				this.Prompt();
			}
		}

		private void NavUp()
		{
			if (this.shortcutMenu)
			{
				// The old arrow is erased before the index moves; the arrow at the new row is
				// drawn by Render each frame.
				this.commandBuffer.Add(() =>
				{
					var pos = new Point(3, 5 + this.shortcutPos);
					// Delete cursor
					this.Write("  ", pos.X, pos.Y, true);
					this.shortcutPos--;
					// Wraps from the first entry to the last (index 3).
					if (this.shortcutPos < 0)
						this.shortcutPos = 3;
				});
			}
			else if (this.showingTxt)
			{
				this.txtOffset--;
				if (this.txtOffset < 0)
					this.txtOffset = 0;
				this.UpdateTxtScreen();
			}
		}
		private void NavDown()
		{
			if (this.shortcutMenu)
			{
				this.commandBuffer.Add(() =>
				{
					var pos = new Point(3, 5 + this.shortcutPos);
					// Delete cursor
					this.Write("  ", pos.X, pos.Y, true);
					this.shortcutPos++;
					// Wraps from the last entry back to the first.
					if (this.shortcutPos > 3)
						this.shortcutPos = 0;
				});
			}
			else if (this.showingTxt)
			{
				this.txtOffset++;
				if (this.txtOffset >= this.txtLines.Count)
					this.txtOffset = this.txtLines.Count - 1;
				this.UpdateTxtScreen();
			}
		}
		private void NavLeft()
		{
		}
		private void NavRight()
		{
		}
		private void PageUp()
		{
			if (this.showingTxt)
			{
				// Pages by charHeight - 2 lines, e.g. 28 lines with 30 rows.
				this.txtOffset -= this.charHeight - 2;
				if (this.txtOffset <= 0)
					this.txtOffset = 0;
				this.UpdateTxtScreen();
			}
		}
		private void PageDown()
		{
			if (this.showingTxt)
			{
				this.txtOffset += this.charHeight - 2;
				// The offset is kept at most at the last line, so the final page can show just one
				// line.
				if (this.txtOffset >= this.txtLines.Count)
					this.txtOffset = this.txtLines.Count - 1;
				this.UpdateTxtScreen();
			}
		}
		/// <summary>
		/// Acts on whichever mode holds, checked in order: menu, welcome, pager, prompt.
		/// </summary>
		private void Confirm()
		{
			if (this.shortcutMenu)
			{
				var pos = new Point(3, 5 + this.shortcutPos);
				// Delete cursor
				this.Write("  ", pos.X, pos.Y, true);

				switch (this.shortcutPos)
				{
					case 0: // mbclassc
						this.RunMidBossClassic();
						break;
					case 1: // readme
						this.ShowTxt(readmeLines, true);
						break;
					case 2: // Command prompt
						this.RunCommandPrompt();
						break;
					case 3: // Shut down
						this.ShutDown();
						break;
				}
			}
			else if (this.welcoming)
				this.sleepTime = TimeSpan.FromTicks(1);
			else if (this.moreActive)
				this.More();
			else if (this.prompting)
			{
				// Commands are matched case-insensitively and split on spaces with empty pieces
				// dropped.
				var cmdstr = this.command.ToStringInvariant().ToLowerInvariant().Trim();
				var tokens = cmdstr.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
				if (tokens.Length == 0)
				{
					// An empty line shows the shutdown/shortcuts hint through Cancel instead of an
					// error.
					this.Cancel();
					return;
				}
				// Moves output below the typed command line.
				this.CursorTo(0, this.textPos.Y + 1);

				if (tokens[0] == "dir")
				{
					// True when any argument after the command starts with "/a".
					var hidden = tokens
						.Where(arg => tokens.IndexOf(arg) > 0 && arg.StartsWith("/a"))
						.Take(1)
						.Count() > 0;
					this.WriteLine("  Volume in drive A is CLASSIC");
					this.WriteLine("  Volume Serial Number is HEY!-BOSS");
					this.WriteLine("");
					// Drops the last character of the prompt prefix, its '>' symbol.
					this.WriteLine("  Directory of " + this.promptPrefix.Substring(0, this.promptPrefix.Length - 1));
					this.WriteLine("");
					this.WriteLine("    <DIR>     .");
					this.WriteLine("              shrtcuts.exe");
					this.WriteLine("              mbclassc.exe");
					this.WriteLine("              readme.txt");
					if (hidden)
						this.WriteLine("    <HIDDEN>  godmode.txt");
					this.WriteLine(string.Format("  {0} File(s){1}", hidden ? 4 : 3, hidden ? "" : ", 1 hidden"));
					this.WriteLine("  1 Dir(s)");
					this.WriteLine("");
				}
				else if (tokens[0] == "shutdown")
				{
					this.WriteLine("Shutting down...");
					this.ShutDown();
				}
				else if (tokens[0] == "shrtcuts" || tokens[0] == "shrtcuts.exe")
				{
					this.prompting = false;
					this.Shortcuts();
				}
				else if (tokens[0] == "mbclassc" || tokens[0] == "mbclassc.exe")
				{
					// The game gets god mode only when "-godmode" appears among the arguments.
					this.RunMidBossClassic(tokens.Contains("-godmode"));
				}
				else if (tokens[0] == "view")
				{
					if (tokens.Length == 1)
					{
						this.WriteLine("Usage: VIEW [file]");
						this.WriteLine("");
						this.WriteLine("    file - text file to view.");
						this.WriteLine("");
					}
					else
					{
						if (tokens[1] == "godmode" || tokens[1] == "godmode.txt")
							this.ShowTxt(godModeLines, false);
						else if (tokens[1] == "readme" || tokens[1] == "readme.txt")
							this.ShowTxt(readmeLines, false);
						else if (tokens[1] == "shrtcuts" || tokens[1] == "shrtcuts.exe")
						{
							this.WriteLine("File 'shrtcuts.exe' is not a text file.");
							this.WriteLine("");
						}
						else if (tokens[1] == "mbclassc" || tokens[1] == "mbclassc.exe")
						{
							this.WriteLine("File 'mbclassc.exe' is not a text file.");
							this.WriteLine("");
						}
						else
						{
							this.WriteLine("File '" + tokens[1] + "' not found.");
							this.WriteLine("");
						}
					}
				}
				else if (tokens[0] == "type" || tokens[0] == "more")
				{
					// TYPE and MORE share the file lookup; only the readme is paged, the god mode
					// text always prints in full.
					bool m = tokens[0] == "more";
					if (tokens.Length == 1)
					{
						if (!m)
						{
							this.WriteLine("Usage: TYPE [file]");
							this.WriteLine("");
							this.WriteLine("    file - text file to display.");
							this.WriteLine("");
						}
						else
						{
							this.WriteLine("Usage: MORE [file]");
							this.WriteLine("");
							this.WriteLine("    file - text file to display.");
							this.WriteLine("");
						}
					}
					else
					{
						if (tokens[1] == "godmode" || tokens[1] == "godmode.txt")
						{
							foreach (string line in godModeLines)
								this.WriteLine(line);
							this.WriteLine("");
						}
						else if (tokens[1] == "readme" || tokens[1] == "readme.txt")
						{
							if (m)
								this.More(readmeLines);
							else
							{
								foreach (string line in readmeLines)
									this.WriteLine(line);
								this.WriteLine("");
							}
						}
						else if (tokens[1] == "shrtcuts" || tokens[1] == "shrtcuts.exe")
						{
							this.WriteLine("File 'shrtcuts.exe' is not a text file.");
							this.WriteLine("");
						}
						else if (tokens[1] == "mbclassc" || tokens[1] == "mbclassc.exe")
						{
							this.WriteLine("File 'mbclassc.exe' is not a text file.");
							this.WriteLine("");
						}
						else
						{
							this.WriteLine("File '" + tokens[1] + "' not found.");
							this.WriteLine("");
						}
					}
				}
				else if (tokens[0] == "help")
				{
					if (tokens.Length == 1)
					{
						this.WriteLine("For more information on a specific command, type HELP command-name");
						this.WriteLine("DIR         Displays a list of files and subdirectories in a directory.");
						this.WriteLine("HELP        Provides Help information for Mid OS commands.");
						this.WriteLine("MORE        Displays the contents of a text file one screen at a time.");
						this.WriteLine("SHUTDOWN    Shuts down Mid OS.");
						this.WriteLine("TYPE        Displays the contents of a text file.");
						this.WriteLine("VIEW        View text files.");
					}
					else
					{
						if (tokens[1] == "dir")
						{
							this.WriteLine("Displays a list of files and subdirectories in a directory.");
							this.WriteLine("");
							this.WriteLine("DIR [/A]");
							this.WriteLine("");
							this.WriteLine("    /A - display hidden files.");
						}
						else if (tokens[1] == "help")
						{
							this.WriteLine("Provides help information for Mid OS commands.");
							this.WriteLine("");
							this.WriteLine("HELP [command]");
							this.WriteLine("");
							this.WriteLine("    command - displays help information on that command.");
						}
						else if (tokens[1] == "shutdown")
						{
							this.WriteLine("Shuts down Mid OS.");
							this.WriteLine("");
							this.WriteLine("SHUTDOWN");
						}
						else if (tokens[1] == "view")
						{
							this.WriteLine("View text files.");
							this.WriteLine("");
							this.WriteLine("VIEW [file]");
							this.WriteLine("");
							this.WriteLine("    file - text file to view.");
						}
						else if (tokens[1] == "type")
						{
							this.WriteLine("Displays the contents of a text file.");
							this.WriteLine("");
							this.WriteLine("TYPE [file]");
							this.WriteLine("");
							this.WriteLine("    file - text file to display.");
						}
						else if (tokens[1] == "more")
						{
							this.WriteLine("Displays the contents of a text file one screen at a time.");
							this.WriteLine("");
							this.WriteLine("MORE [file]");
							this.WriteLine("");
							this.WriteLine("    file - text file to display.");
						}
						else
						{
							this.WriteLine("Unknown command '" + tokens[1] + "'.");
						}
						this.WriteLine("");
					}
				}
				else
				{
					this.WriteLine("Command '" + tokens[0] + "' not recognized.");
				}
				// Commands that switched mode cleared prompting and get no new prompt here.
				if (this.prompting)
					this.Prompt();
			}
		}
		private void Backspace()
		{
			if (this.prompting)
			{
				// At the prompt Backspace sends the characters '^' and 'H' through KeyPressed,
				// which prints and records them like typed text.
				this.KeyPressed('^');
				this.KeyPressed('H');
			}
			else
				this.Cancel();
		}
		/// <summary>
		/// Escape acts by mode: leaves the menu by shutting down, skips the welcome pause, closes
		/// the viewer back to its origin, or prints the hint at the prompt.
		/// </summary>
		private void Cancel()
		{
			if (this.shortcutMenu)
				this.ShutDown();
			else if (this.welcoming)
				this.sleepTime = TimeSpan.FromTicks(1);
			else if (this.showingTxt)
			{
				this.showingTxt = false;
				if (this.txtFromMenu)
					this.Shortcuts();
				else
				{
					this.ClearScreen();
					this.Prompt();
				}
			}
			else if (this.prompting)
			{
				this.CursorTo(0, this.textPos.Y + 1);
				this.WriteLine("Type 'shutdown' to shut down Mid OS, or 'shrtcuts' to open shortcuts menu.");
				this.Prompt();
			}
		}

		/// <summary>
		/// Input modes are turned off at once; Stopped becomes true only after the pause and clear
		/// have run.
		/// </summary>
		public void ShutDown()
		{
			this.shortcutMenu = false;
			this.prompting = false;
			this.Sleep(500);
			this.ClearScreen();
			this.commandBuffer.Add(() => {
				this.Stopped = true;
			});
		}

		/// <summary>
		/// Arrow keys, WASD and the numeric keypad all navigate; all input is ignored while a
		/// conversation is active.
		/// </summary>
		private void KeyDown(Keys key)
		{
			if (Conversation.IsActive)
				return;
			if (key == Keys.Up || key == Keys.W || key == Keys.NumPad8)
				this.NavUp();
			else if (key == Keys.Left || key == Keys.A || key == Keys.NumPad4)
				this.NavLeft();
			else if (key == Keys.Right || key == Keys.D || key == Keys.NumPad6)
				this.NavRight();
			else if (key == Keys.Down || key == Keys.S || key == Keys.NumPad2)
				this.NavDown();
			if (key == Keys.PageUp)
				this.PageUp();
			if (key == Keys.PageDown)
				this.PageDown();

			// Space confirms only outside the prompt, so at the prompt it stays available for
			// typing.
			if (key == Keys.Enter || (!this.prompting && key == Keys.Space))
				this.Confirm();
			else if (key == Keys.Back)
				this.Backspace();
			else if (key == Keys.Escape)
				this.Cancel();
		}
		private void KeyUp(Keys key)
		{
			if (Conversation.IsActive)
				return;
		}

		/// <summary>
		/// Never matches while prompting, so typed letters are not treated as bound keys; otherwise
		/// it checks the bindings for that input type.
		/// </summary>
		private bool IsBind(Keys key, InputTypes type)
		{
			if (this.prompting)
				return false;
			var choices = Options.GetBindings(type);
			foreach (var choice in choices)
				if (choice.Key == key)
					return true;
			return false;
		}

		#endregion
		#region -- Update/Render --

		protected override TimeSpan? Update(TimeSpan currentTime)
		{
			// lastTime comes from the base widget; Render uses this frame time to count down
			// sleeps and reveal text.
			this.elapsed = currentTime - this.lastTime;

			var state = Keyboard.GetState();
			// Keys are ignored during a pause, except on the welcome screen so the boot pause can
			// be skipped.
			if (!this.Sleeping || this.welcoming)
			{
				if (this.Visible)
				{
					// A key counts as pressed only on the frame it goes from up to down, so
					// holding a key fires once.
					foreach (var key in state.GetPressedKeys())
						if (this.lastState.IsKeyUp(key))
							this.KeyDown(key);
					foreach (var key in this.lastState.GetPressedKeys())
						if (state.IsKeyUp(key))
							this.KeyUp(key);
				}
			}
			// Saved every frame, even when input is ignored, so keys held during a pause do not
			// fire when it ends.
			this.lastState = state;
			return base.Update(currentTime);
		}

		protected override void Render(SpriteBatch batch, int x, int y)
		{
			base.Render(batch, x, y);

			// Local time budget shared by the rows this frame: each row that animates subtracts
			// the time it used.
			var elapsed = this.elapsed;

			// Counts the pause down by the frame time and stops at zero.
			if (this.sleepTime > TimeSpan.Zero)
			{
				this.sleepTime -= this.elapsed;
				if (this.sleepTime <= TimeSpan.Zero)
					this.sleepTime = TimeSpan.Zero;
			}
			if (this.shortcutMenu)
			{
				var pos = new Point(3, 5 + this.shortcutPos);
				// The arrow is drawn each frame at the selected entry, and blanked while paused.
				this.Write(this.Sleeping ? "  " : "->", pos.X, pos.Y, true);
			}

			// Runs queued steps in order; a step is removed only after it has run, and a step that
			// starts a pause stops the loop so the rest waits.
			if (!this.Sleeping)
				while (this.commandBuffer.Count > 0)
				{
					this.commandBuffer[0]();
					this.commandBuffer.RemoveAt(0);
					if (this.Sleeping)
						break;
				}

			// Rows are drawn from the highest buffer index down, which is top of screen first
			// given the reversed mapping in Write.
			for (int i = this.screen.Count - 1; i >= 0; i--)
				if (this.text[i] != null)
				{
					if (this.showingTxt)
						this.text[i].Speed = 0;
					if (this.text[i].Visible)
					{
						var elapsed2 = this.text[i].Done;
						TimeSpan draw;
						// A visible row still drawing takes its share of the time budget; a
						// finished row takes none.
						this.text[i].Draw(batch, TimeSpan.FromTicks(Math.Max(1, elapsed.Ticks)), out draw);
						this.text[i].GameTime = TimeSpan.FromTicks(1);
						if (!elapsed2)
							elapsed -= draw;
					}
					else if (i == this.screen.Count - 1 || this.text[i + 1] == null || this.text[i + 1].Done)
					{
						this.text[i].Visible = true;
						// The first one-tick draw is made before the draw that uses the rest of
						// the frame's budget.
						this.text[i].Draw(batch, TimeSpan.FromTicks(1));
						TimeSpan t; this.text[i].Draw(batch, TimeSpan.FromTicks(Math.Max(1, elapsed.Ticks)), out t);
						this.text[i].GameTime = TimeSpan.FromTicks(1);
						elapsed -= t;
					}
					// The budget never goes negative, so rows further down get zero time rather
					// than less.
					if (elapsed < TimeSpan.Zero)
						elapsed = TimeSpan.Zero;
				}

			if (this.prompting)
			{
				// Blink cursor
				if (RealTime.TotalSeconds % 1 < 0.5)
				{
					this.font.DrawString(batch, "\x01", new Vector2(this.textPos.X * 8, this.textPos.Y * 16), this.fontColor);
				}
			}
		}

		#endregion

		#endregion
	}
}
