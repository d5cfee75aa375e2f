/*
 * Draws a container that has two texture sets, one for closed and one for open, picked by the Open
 * flag. Each render call first resolves the requested facing to a texture through GetTexture,
 * which folds cardinal directions into the four diagonals and falls back when one is missing. That
 * texture is kept as the current texture. Width, Height and mouse hit-testing read it, so their
 * results follow the direction used by the most recent render.
 */
using System.Collections.Generic;
using System.Linq;
using Galsavel.Framework;
using Galsavel.Framework.Xna;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace MidBoss.Graphics.Sprites
{
	public class ContainerSprite : ISprite
	{
		Dictionary<Direction, SourceTexture> textures, openTextures;
		SourceTexture _current;
		/// <summary>
		/// Before any render, this lazily resolves Direction.None, which GetTexture's default case
		/// turns into DownLeft.
		/// </summary>
		SourceTexture current
		{
			get
			{
				return _current ?? (_current = GetTexture(Direction.None));
			}
			set
			{
				_current = value;
			}
		}

		public bool Open { get; set; }
		/// <summary>
		/// The setter ignores its value, because size always comes from the current texture. The
		/// same holds for Height.
		/// </summary>
		public int Width
		{
			get
			{
				return current.Width;
			}
			set
			{
			}
		}
		public int Height
		{
			get
			{
				return current.Height;
			}
			set
			{
			}
		}

		public ContainerSprite(Dictionary<Direction, SourceTexture> textures, Dictionary<Direction, SourceTexture> openTextures)
		{
			this.textures = textures;
			this.openTextures = openTextures;
		}

		public bool IsMouseOver(Vector2 pos, Point mousePos)
		{
			// The hit box is centred on pos.X with its bottom edge on pos.Y. For example, with
			// Width 32, Height 48 and pos (100, 200), the box is at x 84, y 152, size 32 by 48.
			var rect = new Rectangle(Calc.Floor(pos.X - (Width / 2)), Calc.Floor(pos.Y - Height), Width, Height);
			return rect.Contains(mousePos);
		}

		public void Render(SpriteRot rot, PivotPoint pivot, Vector2 pos, Direction dir, Color color, float rotation, bool occludes, float z)
		{
			this.current = GetTexture(dir);
			Vector2 origin;
			Vector2 extra;
			// Both pivots leave the unrotated bottom edge at pos.Y and differ only in the rotation
			// centre. With Feet, origin.Y is Height - TileHeight/2 and the draw point is pos.Y -
			// TileHeight/2. Otherwise, with Height 48, origin.Y is 24 and the draw point is pos.Y
			// - 24.
			if (pivot == PivotPoint.Feet)
			{
				origin = new Vector2(this.current.Width / 2, this.current.Height - (Engine.TileHeight / 2));
				extra = Vector2.Zero;
			}
			else
			{
				origin = new Vector2(this.current.Width / 2, this.current.Height / 2);
				extra = new Vector2(0, (Engine.TileHeight / 2) - origin.Y);
			}

			// Mirrored is always false here, so rotation passes through unchanged and no flip is
			// applied.
			rot.DrawRotated(this.current, pos - new Vector2(0, Engine.TileHeight / 2) + extra, Mirrored ? -rotation : rotation, origin, color, Mirrored ? SpriteEffects.FlipHorizontally : SpriteEffects.None, -z);
		}

		public void Render(SpriteBatch batch, PivotPoint pivot, Vector2 pos, Direction dir, Color color, float rotation, bool occludes, float z)
		{
			this.current = GetTexture(dir);
			Vector2 origin;
			Vector2 extra;
			if (pivot == PivotPoint.Feet)
			{
				origin = new Vector2(this.current.Width / 2, this.current.Height - (Engine.TileHeight / 2));
				extra = Vector2.Zero;
			}
			else
			{
				origin = new Vector2(this.current.Width / 2, this.current.Height / 2);
				extra = new Vector2(0, (Engine.TileHeight / 2) - origin.Y);
			}

			batch.Draw(this.current, pos - new Vector2(0, Engine.TileHeight / 2) + extra, null, color, Mirrored ? -rotation : rotation, origin, 1, Mirrored ? SpriteEffects.FlipHorizontally : SpriteEffects.None, z);
		}

		public void Render(SpriteBatch batch, Vector2 pos, Direction dir, Color color, bool occludes)
		{
			// This forwards with z 0, then with the Feet pivot and no rotation.
			Render(batch, pos, dir, color, occludes, 0);
		}

		public void Render(SpriteBatch batch, Vector2 pos, Direction dir, Color color, bool occludes, float z)
		{
			Render(batch, PivotPoint.Feet, pos, dir, color, 0, occludes, z);
		}

		public SourceTexture GetTexture(Direction dir)
		{
			// Each lookup below goes to the open or the closed set depending on Open at the time
			// of the call.
			var texDict = Open ? openTextures : textures;
			SourceTexture ret;
			switch (dir)
			{
			// Every path ends at DownLeft or DownRight, so the recursion stops within three calls.
			default:
				return GetTexture(Direction.DownLeft);

			case Direction.Up:
				return GetTexture(Direction.UpLeft);
			
			case Direction.Down:
				return GetTexture(Direction.DownRight);

			case Direction.Left:
				return GetTexture(Direction.DownLeft);

			case Direction.Right:
				return GetTexture(Direction.DownRight);

			case Direction.UpLeft:
				// A missing UpLeft falls to the opposite diagonal, DownRight. Likewise, a missing
				// UpRight falls to DownLeft.
				if (!texDict.TryGetValue(Direction.UpLeft, out ret))
					return GetTexture(Direction.DownRight);
				else
					return ret.GetFrame();

			case Direction.UpRight:
				if (!texDict.TryGetValue(Direction.UpRight, out ret))
					return GetTexture(Direction.DownLeft);
				else
					return ret.GetFrame();

			case Direction.DownLeft:
				if (!texDict.TryGetValue(Direction.DownLeft, out ret))
					return texDict.Values.FirstOrDefault();
				else
					return ret.GetFrame();

			case Direction.DownRight:
				if (!texDict.TryGetValue(Direction.DownRight, out ret))
					return texDict.Values.FirstOrDefault();
				else
					return ret.GetFrame();
			}
		}

		public SourceTexture Portrait
		{
			get
			{
				return GetTexture(Direction.DownLeft);
			}
		}

		public bool Mirrored
		{
			get
			{
				return false;
			}
			set
			{
				return;
			}
		}

		public ISprite Clone()
		{
			// The clone shares the same dictionaries and starts with Open false and no current
			// texture.
			var sprites = new ContainerSprite(textures, openTextures);
			return sprites;
		}

		public bool Animated
		{
			get
			{
				return false;
			}
		}
	}
}
