/*
 * Draws a wall from a direction-keyed set of full textures and a second set of short textures used
 * when the occludes flag is set. Only the plain SpriteBatch overloads draw; the pivot and rotation
 * overloads do nothing and hit-testing always fails. Copies share the dictionaries that Textures
 * and ShortTextures expose for filling.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Galsavel.Framework.Xna;
using Galsavel;
using Utility = MidBoss.MiscUtils;

namespace MidBoss {
	public class WallSprite : Graphics.ISprite {
		Dictionary<Direction, SourceTexture> textures;
		Dictionary<Direction, SourceTexture> shortTextures;
		bool _mirrored;

		public WallSprite() {
			textures = new Dictionary<Direction, SourceTexture>();
			shortTextures = new Dictionary<Direction, SourceTexture>();
		}
		/// <summary>
		/// Shares both dictionaries by reference, so textures added through one instance show up in
		/// the other; Mirrored is not copied.
		/// </summary>
		public WallSprite(WallSprite cloneSource) {
			this.textures = cloneSource.textures;
			this.shortTextures = cloneSource.shortTextures;
		}

		public void Render(SpriteBatch batch, Vector2 pos, Direction dir, Color color, bool occludes) {
			Render(batch, pos, dir, color, occludes, 0);
		}
		public void Render(SpriteBatch batch, Vector2 pos, Direction dir, Color color, bool occludes, float z) {
			SourceTexture texture = null;
			if(occludes) {
				if(shortTextures.ContainsKey(dir))
					texture = shortTextures[dir];
				// A short texture for another direction is used only when the full set also lacks
				// dir, so an exact full texture beats a generic short one.
				if(texture == null && !textures.ContainsKey(dir)) {
					texture = shortTextures.Values.FirstOrDefault();
					if(texture == null)
						texture = textures.Values.FirstOrDefault();
				}
			}
			if(texture == null) {
				if(textures.ContainsKey(dir))
					texture = textures[dir];
				if(texture == null) {
					texture = textures.Values.FirstOrDefault();
				}
			}
			if(texture == null)
				return;
			// The top-left is offset so the texture is centred horizontally on pos, with its
			// bottom edge one pixel above pos.Y.
			batch.Draw(texture, pos - new Vector2(texture.Width / 2, texture.Height + 1), null, color, 0, Vector2.Zero, 1, SpriteEffects.None, z);
		}
		public void Render(SpriteRot rot, PivotPoint pivot, Vector2 pos, Direction dir, Color color, float rotation, bool occludes, float z) {
		}
		public void Render(SpriteBatch batch, PivotPoint pivot, Vector2 pos, Direction dir, Color color, float rotation, bool occludes, float z) {
		}
		public bool IsMouseOver(Vector2 pos, Point mousePos) {
			return false;
		}

		public Graphics.ISprite Clone() {
			return new WallSprite(this);
		}
		
		public Dictionary<Direction, SourceTexture> Textures {
			get {
				return textures;
			}
		}
		public Dictionary<Direction, SourceTexture> ShortTextures {
			get {
				return shortTextures;
			}
		}

		public bool Mirrored {
			get { return _mirrored; }
			set { _mirrored = value; }
		}
		public SourceTexture Portrait {
			get {
				return textures.Values.FirstOrDefault();
			}
		}
		public bool Animated {
			get { return false; }
		}
	}
}
