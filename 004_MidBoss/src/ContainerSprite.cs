/*
 * Draws a container using one of two direction-keyed texture sets, the open set whenever Open is
 * true. Render resolves the facing through GetTexture and stores it in current before reading its
 * size, so Width, Height and IsMouseOver follow the last drawn texture. Both pivot modes put the
 * texture's bottom edge on pos.Y and differ only in the point that rotation turns around.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Galsavel;
using Galsavel.Collections;
using Galsavel.Framework;
using Galsavel.Framework.Xna;
using Galsavel.Framework.Xna.Graphics;
using Utility = MidBoss.MiscUtils;

namespace MidBoss {
	public class ContainerSprite : MidBoss.Graphics.ISprite {
		Dictionary<Direction, SourceTexture> textures;
		Dictionary<Direction, SourceTexture> openTextures;
		public int Width {
			get {
				return current.Width;
			}
			set {

			}
		}
		public int Height {
			get {
				return current.Height;
			}
			set {

			}
		}
		SourceTexture _current;

		/// <summary>
		/// Resolved lazily, so size queries before any Render use the default facing, which
		/// GetTexture maps to DownLeft. It is not refreshed when Open changes, only on the next
		/// Render.
		/// </summary>
		SourceTexture current {
			get {
				if(_current == null) {
					_current = GetTexture(Direction.None);
				}
				return _current;
			}
			set {
				_current = value;
			}
		}

		public ContainerSprite(Dictionary<Direction, SourceTexture> textures, Dictionary<Direction, SourceTexture> openTextures) {
			this.textures = textures;
			this.openTextures = openTextures;
		}

		public bool IsMouseOver(Vector2 pos, Point mousePos) {
			// The rectangle is centred horizontally on pos and reaches Height pixels upward from
			// pos.Y; a 32x48 texture at (100,200) gives x 84, y 152, 32 by 48.
			var loc = new Rectangle(Calc.Floor(pos.X - Width / 2), Calc.Floor(pos.Y - Height), Width, Height);
			return loc.Contains(mousePos);
		}
		public void Render(SpriteRot rot, PivotPoint pivot, Vector2 pos, Direction dir, Color color, float rotation, bool occludes, float z) {
			this.current = GetTexture(dir);
			Vector2 pivotPos, posAdj;
			// Feet: with Height 48 and TileHeight 32 the pivot y is 32 and the draw point is
			// pos.Y-16, so the bottom lands on pos.Y.
			if(pivot == PivotPoint.Feet) {
				pivotPos = new Vector2(current.Width / 2, current.Height - Engine.TileHeight / 2);
				posAdj = Vector2.Zero;
			} else {
				// Center: with the same numbers the pivot y is 24 and posAdj is -8, which again
				// puts the bottom on pos.Y.
				pivotPos = new Vector2(current.Width / 2, current.Height / 2);
				posAdj = new Vector2(0, Engine.TileHeight / 2 - pivotPos.Y);
			}
			// Mirrored is always false, so there is never a flip or negated rotation; depth is
			// passed negated here, unlike in the SpriteBatch overload.
			rot.DrawRotated(current, pos - new Vector2(0, Engine.TileHeight / 2) + posAdj, 
				Mirrored ? -rotation : rotation, pivotPos, color,
				Mirrored ? SpriteEffects.FlipHorizontally : SpriteEffects.None, -z);
		}
		public void Render(SpriteBatch batch, PivotPoint pivot, Vector2 pos, Direction dir, Color color,
			float rotation, bool occludes, float z) {
			this.current = GetTexture(dir);
			Vector2 pivotPos, posAdj;
			if(pivot == PivotPoint.Feet) {
				pivotPos = new Vector2(current.Width / 2, current.Height - Engine.TileHeight / 2);
				posAdj = Vector2.Zero;
			} else {
				pivotPos = new Vector2(current.Width / 2, current.Height / 2);
				posAdj = new Vector2(0, Engine.TileHeight / 2 - pivotPos.Y);
			}
			batch.Draw(current, pos - new Vector2(0, Engine.TileHeight / 2) + posAdj, null, color, 
				Mirrored ? -rotation : rotation, 
				pivotPos, 1,
				Mirrored ? SpriteEffects.FlipHorizontally : SpriteEffects.None, z);
		}
		public void Render(SpriteBatch batch, Vector2 pos, Direction dir, Color color, bool occludes) {
			Render(batch, pos, dir, color, occludes, 0);
		}
		public void Render(SpriteBatch batch, Vector2 pos, Direction dir, Color color, bool occludes, float z) {
			Render(batch, PivotPoint.Feet, pos, dir, color, 0, occludes, z);
		}

		/// <summary>
		/// Cardinal directions and any other value map to diagonals; a missing UpLeft falls back to
		/// DownRight and a missing UpRight to DownLeft. Each chain ends at DownLeft or DownRight,
		/// and those return the first texture in the chosen set, or null when the set is empty, if
		/// their own key is absent.
		/// </summary>
		public SourceTexture GetTexture(Direction dir) {
			var dict = Open ? openTextures : textures;
			switch(dir) {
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
					SourceTexture upLeftTexture;
					if(!dict.TryGetValue(Direction.UpLeft, out upLeftTexture)) {
						return GetTexture(Direction.DownRight);
					} else
						return upLeftTexture;
				case Direction.UpRight:
					SourceTexture upRightTexture;
					if(!dict.TryGetValue(Direction.UpRight, out upRightTexture)) {
						return GetTexture(Direction.DownLeft);
					} else
						return upRightTexture;
				case Direction.DownLeft:
					SourceTexture downLeftTexture;
					if(!dict.TryGetValue(Direction.DownLeft, out downLeftTexture)) {
						return dict.Values.FirstOrDefault();
					} else
						return downLeftTexture;
				case Direction.DownRight:
					SourceTexture downRightTexture;
					if(!dict.TryGetValue(Direction.DownRight, out downRightTexture)) {
						return dict.Values.FirstOrDefault();
					} else
						return downRightTexture;
			}
		}

		public SourceTexture Portrait {
			get {
				return GetTexture(Direction.DownLeft);
			}
		}

		public bool Open { get; set; }

		public bool Mirrored {
			get { return false; }
			set {}
		}

		/// <summary>
		/// The clone shares both dictionaries and starts closed, since Open is not copied.
		/// </summary>
		public MidBoss.Graphics.ISprite Clone() {
			return new ContainerSprite(textures, openTextures);
		}

		public bool Animated {
			get { return false; }
		}
	}
}
