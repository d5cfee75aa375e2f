using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Galsavel.Framework;
using Galsavel.Framework.IO;
using Galsavel.Framework.Xna;
using Galsavel.Framework.Xna.Input;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using MidBoss.GameModes;
using MidBoss.GUI;

namespace MidBoss.Convo
{
	/// <summary>
	/// Runs the scripted conversations of cutscenes and tutorial messages, one at a time, in a
	/// <see cref="ConvoWindow"/>. A script is a list of lines "header|text": the header is a list of
	/// "key: value" parts separated by ';', the first part may name the speaking character, and a
	/// line without '|' is more text from the same speaker. Keys: mood, pause (seconds before the
	/// line goes on), action (a ConvoAction "Name, Property=Value, ..."), autoadvance, flip/mirror,
	/// name, pos (x, y: whole numbers are pixels, decimals a share of the screen, "a - b" subtracts;
	/// kept until the next pos, "reset" to follow the speaker again, "default" for the window's own place),
	/// music (active/inactive), showplasma, background (packed color), opacity, open-menu, flag,
	/// skippable and shake. Lines go on with the Confirm keys or a click, or by themselves when
	/// auto-advancing; Escape cancels a skippable conversation.
	/// </summary>
	public class Conversation
	{
		private static ConvoWindow window;
		private static Action screenshot;
		private static ConversationEndHandler defaultOnEnd;
		private static Dictionary<string, Type> actionTypes;
		private static KeyboardState lastKeyboard;
		private static MouseState lastMouse;
		private static TimeSpan lastUpdate;

		private readonly List<string> lines;
		private readonly ConversationEndHandler onEnd;
		private readonly Vector3D? offset;
		private int index = -1;
		private bool autoAdvance;
		private TimeSpan pauseLeft;
		private string pendingText;
		private Point? position;
		private bool defaultPosition;

		/// <summary>The game mode whose world the conversation happens in (null on the title and death card screens).</summary>
		public static MainGame Game { get; private set; }

		/// <summary>The running conversation, or null.</summary>
		public static Conversation Current { get; private set; }

		public static bool IsActive => Current != null;

		/// <summary>Whether Escape may cancel the running conversation.</summary>
		public static bool Skippable { get; set; }

		/// <summary>Whether the turn order stays visible during the conversation.</summary>
		public static bool ShowTurnOrder { get; set; }

		/// <summary>Called once when the running conversation ends (after its own end handler), then cleared.</summary>
		public static ConversationEndHandler OnEnd;

		/// <summary>Called when the running conversation is cancelled (skipped), then cleared.</summary>
		public static ConversationEndHandler OnCancel;

		/// <summary>The actions started by the current line.</summary>
		public List<IConvoAction> Actions { get; private set; }

		/// <summary>Flags set by the script ("flag: name").</summary>
		public HashSet<string> Flags { get; private set; }

		/// <summary>The character speaking the current line.</summary>
		public Character Character { get; private set; }

		private Conversation(IEnumerable<string> lines, ConversationEndHandler onEnd, Vector3D? offset)
		{
			this.lines = lines.ToList();
			this.onEnd = onEnd;
			this.offset = offset;
			Actions = new List<IConvoAction>();
			Flags = new HashSet<string>();
		}

		#region Setup

		/// <summary>
		/// Sets up conversations in the main game, which calls <see cref="Update"/> and <see cref="Draw"/>.
		/// </summary>
		public static void Init(MainGame game, ConvoWindow convoWindow)
		{
			Reset(game, convoWindow);
			game.GUI.Add(convoWindow);
		}

		/// <summary>
		/// Sets up conversations in a game mode without a world (title, death card screen): the
		/// Confirm keys of the mode's input handler and clicks on the window advance the lines.
		/// </summary>
		/// <param name="game">The main game, if any.</param>
		/// <param name="input">The mode's input handler.</param>
		/// <param name="manager">The manager whose GUI shows the window.</param>
		/// <param name="takeScreenshot">Takes a screenshot (the screenshot key while talking).</param>
		/// <param name="convoWindow">The window to talk in.</param>
		/// <param name="onEnd">Called whenever a conversation started here ends, if not null.</param>
		public static void Init(MainGame game, InputHandler input, Manager manager, Action takeScreenshot, ConvoWindow convoWindow, ConversationEndHandler onEnd = null)
		{
			Reset(game, convoWindow);
			screenshot = takeScreenshot;
			defaultOnEnd = onEnd;
			manager.GUI.Add(convoWindow);
			convoWindow.OnMouseUp += (source, x, y, button) => Advance();
			input.Bind(Keys.Enter, 0, KeyboardEvent.Pressed, (time, combination, info, type) => Advance(), false, true);
			input.Bind(Keys.Space, 0, KeyboardEvent.Pressed, (time, combination, info, type) => Advance(), false, true);
		}

		private static void Reset(MainGame game, ConvoWindow convoWindow)
		{
			Game = game;
			window = convoWindow;
			window.Hide(false);
			Current = null;
			OnEnd = null;
			OnCancel = null;
			Skippable = false;
			ShowTurnOrder = false;
			screenshot = null;
			defaultOnEnd = null;
			lastKeyboard = Keyboard.GetState();
			lastMouse = Mouse.GetState();
			lastUpdate = Timing.RealTime;
		}

		#endregion

		#region Starting and ending

		/// <summary>
		/// Starts a conversation, replacing any running one.
		/// </summary>
		/// <param name="script">The script lines.</param>
		/// <param name="onEnd">Called when it ends (also when cancelled).</param>
		/// <param name="offset">Where the speech bubble points, relative to the speaker, in world units.</param>
		public static void Start(IEnumerable<string> script, ConversationEndHandler onEnd, Vector3D? offset = null)
		{
			if (window == null)
			{
				throw new InvalidOperationException("Conversation.Init must be called before a conversation starts.");
			}
			if (Current != null)
			{
				Current.CancelActions();
			}
			OnEnd = null;
			OnCancel = null;
			Skippable = false;
			ShowTurnOrder = false;
			Current = new Conversation(script, onEnd, offset);
			// The window goes over what was shown before the conversation (the floppy disk's Mid-OS is shown just before)
			var widgets = window.GuiManager?.Widgets;
			if (widgets != null && widgets.Remove(window))
			{
				widgets.Add(window);
			}
			Next();
		}

		/// <summary>
		/// Starts a conversation between characters in the world (a cutscene).
		/// </summary>
		public static void StartConvo(IEnumerable<string> script, ConversationEndHandler onEnd = null)
		{
			Start(script, onEnd);
		}

		/// <summary>
		/// Moves to the next line, ending the conversation after the last.
		/// </summary>
		public static void Next()
		{
			var convo = Current;
			if (convo == null)
			{
				return;
			}
			convo.CancelActions();
			convo.index++;
			if (convo.index >= convo.lines.Count)
			{
				End(convo, false);
				return;
			}
			convo.RunLine(convo.lines[convo.index]);
		}

		/// <summary>
		/// Tells the player that the conversation may be skipped.
		/// </summary>
		public static void NotifySkippable()
		{
			if (IsActive && Skippable)
			{
				Notifications.Add("Press Escape to skip", Engine.Colors.NotifyMisc);
			}
		}

		/// <summary>
		/// Skips the running conversation, if it may be skipped.
		/// </summary>
		public static void Cancel()
		{
			if (Current != null && Skippable)
			{
				Current.CancelActions();
				End(Current, true);
			}
		}

		private static void End(Conversation convo, bool cancelled)
		{
			var cancelHandler = OnCancel;
			var endHandler = OnEnd;
			Current = null;
			OnEnd = null;
			OnCancel = null;
			Skippable = false;
			ShowTurnOrder = false;
			window.DisplayName = null;
			window.Hide(true);
			if (cancelled && cancelHandler != null)
			{
				cancelHandler(convo);
			}
			convo.onEnd?.Invoke(convo);
			endHandler?.Invoke(convo);
			defaultOnEnd?.Invoke(convo);
		}

		private void CancelActions()
		{
			foreach (var action in Actions)
			{
				if (!action.Ended)
				{
					action.Cancel();
				}
			}
			Actions.Clear();
		}

		#endregion

		#region Lines

		private void RunLine(string line)
		{
			int bar = line.IndexOf('|');
			string header = bar < 0 ? "" : line.Substring(0, bar);
			string text = bar < 0 ? line : line.Substring(bar + 1);
			autoAdvance = false;
			pauseLeft = TimeSpan.Zero;
			var started = new List<IConvoAction>();

			string[] parts = header.Split(';');
			for (int i = 0; i < parts.Length; i++)
			{
				string part = parts[i].Trim();
				if (part.Length == 0)
				{
					continue;
				}
				int colon = part.IndexOf(':');
				if (colon < 0)
				{
					if (i == 0)
					{
						Character = Characters.FromString(part);
						window.DisplayName = Character == null ? part : null;
						if (Character != null && Character.Portrait != null)
						{
							Character.Portrait.Mood = Mood.Normal;
						}
					}
					continue;
				}
				string key = part.Substring(0, colon).Trim().ToLowerInvariant();
				string value = part.Substring(colon + 1).Trim();
				try
				{
					ApplyKey(key, value, started);
				}
				catch (Exception ex)
				{
					Log.WriteLine(LogType.Warning, "Conversation line '" + line + "': could not apply '" + part + "': " + ex.Message);
				}
			}

			pendingText = text.Trim();
			if (pauseLeft <= TimeSpan.Zero)
			{
				ShowText();
			}
			else
			{
				window.Hide(false);
			}
			foreach (var action in started)
			{
				Actions.Add(action);
				action.Start();
			}
		}

		private void ApplyKey(string key, string value, List<IConvoAction> started)
		{
			switch (key)
			{
				case "mood":
					if (Character != null && Character.Portrait != null)
					{
						Character.Portrait.Mood = (Mood)Enum.Parse(typeof(Mood), value, true);
					}
					break;
				case "pause":
					pauseLeft = TimeSpan.FromSeconds(double.Parse(value, CultureInfo.InvariantCulture));
					break;
				case "autoadvance":
					autoAdvance = bool.Parse(value);
					break;
				case "action":
					var action = CreateAction(value);
					if (action != null)
					{
						started.Add(action);
					}
					break;
				case "flip":
				case "mirror":
					window.Mirrored = bool.Parse(value);
					break;
				case "name":
					window.DisplayName = value;
					break;
				case "pos":
					position = null;
					defaultPosition = value.Equals("default", StringComparison.OrdinalIgnoreCase);
					if (!defaultPosition && !value.Equals("reset", StringComparison.OrdinalIgnoreCase))
					{
						string[] xy = value.Split(',');
						position = new Point(ParsePosition(xy[0], window.GuiManager.ScreenWidth), ParsePosition(xy[1], window.GuiManager.ScreenHeight));
					}
					break;
				case "music":
					if (Engine.Music != null)
					{
						if (value.Equals("active", StringComparison.OrdinalIgnoreCase))
						{
							Engine.Music.Excite();
						}
						else
						{
							Engine.Music.Mellow();
						}
					}
					break;
				case "showplasma":
					window.ShowPlasma = bool.Parse(value);
					break;
				case "background":
					window.SetBackgroundColor(uint.Parse(value, CultureInfo.InvariantCulture));
					break;
				case "opacity":
					window.BackgroundOpacity = float.Parse(value, CultureInfo.InvariantCulture);
					break;
				case "open-menu":
					if (Game != null)
					{
						Game.OpenMenu(value);
					}
					break;
				case "flag":
					Flags.Add(value);
					break;
				case "skippable":
					Skippable = bool.Parse(value);
					break;
				case "shake":
					if (Engine.Camera != null)
					{
						Engine.Camera.Shake(float.Parse(value, CultureInfo.InvariantCulture));
					}
					break;
				default:
					Log.WriteLine(LogType.Warning, "Unknown conversation key '" + key + "'");
					break;
			}
		}

		/// <summary>
		/// "100" is 100 pixels, "0.3" is 30% of the size, "1.0 - 150" is the size less 150 pixels.
		/// </summary>
		private static int ParsePosition(string expression, int size)
		{
			double total = 0;
			int sign = 1;
			foreach (string token in expression.Replace("-", " - ").Replace("+", " + ").Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries))
			{
				if (token == "-" || token == "+")
				{
					sign = token == "-" ? -1 : 1;
					continue;
				}
				double number = double.Parse(token, CultureInfo.InvariantCulture);
				total += sign * (token.Contains('.') ? number * size : number);
				sign = 1;
			}
			return (int)Math.Round(total);
		}

		private IConvoAction CreateAction(string value)
		{
			if (actionTypes == null)
			{
				actionTypes = typeof(Conversation).Assembly.GetTypes()
					.Where(t => typeof(IConvoAction).IsAssignableFrom(t) && !t.IsAbstract && !t.IsInterface && t.GetConstructor(Type.EmptyTypes) != null)
					.GroupBy(t => t.Name.ToLowerInvariant())
					.ToDictionary(g => g.Key, g => g.First());
			}
			string[] parts = value.Split(',');
			string name = parts[0].Trim().ToLowerInvariant();
			if (!actionTypes.TryGetValue(name, out Type type))
			{
				Log.WriteLine(LogType.Warning, "Unknown conversation action '" + parts[0].Trim() + "'");
				return null;
			}
			var properties = new Dictionary<string, string>();
			for (int i = 1; i < parts.Length; i++)
			{
				int eq = parts[i].IndexOf('=');
				if (eq > 0)
				{
					properties[parts[i].Substring(0, eq).Trim()] = parts[i].Substring(eq + 1).Trim();
				}
			}
			var action = (IConvoAction)Activator.CreateInstance(type);
			action.Conversation = this;
			if (action.Character == null)
			{
				action.Character = Character;
			}
			action.SetProperties(properties, Game);
			return action;
		}

		private void ShowText()
		{
			if (pendingText.IsNullOrEmpty())
			{
				window.Hide(false);
				return;
			}
			window.Character = Character;
			window.Text = pendingText;
			window.Target = position.HasValue || defaultPosition ? null : GetTarget();
			if (position.HasValue)
			{
				window.SetPositionLerp(position.Value);
			}
			if (!window.Visible)
			{
				window.Show(false);
			}
			pendingText = null;
		}

		private Point? GetTarget()
		{
			if (Game == null || Character == null)
			{
				return null;
			}
			Vector3? screenPosition = Game.FindCharacter(Character);
			if (screenPosition == null)
			{
				return null;
			}
			var point = new Point((int)screenPosition.Value.X, (int)screenPosition.Value.Y);
			if (offset.HasValue)
			{
				var scale = window.GuiManager.ScreenHeight / 480f;
				point.X += (int)(offset.Value.X * Engine.TileWidth * scale);
				point.Y -= (int)(offset.Value.Y * Engine.TileHeight * scale);
			}
			return point;
		}

		private bool ActionsEnded
		{
			get { return Actions.All(a => a.Ended); }
		}

		/// <summary>
		/// Advances on the player's request: only once the line's pause and actions are over.
		/// </summary>
		private static void Advance()
		{
			var convo = Current;
			if (convo != null && convo.pauseLeft <= TimeSpan.Zero && convo.ActionsEnded && !convo.autoAdvance)
			{
				Next();
			}
		}

		#endregion

		#region Update and draw

		/// <summary>
		/// Runs pauses and auto-advancing, and reads the keys and clicks that advance or skip.
		/// </summary>
		public static void Update()
		{
			var keyboard = Keyboard.GetState();
			var mouse = Mouse.GetState();
			TimeSpan elapsed = Timing.RealTime - lastUpdate;
			lastUpdate = Timing.RealTime;
			var convo = Current;
			if (convo != null)
			{
				if (convo.pauseLeft > TimeSpan.Zero)
				{
					convo.pauseLeft -= elapsed;
					if (convo.pauseLeft <= TimeSpan.Zero)
					{
						if (convo.pendingText.IsNullOrEmpty() && !convo.autoAdvance && convo.ActionsEnded)
						{
							Next();
						}
						else
						{
							convo.ShowText();
						}
					}
				}
				else if (convo.autoAdvance && convo.ActionsEnded)
				{
					Next();
				}
				else if (Pressed(keyboard, Keys.Escape))
				{
					Cancel();
				}
				else if (Pressed(keyboard, Keys.Enter) || Pressed(keyboard, Keys.Space)
					|| (mouse.LeftButton == ButtonState.Pressed && lastMouse.LeftButton == ButtonState.Released))
				{
					Advance();
				}
				if (screenshot != null && Pressed(keyboard, Keys.F12))
				{
					screenshot();
				}
			}
			lastKeyboard = keyboard;
			lastMouse = mouse;
		}

		private static bool Pressed(KeyboardState keyboard, Keys key)
		{
			return keyboard.IsKeyDown(key) && lastKeyboard.IsKeyUp(key);
		}

		/// <summary>
		/// Draws the speaker's portrait beside the speech window.
		/// </summary>
		public static void Draw(SpriteBatch batch)
		{
			var convo = Current;
			if (convo == null || !window.Visible || convo.Character == null || convo.Character.Portrait == null)
			{
				return;
			}
			SourceTexture texture = convo.Character.Portrait.Texture;
			if (texture == null)
			{
				return;
			}
			int x = window.Mirrored ? window.Right - texture.Width / 2 : window.X - texture.Width / 2;
			int y = window.Bottom - texture.Height;
			batch.Begin();
			batch.Draw(texture, new Vector2(x, y), Color.White * window.Opacity);
			batch.End();
		}

		#endregion
	}
}
