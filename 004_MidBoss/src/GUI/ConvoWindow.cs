/*
 * Shows a modal speech window with a speaker name, an optional portrait and word-wrapped text.
 * Setting Text, Mirrored or the GUI manager resizes the window to fit the text and portrait, lays
 * out the labels and keeps it on screen. Setting Target places the window relative to a screen
 * point, or centres it near the top when the target is null. When the target is far enough below
 * the window, Render ends the sprite batch and draws a tail triangle from the window's bottom edge
 * toward the target.
 */
using System;
using System.Linq;
using Galsavel.Framework.Xna.GUI;
using Galsavel.Framework.Xna.Fonts;
using Microsoft.Xna.Framework.Graphics;
using Galsavel.Framework.Xna;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Galsavel.Framework;
using Galsavel.Framework.Xna.GUI.Widgets;
using MidBoss.Convo;

namespace MidBoss.GUI
{
	public class ConvoWindow : MidBossWindow
	{
		const int minHeight = 56, defaultMinWidth = 150, padding = 16;
		public const float DefaultOpacity = 0.85f;
		const int maxTextWidth = 300;
		
		Label text;
		Label name;
		SourceTexture nameplate;
		Character character;
		bool mirrored;
		Point? target;
		BasicEffect effect;
		VertexPositionColor[] triangleVerts;
		
		int minWidth
		{
			get
			{
				// The nameplate must cover the name plus 48 px, so a long name widens the window
				// beyond 150.
				return Math.Max (defaultMinWidth, name.Width + 48);
			}
		}
		
		public ConvoWindow (Font font, float fontSize, Font nameFont, SourceTexture nameplate = null) : base (Engine.Colors.ConvoBackground, 0, 0, 150, 56, DefaultOpacity)
		{
			Font = font;
			FontSize = fontSize;
			this.nameplate = nameplate;
			
			name = new Label ("", nameFont, nameFont.DefaultSize, 0, 0, false, false, false);
			name.TextPadding = Galsavel.Framework.Xna.GUI.Padding.Zero;
			AddChild (name);
			
			text = new Label ("", Font, FontSize, 0, 0, false, false, false);
			text.TextPadding = Galsavel.Framework.Xna.GUI.Padding.Zero;
			text.WordWrap = true;
			text.AutoSize = false;
			AddChild (text);
			
			EnforceClipping = false;
			Modal = true;
			
			FadeDuration = TimeSpan.FromSeconds (0.075);
			ShowPlasma = false;
		}

		public void SetBackgroundColor (uint? packedValue)
		{
			if (packedValue.HasValue)
			{
				Color = new Color { PackedValue = packedValue.Value };
			}
			else
			{
				Color = Engine.Colors.ConvoBackground;
			}
		}
		
		public override void SetGuiManager (GUIManager manager)
		{
			base.SetGuiManager (manager);
			SetPositions ();
		}
		
		void TargetChanged ()
		{
			if (target.HasValue)
			{
				// The target's X picks the left edge: 115 px left of the target, or with the right
				// edge 115 px past it when mirrored. The window's bottom sits 48 px above the
				// target, and both values clamp at 0. For example, target (400,300), Height 80 and
				// not mirrored give position (285,172).
				int aboveY = Math.Max(0, target.Value.Y - Height - 48), belowY = Math.Max (0, (Mirrored) ? target.Value.X + 115 - Width : target.Value.X - 115);
				
				SetPosition (belowY, aboveY);
			}
			else
			{
				int y = (int) (GuiManager.ScreenHeight * 0.15);
				SetPosition ((GuiManager.ScreenWidth - Width) / 2, y);
			}
		}
		
		void SetPositions ()
		{
			// When mirrored, the right edge is saved so that resizing grows the window leftward.
			Point broken = (Mirrored) ? new Point (Right, Y) : new Point (X, Y);
			Point size = text.TextSize;

			// For example, text 200 px wide, no portrait and a 50 px name give minWidth
			// max(150,98)=150 and a width of max(150,232)=232.
			SetSize (Math.Max (minWidth + portraitPadding, size.X + 32 + portraitPadding), Math.Max (minHeight, size.Y + 32));
			
			if (Mirrored)
			{
				SetX (broken.X - Width);
			}
			
			// The text is centred in the area right of the portrait strip. The name straddles the
			// top edge by half a line.
			text.SetPosition (((Width - portraitPadding) - size.X) / 2 + portraitPadding, Math.Max (0, (Height - size.Y) / 2));
			name.SetPosition (portraitPadding + 8, -name.Font.GetLineSize (name.FontSize, false, false) / 2);

			if (Mirrored)
			{
				// Mirroring reflects each label's X inside the window, so the portrait strip moves
				// to the right side.
				text.SetX (Width - text.X - size.X);
				name.SetX (Width - name.X - name.Width);
			}

			// These clamps run last so they override the mirrored anchoring.
			if (Right >= GuiManager.ScreenWidth)
			{
				SetX (GuiManager.ScreenWidth - Width);
			}

			if (Bottom >= GuiManager.ScreenHeight)
			{
				SetY (GuiManager.ScreenHeight - Height);
			}
		}
		
		protected override void Render (SpriteBatch batch, int x, int y)
		{
			base.Render (batch, x, y);
			
			int nameFontHeight = name.Font.GetLineSize (name.FontSize, false, false);
			
			if (!name.Text.IsNullOrEmpty ())
			{
				if (Mirrored)
				{
					// The nameplate sits directly above the window, two thirds of a name line tall
					// and minWidth wide. It is flipped and right-aligned when mirrored.
					batch.Draw (nameplate, new Rectangle (x + Width - minWidth, y - (nameFontHeight * 2 / 3), minWidth, nameFontHeight * 2 / 3), default(Rectangle?), Engine.Colors.ConvoBackground * BackgroundOpacity * Opacity, 0, Vector2.Zero, SpriteEffects.FlipHorizontally, 0);
				}
				else
				{
					batch.Draw (nameplate, new Rectangle (x, y - (nameFontHeight * 2 / 3), minWidth, nameFontHeight * 2 / 3), Engine.Colors.ConvoBackground * BackgroundOpacity * Opacity);
				}
			}
			
			if (Character != null && Character.Portrait != null)
			{
				SourceTexture portrait = Character.Portrait.Texture;

				if (Mirrored)
				{
					// The portrait is centred on the window's side edge and rises a third of its
					// height above the top.
					batch.Draw (portrait, new Vector2 (x + Width - (portrait.Width / 2), y - portrait.Height / 3), Color.White * Opacity, SpriteEffects.FlipHorizontally);
				}
				else
				{
					batch.Draw (portrait, new Vector2 (x - (portrait.Width / 2), y - portrait.Height / 3), Color.White * Opacity);
				}
			}
			
			// The batch ends here because the triangle is drawn with raw primitives. EndRender is
			// left empty to match.
			batch.End ();

			// The tail is drawn only when the target lies more than 20 px below the window's
			// bottom.
			if (target.HasValue && target.Value.Y > y + Height + 20)
			{
				if (triangleVerts == null)
				{
					triangleVerts = new VertexPositionColor[3];
				}

				if (effect == null)
				{
					effect = new BasicEffect (batch.GraphicsDevice);
					effect.World = Matrix.Identity;
					effect.View = Matrix.Identity;
					effect.TextureEnabled = false;
					effect.VertexColorEnabled = true;
				}

				// This maps pixel coordinates to clip space with Y pointing down, the same space
				// the sprites use.
				var projection = Matrix.CreateOrthographicOffCenter (0, (float) batch.GraphicsDevice.Viewport.Width, (float) batch.GraphicsDevice.Viewport.Height, 0, 0, 1);
				effect.Projection = projection;

				BuildTriangle (Engine.Colors.ConvoBackground * BackgroundOpacity * Opacity, x, y);

				foreach (var pass in effect.CurrentTechnique.Passes)
				{
					pass.Apply ();
					batch.GraphicsDevice.DrawUserPrimitives (PrimitiveType.TriangleList, triangleVerts, 0, 1, VertexPositionColor.VertexDeclaration);
				}
			}
		}

		void BuildTriangle (Color color, int screenX, int screenY)
		{
			// The base is 32 px wide and spans 64–96 px in from the left edge, or from the right
			// edge when mirrored.
			triangleVerts [0].Position = new Vector3 ((Mirrored ? screenX + Width - 96 : screenX + 64), screenY + Height, 0);
			triangleVerts [0].Color = color;
			triangleVerts [1].Position = new Vector3 ((Mirrored ? screenX + Width - 64 : screenX + 96), screenY + Height, 0);
			triangleVerts [1].Color = color;

			var midpoint = (triangleVerts [0].Position + triangleVerts [1].Position) / 2;
			var endpoint = new Vector3 (target.Value.X, target.Value.Y, 0);

			// The tip stops 60% of the way from the base midpoint to the target, so the tail
			// points at the target without reaching it.
			triangleVerts [2].Position = Vector3.Lerp (midpoint, endpoint, 0.6f);
			triangleVerts [2].Color = color;
		}
		
		protected override void EndRender (SpriteBatch batch)
		{
		}
		
		public void SetPositionLerp (Point p)
		{
			SetPositionLerp (p.X, p.Y);
		}
		
		public void SetPositionLerp (int x, int y)
		{
			// Placing the window at the same fraction across the screen as the point keeps it
			// fully on screen. For example, with an 800 px screen, x=400 and a width of 200,
			// normX=0.5 and the left edge is 400−100=300, which centres the window.
			double normX = x / (double) GuiManager.ScreenWidth, normY = y / (double) GuiManager.ScreenHeight;
			
			SetPosition ((int) (GuiManager.ScreenWidth * normX - Width * normX), (int) (GuiManager.ScreenHeight * normY - Height * normY));
		}
		
		public override void Dispose ()
		{
			base.Dispose ();

			if (effect != null)
			{
				effect.Dispose ();
			}
		}
		
		public Point? Target
		{
			get
			{
				return target;
			}
			set
			{
				target = value;
				TargetChanged ();
			}
		}
		
		public string Text
		{
			get
			{
				return text.Text;
			}
			set
			{
				// The width is fixed before the text is assigned so that word wrap measures the
				// text against 300 px.
				text.SetWidth (maxTextWidth);
				text.Text = value;
				SetPositions ();
			}
		}
		
		public string DisplayName
		{
			get;
			set;
		}
		
		public Character Character
		{
			get
			{
				return character;
			}
			set
			{
				character = value;

				if (character != null)
				{
					// A non-empty DisplayName replaces the character's name, but only if it was
					// set before Character.
					name.Text = (DisplayName.IsNullOrEmpty ()) ? character.Name : DisplayName;
					name.FontColor = character.NameColor;
				}
				else
				{
					name.Text = "";
				}
			}
		}

		int portraitPadding
		{
			get
			{
				if (Character == null || Character.Portrait == null)
				{
					return 0;
				}

				int ?ret = Character.Portrait.Padding;

				// Without an explicit padding, the strip is half the normal portrait width minus
				// 16.
				return (ret.HasValue) ? ret.Value : Character.Portrait.Normal.Width / 2 - padding;
			}
		}
		
		public bool Mirrored
		{
			get
			{
				return mirrored;
			}
			set
			{
				mirrored = value;
				SetPositions ();
			}
		}
	}
}
