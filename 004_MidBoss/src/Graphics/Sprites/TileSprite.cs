/*
 * TileSprite draws a tile from two per-direction texture maps, a full one and a short one used
 * when the tile occludes. Render picks a texture through a fixed fallback order and draws it with
 * its bottom centre at the given position. Clone and the copy constructor share both maps with the
 * source sprite instead of copying them.
 */
using Galsavel.Framework;
using Galsavel.Framework.Xna;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.Collections.Generic;
using System.Linq;

namespace MidBoss.Graphics.Sprites
{
    public class TileSprite : ISprite
    {
        private Dictionary<Direction, SourceTexture> textures, shortTextures;
        public TileSprite()
        {
            textures = new Dictionary<Direction, SourceTexture>();
            shortTextures = new Dictionary<Direction, SourceTexture>();
        }

        public TileSprite(TileSprite cloneSource)
        {
            // Only the dictionary references are copied, so textures added through Textures on a
            // clone also appear on the original.
            textures = cloneSource.textures;
            shortTextures = cloneSource.shortTextures;
        }

        public void Render(SpriteBatch batch, Vector2 pos, Direction dir, Color color, bool occludes)
        {
            Render(batch, pos, dir, color, occludes, 0f);
        }

        public void Render(SpriteBatch batch, Vector2 pos, Direction dir, Color color, bool occludes, float z)
        {
            SourceTexture texture = null;
            if (occludes)
            {
                // Short textures are tried only when the tile occludes and the short map has
                // entries; otherwise the full map is used directly.
                if (shortTextures != null && shortTextures.Count > 0)
                {
                    if (shortTextures.ContainsKey(dir))
                        texture = shortTextures[dir];
                    // If the short map lacks the direction but the full map has it, this block is
                    // skipped and the full texture for that direction is used below. For example,
                    // occluding with short={North} and full={East} for dir East draws full East.
                    // Only when neither map has the direction does the first short or full texture
                    // stand in.
                    if (texture == null && !textures.ContainsKey(dir))
                    {
                        texture = shortTextures.Values.FirstOrDefault();
                        if (texture == null)
                            texture = textures.Values.FirstOrDefault();
                    }
                }
            }
            if (texture == null)
            {
                if (textures.ContainsKey(dir))
                    texture = textures[dir];
                if (texture == null)
                    texture = textures.Values.FirstOrDefault();
            }
            // Rendering is silently skipped when both maps are empty.
            if (texture == null)
                return;
            var frame = texture.GetFrame();
            // The offset puts pos at the texture's bottom centre. A 32x48 texture at (100,200) is
            // drawn from (84,152).
            batch.Draw(frame, pos - new Vector2(texture.Width / 2, texture.Height), color: color, z: z);
        }

        public void Render(SpriteRot rot, PivotPoint pivot, Vector2 pos, Direction dir, Color color, float rotation, bool occludes, float z)
        {
        }

        public void Render(SpriteBatch batch, PivotPoint pivot, Vector2 pos, Direction dir, Color color, float rotation, bool occludes, float z)
        {
        }

        public bool IsMouseOver(Vector2 pos, Point mousePos)
        {
            return false;
        }

        public ISprite Clone()
        {
            return new TileSprite(this);
        }

        public Dictionary<Direction, SourceTexture> Textures
        {
            get
            {
                return textures;
            }
        }

        public Dictionary<Direction, SourceTexture> ShortTextures
        {
            get
            {
                return shortTextures;
            }
        }

        public bool Mirrored { get; set; }

        public SourceTexture Portrait => textures.Values.FirstOrDefault().GetFrame();

        /// <summary>
        /// This is true when any texture in either map is an AnimatedTexture.
        /// </summary>
        public bool Animated => textures.Values.Concat(shortTextures.Values).Any(t => t is AnimatedTexture);
    }
}
