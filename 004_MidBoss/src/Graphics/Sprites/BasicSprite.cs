/*
 * Wraps one texture region as a sprite drawn through a SpriteBatch or a SpriteRot. It is anchored
 * at bottom-centre or around a pivot derived from Engine.TileHeight. Mirroring flips the image
 * horizontally and negates rotation. Cloning rebuilds a sprite over the same parent texture and
 * source rectangle.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Galsavel;
using Galsavel.Framework;
using Galsavel.Framework.Xna;

namespace MidBoss.Graphics.Sprites {
	public class BasicSprite : SourceTexture, ISprite, IHumanoidSprite {
		bool _mirrored;
		/// <summary>The texture drawn; itself unless a subclass swaps frames. Nothing is drawn when null.</summary>
		protected SourceTexture texture;

		/// <summary>
		/// Rebuilds over cloneFrom's parent, a Texture2D or a SourceTexture, using the rectangle
		/// from GetSource(false); any other parent gives null.
		/// </summary>
		public static BasicSprite FromSourceTexture(SourceTexture cloneFrom) {
			var parent = cloneFrom.Parent;
			if(parent is Texture2D) {
				return new BasicSprite((Texture2D)parent, cloneFrom.GetSource(false));
			} else if(parent is SourceTexture) {
				return new BasicSprite((SourceTexture)parent, cloneFrom.GetSource(false));
			}
			return null;
		}
		public BasicSprite(SourceTexture texture)
			: this(texture, Rectangle.Empty) {
		}
		public BasicSprite(SourceTexture texture, Rectangle source)
			: base(texture, source) {
			this.texture = this;
		}

		public BasicSprite(Texture2D texture)
			: this(texture, Rectangle.Empty) {
		}
		public BasicSprite(Texture2D texture, Rectangle source)
			: base(texture, source) {
			this.texture = this;
		}

		public virtual void Render(SpriteBatch batch, Vector2 pos, Direction dir, Color color, bool occludes) {
			if(texture == null) return;
			// pos is the bottom-centre: a 32x48 sprite at (100,200) gets its top-left at (84,152).
			// Width/2 is integer division.
			batch.Draw(texture, pos - new Vector2(Width / 2, Height), null, color, 0, Vector2.Zero, 1,
				Mirrored ? SpriteEffects.FlipHorizontally : SpriteEffects.None, 0);
		}

		/// <summary>
		/// Same placement, with z passed as layer depth, which only changes ordering when the batch
		/// sorts by depth.
		/// </summary>
		public virtual void Render(SpriteBatch batch, Vector2 pos, Direction dir, Color color, bool occludes, float z) {
			if(texture == null) return;
			batch.Draw(texture, pos - new Vector2(Width / 2, Height), null, color, 0, Vector2.Zero, 1,
				Mirrored ? SpriteEffects.FlipHorizontally : SpriteEffects.None, z);
		}

		public virtual void Render(SpriteBatch batch, PivotPoint pivot, Vector2 pos, Direction dir, Color color,
			float rotation, bool occludes, float z) {
			if(texture == null) return;
			Vector2 pivotPos, posAdj;
			// With a Feet pivot and TileHeight 16, a 48-high sprite has pivot Y 40. The draw point
			// is pos.Y-8, so the bottom lands on pos.Y.
			if(pivot == PivotPoint.Feet) {
				pivotPos = new Vector2(Width / 2, Height - Engine.TileHeight / 2);
				posAdj = Vector2.Zero;
			} else {
				// For a centre pivot, posAdj keeps the unrotated bottom on pos.Y: with height 48
				// the pivot Y is 24, posAdj is -16, and the centre sits at pos.Y-24.
				pivotPos = new Vector2(Width / 2, Height / 2);
				posAdj = new Vector2(0, Engine.TileHeight / 2 - pivotPos.Y);
			}
			// Rotation is negated when mirrored so the flipped image turns the matching way.
			batch.Draw(texture, pos - new Vector2(0, Engine.TileHeight / 2) + posAdj, null, color,
				Mirrored ? -rotation : rotation, pivotPos, 1,
				Mirrored ? SpriteEffects.FlipHorizontally : SpriteEffects.None, z);
		}
		public virtual void Render(SpriteRot rot, PivotPoint pivot, Vector2 pos, Direction dir, Color color,
			float rotation, bool occludes, float z) {
			if(texture == null) return;
			Vector2 pivotPos, posAdj;
			if(pivot == PivotPoint.Feet) {
				pivotPos = new Vector2(Width / 2, Height - Engine.TileHeight / 2);
				posAdj = Vector2.Zero;
			} else {
				pivotPos = new Vector2(Width / 2, Height / 2);
				posAdj = new Vector2(0, Engine.TileHeight / 2 - pivotPos.Y);
			}
			// Same layout through SpriteRot, but depth is passed as -z.
			rot.DrawRotated(texture, pos - new Vector2(0, Engine.TileHeight / 2) + posAdj,
				Mirrored ? -rotation : rotation, pivotPos, color, Mirrored ? SpriteEffects.FlipHorizontally : SpriteEffects.None, -z);
		}

		public virtual bool IsMouseOver(Vector2 pos, Point mousePos) {
			// Uses the bottom-centre box of the simple Render overloads and ignores pivot and
			// rotation.
			var loc = new Rectangle(Calc.Floor(pos.X - Width / 2), Calc.Floor(pos.Y - Height), Width, Height);
			return loc.Contains(mousePos);
		}

		public virtual ISprite Clone() {
			var clone = FromSourceTexture(this);
			// A null clone is returned as null.
			if(clone != null) clone.MouthPosition = MouthPosition;
			return clone;
		}

		/// <summary>
		/// The sprite serves as its own portrait unless a subclass overrides this.
		/// </summary>
		public virtual SourceTexture Portrait {
			get {
				return this;
			}
		}
		public bool Mirrored {
			get { return _mirrored; }
			set { _mirrored = value; }
		}
		public Point? MouthPosition { get; set; }
		public virtual bool Animated {
			get { return false; }
		}
	}
}
