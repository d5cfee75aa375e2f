/*
 * Plays a timed credits screen: text from credits.txt scrolls upward over a dimmed mist while a
 * list of timed actions changes music, fades character art in and out, and ends on a portrait
 * sequence that fades to black and switches to the next mode. The constructor builds the action
 * timeline, and LoadContent measures the text to derive the scroll speed. Update runs whichever
 * actions have come due since startTime, while Draw composites everything into the manager's
 * shared render targets and flushes them to screen. Fades are chains of Duration objects, each
 * stage adding the next when it completes. Escape skips straight to the next mode.
 */
using System;
using System.Linq;
using System.IO;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Galsavel.Framework;
using Galsavel.Framework.Easing;
using Galsavel.Framework.Time;
using Galsavel.Framework.Xna;
using Galsavel.Framework.Xna.Fonts;
using Galsavel.Framework.Xna.Input;
using MidBoss.Convo;
using MidBoss.Graphics;

namespace MidBoss.GameModes
{
	public class Credits : SteppedGameMode, IMidBossGameMode
	{
		private Mist mist;
		private GameMode nextMode;
		private Font headerFont;
		private Font textFont;
		private SpriteBatch spriteBatch;
		private List<string> credits;
		private TimeSpan startTime;
		private double speed;
		/// <summary>
		/// Total run time; the scroll speed and the ShowMid trigger both depend on it.
		/// </summary>
		private TimeSpan duration = TimeSpan.FromSeconds(120);
		private float fadeAlpha;
		private SourceTexture mid;
		private Texture2D black;
		private float midAlpha;
		private SourceTexture character;
		private float charAlpha;
		private bool charRight;
		/// <summary>
		/// Pairs of (offset from startTime, action); Update removes each entry once it has run.
		/// </summary>
		private List<Tuple<TimeSpan, Action>> actions;
		private bool victory;

		/// <summary>
		/// Step length is one sixtieth of a second: 10,000,000 / 60 = 166,666 ticks.
		/// </summary>
		public Credits(GameManager manager, GameMode nextMode, bool victory) : base(TimeSpan.FromTicks(TimeSpan.FromSeconds(1).Ticks / 60), manager)
		{
			screenshotName = Path.Combine(Engine.GetScreenshotPath(), "MidBoss");
			this.nextMode = nextMode;
			this.victory = victory;
			//init steps
			actions = new List<Tuple<TimeSpan, Action>>();
			actions.Add(new Tuple<TimeSpan, Action>(TimeSpan.Zero, () => Engine.Music.PlayTitleMusic()));
			actions.Add(new Tuple<TimeSpan, Action>(TimeSpan.FromSeconds(90), () => Engine.Music.PlayDeathMusic()));
			actions.Add(new Tuple<TimeSpan, Action>(duration, () => ShowMid()));
			TimeSpan start = TimeSpan.FromSeconds(13.5);
			// With 120 s and a 13.5 s start each character gets (120 - 13.5) / 5 = 21.3 s, so they
			// appear at 13.5, 34.8, 56.1, 77.4 and 98.7 s.
			TimeSpan timePerCharacter = (duration - start).Divide(5);
			for(int i = 0; i < 5; i++)
			{
				SourceTexture character;
				switch(i)
				{
					case 0:
					default:
						character = Content.LoadTexture(Path.Combine("textures", "mid_highres"));
						break;
					case 1:
						character = Content.LoadTexture(Path.Combine("textures", "imp_and_mid"));
						break;
					case 2:
						character = Content.LoadTexture(Path.Combine("textures", "skeleton"));
						break;
					case 3:
						character = Content.LoadTexture(Path.Combine("textures", "merchant"));
						break;
					case 4:
						character = Content.LoadTexture(Path.Combine("textures", "zombie"));
						break;
				}
				// Copies the loop counter because a C# for-loop variable is shared by all
				// iterations, so every lambda would otherwise see 5; even indices (0, 2, 4) appear
				// on the right.
				int index = i;
				actions.Add(new Tuple<TimeSpan, Action>(start + timePerCharacter.Multiply(i), () => ShowCharacter(character, timePerCharacter - TimeSpan.FromSeconds(1.5), index % 2 == 0)));
			}
			// When several actions fall due in the same step, Update walks backwards and so runs
			// the later-timed one first.
			actions = actions.OrderBy(t => t.Item1).ToList();
			Characters.Init(Content);
		}

		/// <summary>
		/// Discards any queued cards, since this mode shows none.
		/// </summary>
		public void ProcessCards(Queue<SourceTexture> queue)
		{
			queue.Clear();
		}

		/// <summary>
		/// Splits the given time into fade-in 10%, opaque 70% and fade-out 20%; for 19.8 s that is
		/// 1.98, 13.86 and 3.96 s. Setting charAlpha to 0 here hides the previous character at
		/// once.
		/// </summary>
		private void ShowCharacter(SourceTexture texture, TimeSpan duration, bool rightAligned)
		{
			Duration fadeOut = new Duration(duration.Multiply(0.2), null, null, dur =>
			{
				charAlpha = 1 - Calc.Clamp(dur.Modifier, 0, 1);
			}, dur =>
			{
				charAlpha = 0;
			});
			Duration opaque = new Duration(duration.Multiply(0.7), null, null, null, dur =>
			{
				Timing.Add(fadeOut);
			});
			Duration fadeIn = new Duration(duration.Multiply(0.1), null, null, dur =>
			{
				charAlpha = Calc.Clamp(dur.Modifier, 0, 1);
			}, dur =>
			{
				Timing.Add(opaque);
				charAlpha = 1;
			});
			Timing.Add(fadeIn);
			character = texture;
			charAlpha = 0;
			charRight = rightAligned;
		}

		/// <summary>
		/// Fades the normal portrait in over 2 s, shows the kiss portrait for 3 s, then the wink
		/// while the screen blackens; the 1.2 factor makes it fully black after about 2.08 of the
		/// 2.5 s, before the mode switch.
		/// </summary>
		private void ShowMid()
		{
			Duration fadeOut = new Duration(TimeSpan.FromSeconds(2.5), null, null, dur =>
			{
				fadeAlpha = Calc.Clamp(dur.Modifier * 1.2f, 0, 1);
			}, dur =>
			{
				manager.SwitchMode(nextMode);
			});
			Duration heart = new Duration(TimeSpan.FromSeconds(3), null, null, null, dur =>
			{
				Timing.Add(fadeOut);
				mid = Characters.Mid.Portrait.Wink;
			});
			Duration fadeIn = new Duration(TimeSpan.FromSeconds(2), null, null, dur =>
			{
				midAlpha = Calc.Clamp(dur.Modifier, 0, 1);
			}, dur =>
			{
				Timing.Add(heart);
				mid = Characters.Mid.Portrait.Kiss;
				midAlpha = 1;
			});
			Timing.Add(fadeIn);
			mid = Characters.Mid.Portrait.Normal;
		}

		public override void BindKeys()
		{
			base.BindKeys();
			inputHandler.Bind(Keys.Escape, 0, KeyboardEvent.Pressed, Cancel);
		}

		private void Cancel(TimeSpan totalGameTime, InputCombination input, object info, Enum eventType)
		{
			Cancel();
		}

		private void Cancel()
		{
			// Prevents a second switch request, for example Escape pressed during the final fade,
			// which already calls SwitchMode.
			if(!manager.SwitchingModes)
				manager.SwitchMode(nextMode);
		}

		public override void LoadContent(TimeSpan totalGameTime)
		{
			base.LoadContent(totalGameTime);
			//fonts
			string fontName;
			if(Engine.HighContrastFont)
				fontName = Engine.PixelFont ? "pixelvera large high contrast" : "damagelarge high contrast";
			else
				fontName = Engine.PixelFont ? "pixelvera large" : "damagelarge";
			//texture
			spriteBatch = new SpriteBatch(GraphicsDevice);
			headerFont = Resources.LoadFont("Header Font", fontName, null, null, Engine.PixelFont);
			textFont = Engine.GUI.DefaultFont;
			try
			{
				// Read relative to the working directory; any failure yields a two-line fallback
				// whose first line uses the header marker.
				credits = File.ReadAllLines("credits.txt").ToList();
			}
			catch(Exception ex)
			{
				credits = new List<string>() { "=Error loading credits", ex.Message };
			}
			// Measure-only pass: starting at 0, the return value is the total height of every line
			// this run will show.
			int end = RenderLines(0, 0, false);
			// Pixels per second chosen so the text block's bottom reaches about y = 10 at the end;
			// for 3000 px of text and a 720 px screen that is 3720 / 120 = 31.
			speed = (end + Height) / duration.TotalSeconds;
			//mist
			mist = new Mist(Content, this);
			//black
			black = new Texture2D(GraphicsDevice, 1, 1);
			// A 1x1 texture stretched over the screen for the dimming overlay and the fade.
			black.SetData(new Color[] { Color.Black });
		}

		public override void UnloadContent()
		{
			base.UnloadContent();
			// Dispose failures are swallowed so the texture unloads below still run.
			try
			{
				spriteBatch.Dispose();
			}
			catch { }
			try
			{
				black.Dispose();
			}
			catch { }
			// Releases the five character textures loaded in the constructor.
			Content.Unload(Path.Combine("textures", "skeleton"));
			Content.Unload(Path.Combine("textures", "imp_and_mid"));
			Content.Unload(Path.Combine("textures", "mid_highres"));
			Content.Unload(Path.Combine("textures", "zombie"));
			Content.Unload(Path.Combine("textures", "merchant"));
		}

		public override void Start(TimeSpan totalGameTime)
		{
			base.Start(totalGameTime);
			// Anchors both the action timeline and the scroll offset.
			startTime = totalGameTime;
			//fade in
			Duration fade = new Duration(TimeSpan.FromSeconds(1), null, null, dur =>
			{
				fadeAlpha = 1 - Calc.Clamp(dur.Modifier, 0, 1);
			}, dur =>
			{
				fadeAlpha = 0;
			});
			Timing.Add(fade);
		}

		public override void Stop()
		{
			base.Stop();
		}

		protected override void OnScreenshotSaved(string screenshot)
		{
			base.OnScreenshotSaved(screenshot);
			((Manager)manager).ScreenshotNotifier.ScreenshotSaved(screenshot);
		}

		public override void Update(TimeSpan totalGameTime)
		{
			base.Update(totalGameTime);
			//steps
			TimeSpan elapsedTime = totalGameTime - startTime;
			// Iterating from the end lets RemoveAt run without skipping the entries not yet
			// visited.
			for(int i = actions.Count - 1; i >= 0; i--)
			{
				if(elapsedTime >= actions[i].Item1)
				{
					actions[i].Item2();
					actions.RemoveAt(i);
				}
			}
			//scaling
			MouseState mouseState = Mouse.GetState();
			int mouseX = mouseState.X - Viewport.X;
			int mouseY = mouseState.Y - Viewport.Y;
			if(Scaled)
			{
				// Maps viewport pixels to base-target pixels; with a 1280-wide viewport and a
				// 640-wide target, x = 400 becomes 200.
				mouseX = (int)((float)mouseX * (float)BaseTarget.Width / Viewport.Width);
				mouseY = (int)((float)mouseY * (float)BaseTarget.Height / Viewport.Height);
			}
			Point mouse = new Point(mouseX, mouseY);
			inputHandler.Keyboard.HandleEvents(totalGameTime, 0, IsActive);
			inputHandler.Mouse.HandleEvents(totalGameTime, 0, IsActive, GUI.HasMouseFocus, mouse);
		}

		/// <summary>
		/// Line markup: "%" lines appear only after a victory, "=" makes an uppercase header in the
		/// header font, and "_" turns the font's centering flag off. Headers always pass false for
		/// that flag.
		/// </summary>
		private int RenderLines(int start, int offset, bool render)
		{
			// Starts at start - offset, so a growing offset moves every line up.
			int pos = Calc.Floor((double)(start - offset));
			foreach(string credit in credits)
			{
				string value = credit;
				if(value.StartsWith("%"))
				{
					if(!victory)
						continue;
					value = value.Substring(1);
				}
				bool header = value.StartsWith("=");
				Font font = textFont;
				Color color = Color.White;
				if(header)
				{
					value = value.Substring(1).ToUpperInvariant();
					font = headerFont;
				}
				bool center = !value.StartsWith("_");
				if(!center)
					value = value.Substring(1);
				if(header)
				{
					if(center)
						center = false;
				}
				value = value.Trim();
				Point size = font.CalcDimensions(value, font.DefaultSize, center);
				// Draws only lines within 10 px of the visible area, but measuring continues for
				// all lines.
				if(pos + size.Y + 10 >= 0 && pos - 10 <= Height)
				{
					if(render)
					{
						spriteBatch.Begin(SpriteSortMode.Texture, null);
						font.DrawString(spriteBatch, value, font.DefaultSize, new Vector2((Width - size.X) / 2, pos), color, center);
						spriteBatch.End();
					}
				}
				// Advances by height plus 2 px whether drawn or not, so the measuring and drawing
				// passes give the same layout.
				pos += size.Y + 2;
			}
			return pos;
		}

		/// <summary>
		/// Gamma, filter and base targets are pushed in that order, and the RestoreState calls
		/// below pop them in reverse.
		/// </summary>
		public override void Draw(TimeSpan totalGameTime)
		{
			//gamma
			if(Engine.Gamma.Factor != 1)
			{
				if(GammaTarget == null || GammaTarget.IsDisposed)
					((Manager)manager).CreateGammaTarget();
				GraphicsDevice.SaveState();
				GraphicsDevice.SetRenderTarget(GammaTarget);
			}
			//filter
			if(FilterEnabled)
			{
				GraphicsDevice.SaveState();
				GraphicsDevice.SetRenderTarget(FilterTarget);
			}
			//base
			GraphicsDevice.SaveState();
			GraphicsDevice.SetRenderTarget(BaseTarget);
			//clean
			mist.Render(spriteBatch, totalGameTime);
			spriteBatch.Begin();
			// A 35% black overlay dims the mist so the text stays readable.
			spriteBatch.Draw(black, new Rectangle(0, 0, Width, Height), Color.White * 0.35f);
			spriteBatch.End();
			TimeSpan elapsed = totalGameTime - startTime;
			//draw character
			if(character != null && charAlpha > 0)
			{
				// Height is capped at 80% of the screen and at the texture's own height, and width
				// follows the aspect ratio. On a 640x360 screen a 400x800 texture becomes 144x288.
				int fullHeight = Calc.Round(Height * 0.8);
				double moveArea = 0.4;
				int showHeight = Math.Min(character.Height, fullHeight);
				int showWidth = Calc.Round((float)character.Width / character.Height * showHeight);
				// Centers the image inside the left 40% of the screen, shifted by 15 px plus the
				// GUI margin.
				int x = 15 + Engine.GuiMargin + (Calc.Round(Width * moveArea) - showWidth) / 2;
				int right = x + showWidth;
				// Pulls the image back so it never crosses the 40% line.
				if(right > Width * moveArea)
				{
					right = Calc.Round(Width * moveArea);
					x = right - showWidth;
				}
				if(charRight)
				{
					// Mirrors the left-side placement around the screen's vertical center.
					right = Width - x;
					x = right - showWidth;
				}
				spriteBatch.Begin();
				spriteBatch.Draw(character, new Rectangle(x, (Height - showHeight) / 2, showWidth, showHeight), Color.White * charAlpha);
				spriteBatch.End();
			}
			//draw credits
			RenderLines(Height + 10, Calc.Floor(elapsed.TotalSeconds * speed), true);
			//draw portrait
			if(mid != null && midAlpha > 0)
			{
				spriteBatch.Begin();
				spriteBatch.DrawCentered(CenterOptions.Horizontal, mid, new Rectangle(0, 0, Width, Height), Color.White * midAlpha);
				spriteBatch.End();
			}
			//fade to black
			if(fadeAlpha > 0)
			{
				spriteBatch.Begin();
				spriteBatch.Draw(black, new Rectangle(0, 0, Width, Height), Color.White * fadeAlpha);
				spriteBatch.End();
			}
			//flush
			if(Scaled)
			{
				//basetarget to screen (scaled)
				Scale2x.NearestNeighbor = !Engine.UseTBScale2x;
				GraphicsDevice.RestoreState();
				// An exact 2x viewport is drawn directly; any other size is scaled into a texture
				// first and then stretched to the viewport.
				if(GraphicsDevice.Viewport.Bounds.Width == BaseTarget.Width * 2 && GraphicsDevice.Viewport.Bounds.Height == BaseTarget.Height * 2)
				{
					GraphicsDevice.Clear(Color.Black); //manual clear, otherwise sometimes the gpu doesn't clear but "renders over the previous back buffer".
					GraphicsDevice.SetViewport(Viewport);
					Scale2x.DrawScaled(BaseTarget);
				}
				else
				{
					GraphicsDevice.SetViewport(Viewport);
					Scale2x.ScaleToTexture(BaseTarget);
					GraphicsDevice.Clear(Color.Black);
					spriteBatch.Begin();
					spriteBatch.Draw(Scale2x.ScaledTexture, new Rectangle(0, 0, Viewport.Width, Viewport.Height), Color.White);
					spriteBatch.End();
				}
			}
			else
			{
				//basetarget to screen
				GraphicsDevice.RestoreState();
				spriteBatch.Begin();
				spriteBatch.Draw(BaseTarget, Vector2.Zero, Color.White);
				spriteBatch.End();
			}
			//filter
			if(FilterEnabled)
			{
				GraphicsDevice.RestoreState();
				if(Filter == GraphicsFilter.Retro)
					Retro.Draw(FilterTarget);
				else
					Sketch.DrawSketched(FilterTarget);
			}
			//gamma
			if(Engine.Gamma.Factor != 1)
			{
				//filter to screen
				GraphicsDevice.RestoreState();
				Engine.Gamma.DrawCorrected(GammaTarget);
			}
			base.Draw(totalGameTime);
		}

		/// <summary>
		/// Falls back to the viewport size before a base target exists.
		/// </summary>
		public int Width
		{
			get { return BaseTarget == null ? Viewport.Width : BaseTarget.Width; }
		}

		public int Height
		{
			get { return BaseTarget == null ? Viewport.Height : BaseTarget.Height; }
		}

		/// <summary>
		/// These properties forward to the shared manager and need it to be a Manager, otherwise
		/// the cast throws InvalidCastException.
		/// </summary>
		public bool Scaled
		{
			get { return ((Manager)manager).Scaled; }
			set { ((Manager)manager).Scaled = value; }
		}

		public RenderTarget2D BaseTarget
		{
			get { return ((Manager)manager).BaseTarget; }
			set { ((Manager)manager).BaseTarget = value; }
		}

		public TBScale2x Scale2x
		{
			get { return ((Manager)manager).Scale2x; }
			set { ((Manager)manager).Scale2x = value; }
		}

		public bool FilterEnabled
		{
			get { return ((Manager)manager).FilterEnabled; }
		}

		public GraphicsFilter Filter
		{
			get { return ((Manager)manager).Filter; }
			set { ((Manager)manager).Filter = value; }
		}

		public RetroMode RetroMode
		{
			get { return ((Manager)manager).RetroMode; }
			set { ((Manager)manager).RetroMode = value; }
		}

		public RenderTarget2D FilterTarget
		{
			get { return ((Manager)manager).FilterTarget; }
			set { ((Manager)manager).FilterTarget = value; }
		}

		public RenderTarget2D GammaTarget
		{
			get { return ((Manager)manager).GammaTarget; }
		}

		public Retro Retro
		{
			get { return ((Manager)manager).Retro; }
		}

		public Sketch Sketch
		{
			get { return ((Manager)manager).Sketch; }
		}
	}
}
