/*
 * Draws a wall tile from per-direction textures, choosing between a full-height set and a short
 * set used when the wall occludes something, and falling back to any available texture when the
 * requested direction is missing. Only the SpriteBatch-based Render overloads without a pivot
 * work; the pivot-based ones and mouse hit-testing throw NotSupportedException. Clones share the
 * same texture dictionaries as their source, so textures added through Textures or ShortTextures
 * on one instance appear in every clone.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Galsavel.Framework.Xna;
using Microsoft.Xna.Framework.Graphics;

namespace MidBoss.Graphics.Sprites
{
    public class WallSprite : ISprite
    {
        /// <summary>
        /// Full-height textures keyed by facing; this set is also the last fallback for every
        /// lookup.
        /// </summary>
        private Dictionary<Direction, SourceTexture> textures;
        private Dictionary<Direction, SourceTexture> shortTextures;

        public WallSprite()
        {
            textures = new Dictionary<Direction, SourceTexture>();
            shortTextures = new Dictionary<Direction, SourceTexture>();
        }


        public WallSprite(WallSprite cloneSource)
        {
            textures = cloneSource.textures;
            shortTextures = cloneSource.shortTextures;
        }

        public void Render(SpriteBatch batch, Vector2 pos, Direction dir, Color color, bool occludes)
        {
            Render(batch, pos, dir, color, occludes, 0.0f);
        }

        /// <summary>
        /// When occluding with no short texture for dir but a full one present, the first block
        /// finds nothing and the second draws textures[dir]. If neither set has dir, the first
        /// short texture is used, then the first full one. Without occlusion only the full set is
        /// consulted.
        /// </summary>
        public void Render(SpriteBatch batch, Vector2 pos, Direction dir, Color color, bool occludes, float z)
        {
            SourceTexture text = null;

            //check the override one, if it's being occluded
            if (occludes) {
                if (shortTextures.ContainsKey(dir))
                    text = shortTextures[dir];

                if (text == null) {
                    if (!textures.ContainsKey(dir)) {
                        text = shortTextures.Values.FirstOrDefault();

                        if(text == null)
                            text = textures.Values.FirstOrDefault();
                    }
                }
            }

            if (text == null) {
                if (textures.ContainsKey(dir))
                    text = textures[dir];
                

                if (text == null)
                    text = textures.Values.FirstOrDefault();
            }

            // When no usable texture is found, nothing is drawn; for example, an empty full set
            // when not occluding draws nothing even if short textures exist.
            if (text == null)
                return;

            // The offset puts the texture's bottom-centre just above pos: a 32x48 texture at
            // (100,200) is drawn with its top-left at (84,151).
            batch.Draw(text,
                pos - new Vector2(text.Width / 2, text.Height + 1),
                null, color, 0f, Vector2.Zero, 1f, SpriteEffects.None, z);
        }


        #region ISprite Implements
        public void Render(SpriteRot rot, PivotPoint pivot, Vector2 pos, Direction dir, Color color, float rotation, bool occludes, float z)
        {
            throw new NotSupportedException();
        }

        public void Render(SpriteBatch batch, PivotPoint pivot, Vector2 pos, Direction dir, Color color, float rotation, bool occludes, float z)
        {
            throw new NotSupportedException();
        }

        public bool IsMouseOver(Vector2 pos, Point mousePos)
        {
            throw new NotSupportedException();
        }

        public ISprite Clone()
        {
            return new WallSprite(this);
        }

        public Dictionary<Direction, SourceTexture> Textures
        {
            get { return textures; }
        }

        public Dictionary<Direction, SourceTexture> ShortTextures
        {
            get { return shortTextures; }
        }

        public bool Mirrored
        {
            get;
            set;
        }

        public SourceTexture Portrait
        {
            get { return textures.Values.FirstOrDefault(); }
        }
        public bool Animated
        {
            get { return false; }
        }
        #endregion
    }
}
