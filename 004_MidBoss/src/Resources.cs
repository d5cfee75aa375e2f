using System.Collections.Generic;
using System.IO;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

using MidBoss.Environments;
using MidBoss.Graphics;
using MidBoss.Graphics.Sprites;

using Galsavel.Framework.Xna;
using Galsavel.Framework.Xna.Audio;
using Galsavel.Framework.Xna.Fonts;

using Newtonsoft.Json;

using TextureFontLib;

namespace MidBoss
{
    /// <summary>
    /// Provides methods for sharing loaded textures.
    /// </summary>
    public static class Resources
    {
        /// <summary>
        /// The content manager being used to load resources.
        /// </summary>
        public static ContentManager Content
        {
            get
            {
                return content;
            }
        }

        /// <summary>
        /// Associates a keys with textures.
        /// </summary>
        private static Dictionary<string, SourceTexture> textures = new Dictionary<string, SourceTexture>();
        /// <summary>
        /// Associates keys with sprites.
        /// </summary>
        private static Dictionary<string, ISprite> sprites = new Dictionary<string, ISprite>();
        /// <summary>
        /// Associates keys with open fonts.
        /// </summary>
        private static Dictionary<string, Font> fonts = new Dictionary<string, Font>();
        /// <summary>
        /// Associates sound names with Sounds.
        /// </summary>
        private static Dictionary<string, Sound> sounds = new Dictionary<string, Sound>();
        /// <summary>
        /// Associates tileset paths with tilesets.
        /// </summary>
        private static Dictionary<TilesetKey, Tileset> tilesets = new Dictionary<TilesetKey, Tileset>();

        /// <summary>
        /// The ContentManager that will load resources.
        /// </summary>
        private static ContentManager content;

        /// <summary>
        /// Sets the <see cref="ContentManager" /> that will load resources.
        /// </summary>
        /// <param name="content">The <see cref="ContentManager" /> that will load resources.</param>
        public static void SetContentManager(ContentManager content)
        {
            Resources.content = content;
        }

        /// <summary>
        /// Associates a key with a texture.
        /// </summary>
        /// <param name="name">The name of the key to add.</param>
        /// <param name="texture">The texture to associate with the key.</param>
        public static void AddTexture(string name, SourceTexture texture)
        {
            // Replaces any texture already stored under the name. Sprites already built from the
            // old texture keep it.
            textures[name] = texture;
        }

        /// <summary>
        /// Associates a key with a sprite.
        /// </summary>
        /// <param name="name">The name of the key to add.</param>
        /// <param name="sprite">The texture to associate with the key.</param>
        public static void AddSprite(string name, ISprite sprite)
        {
            // Replaces any sprite stored under the name, including one built from a texture by
            // GetSprite.
            sprites[name] = sprite;
        }

        /// <summary>
        /// Adds a sound.
        /// </summary>
        /// <param name="name">The name of the sound to add.</param>
        /// <param name="sound">The sound to add.</param>
        public static void AddSound(string name, Sound sound)
        {
            sounds[name] = sound;
        }

        /// <summary>
        /// Adds a tileset.
        /// </summary>
        /// <param name="walkable">Whether or not the tileset is walkable.</param>
        /// <param name="graphic">The graphic of the tileset that is added.</param>
        /// <param name="tileset">The tileset to add.</param>
        public static void AddTileset(bool walkable, TileGraphic graphic, Tileset tileset)
        {
            AddTileset(new TilesetKey(walkable, graphic), tileset);
        }

        /// <summary>
        /// Adds a tileset.
        /// </summary>
        /// <param name="key">The key of the tileset to add.</param>
        /// <param name="tileset">The tileset to add.</param>
        public static void AddTileset(TilesetKey key, Tileset tileset)
        {
            tilesets[key] = tileset;
        }

        /// <summary>
        /// Whether or not a given texture exists.
        /// </summary>
        /// <param name="name">The name of the texture to check.</param>
        /// <returns>True if the texture with the given name exists, else false.</returns>
        public static bool ContainsTexture(string name)
        {
            return textures.ContainsKey(name);
        }

        /// <summary>
        /// Gets a texture.
        /// </summary>
        /// <param name="name">The name of the texture to get.</param>
        /// <returns>The texture with the given name.</returns>
        public static SourceTexture GetTexture(string name)
        {
            // Throws KeyNotFoundException for an unknown name; call ContainsTexture first when the
            // name may be missing.
            return textures[name];
        }

        /// <summary>
        /// Gets a font asset.
        /// </summary>
        /// <param name="name">The name of the font to get.</param>
        /// <returns>The font with the given name.</returns>
        public static Font GetFont(string name)
        {
            // Only fonts loaded through LoadFont are present; an unknown name throws
            // KeyNotFoundException.
            return fonts[name];
        }

        /// <summary>
        /// Gets a sprite for use in a <see cref="GameObject" />.
        /// </summary>
        /// <param name="name">The name of the sprite to get.</param>
        /// <returns>A sprite that has the provided name.</returns>
        public static ISprite GetSprite(string name)
        {
            if (sprites.ContainsKey(name))
            {
                // Stored sprites act as templates, so every request here gets its own clone and
                // per-instance state is never shared between callers.
                return sprites[name].Clone();
            }
            else if (textures.ContainsKey(name))
            {
                BasicSprite sprite = new BasicSprite(textures[name]);
                // The first request for a texture name caches this sprite and returns that same
                // instance; later requests for the name go through the clone branch above.
                sprites[name] = sprite;
                return sprite;
            }

            // Null when the name matches neither a sprite nor a texture.
            return null;
        }

        /// <summary>
        /// Gets a sound.
        /// </summary>
        /// <param name="name">The name of the sound to get.</param>
        /// <returns>The sound with the given name, or null if no sound with the given name exists.</returns>
        public static Sound GetSound(string name)
        {
            // Checked first because a null key makes the dictionary lookup throw.
            if (name == null)
            {
                return null;
            }

            if (!sounds.ContainsKey(name))
            {
                return null;
            }

            return sounds[name];
        }

        /// <summary>
        /// Loads font info from a JSON file.
        /// </summary>
        /// <param name="name">The name of the font to load.</param>
        /// <param name="file">The compiled JSON file that houses the font information.</param>
        /// <returns>The font information stored in the JSON file loaded.</returns>
        private static TextureFontInfo GetPixelFontInfo(string name, string file)
        {
            TextureFontInfo font = new TextureFontInfo();
            dynamic data = JsonConvert.DeserializeObject(File.ReadAllText(file));
            // Set General Font Properties
            font.Name = name;
            font.NameLength = name.Length;
            font.HSpace = (int)data.hspace; // Horizontal Space Between Characters
            font.VSpace = (int)data.vspace; // Vertical Space Between Characters
            font.Bold = (bool)data.bold; // Bold Option
            font.Italic = (bool)data.italic; // Italic Option
            font.PointSize = (float)data.size; // Font Size (In Points)
            font.LineSize = (int)data.linesize; // Size Of Every Line
            font.XOffset = (int)data.xoffset; // X Drawing Offset
            font.YOffset = (int)data.yoffset; // Y Drawing Offset

            // Set Glyph (Individual Character) Properties
            font.Glyphs = new Dictionary<char, Glyph>();
            for (int i = 0; i < data.glyphs.Count; i++)
            {
                Glyph q = new Glyph();
                dynamic gly = data.glyphs[i];
                // Only the first character of "chr" is used, and an empty string throws. If a
                // character appears twice, the later glyph wins.
                char c = ((string)gly.chr)[0];
                q.X = (int)gly.rect.x;
                q.Y = (int)gly.rect.y;
                q.Width = (int)gly.rect.width;
                q.Height = (int)gly.rect.height;
                q.Advance = (int)gly.advance;
                font.Glyphs[c] = q;
            }
            font.Characters = font.Glyphs.Keys.ToArray();
            // Counts distinct characters, which is fewer than the JSON glyph count when characters
            // repeat.
            font.CharNum = font.Characters.Length;
            return font;
        }

        /// <summary>
        /// Loads a texture-based font (pixel font) and creates a normal font object from it.
        /// </summary>
        /// <param name="manager">The content manager that will load the font.</param>
        /// <param name="name">The name of the font.</param>
        /// <param name="file">The path to the texture file (without extension). No need to include "fonts " in this string.
        /// The method will automatically look for a JSON file of the name "file.json", "file bold.json", "file italic.json", "file bold italic.json" (plus .png respectively) in the Content/fonts directory.</param>
        /// <returns>A font from the given bitmap font.</returns>
        private static Font LoadPixelFont(ContentManager manager, string name, string file)
        {
            TextureFont normal = null, bold = null, italic = null, boldItalic = null;

            // JSON files are read from disk under the content root, while textures are loaded
            // through the manager by asset name. For file "mono" the bold face reads "fonts/mono
            // bold.json" and loads asset "fonts/mono bold".
            var root = Path.Combine(manager.RootDirectory, "fonts");

            // Determine if the font exists
            if (File.Exists(Path.Combine(root, file + ".json")))
            {
                normal = new TextureFont(GetPixelFontInfo(name, Path.Combine(root, file + ".json")), manager.Load<Texture2D>(Path.Combine("fonts", file)));
            }
            if (File.Exists(Path.Combine(root, file + " bold.json")))
            {
                bold = new TextureFont(GetPixelFontInfo(name, Path.Combine(root, file + " bold.json")), manager.Load<Texture2D>(Path.Combine("fonts", file + " bold")));
            }
            if (File.Exists(Path.Combine(root, file + " italic.json")))
            {
                italic = new TextureFont(GetPixelFontInfo(name, Path.Combine(root, file + " italic.json")), manager.Load<Texture2D>(Path.Combine("fonts", file + " italic")));
            }
            if (File.Exists(Path.Combine(root, file + " bold italic.json")))
            {
                boldItalic = new TextureFont(GetPixelFontInfo(name, Path.Combine(root, file + " bold italic.json")), manager.Load<Texture2D>(Path.Combine("fonts", file + " bold italic")));
            }

            if (normal == null && bold == null && italic == null && boldItalic == null)
            {
                // Thrown only when none of the four variants has a JSON file.
                throw new FontNotFoundException(name);
            }

            // Missing styles fall back: bold and italic to normal, bold italic to bold and then to
            // normal. Any slot can still be null when normal is absent.
            Font font = new Font(name, normal, bold ?? normal, italic ?? normal, boldItalic ?? bold ?? normal);
            return font;
        }

        /// <summary>
        /// Loads a font.
        /// </summary>
        /// <param name="name">The name of the font to load.</param>
        /// <param name="filename">The name of the raw sprite font file.</param>
        /// <param name="specialGlyphs">A texture containing special and colored characters.</param>
        /// <param name="glyphs">A list of glyphs, which describe the special characters in the glyph texture.</param>
        /// <param name="isPixelFont">Whether or not the font is a JSON pixel-based font.</param>
        /// <returns>A loaded font.</returns>
        public static Font LoadFont(string name, string filename, Texture2D specialGlyphs = null, Dictionary<char, Glyph> glyphs = null, bool isPixelFont = false)
        {
            // The cache is keyed by name only, so a later call with the same name returns the
            // first font and ignores its filename, glyphs and pixel flag.
            if (!fonts.ContainsKey(name))
            {
                Font font;
                if (isPixelFont)
                {
                    // Uses the manager set by SetContentManager, which must have been called
                    // first.
                    font = LoadPixelFont(content, name, filename);
                }
                else
                {
                    font = Font.Load(content, name, "fonts/" + filename);
                }
                if (specialGlyphs != null && glyphs != null)
                {
                    List<TextureFont> fs = new List<TextureFont>() { font.GetFont(false, false), font.GetFont(true, false), font.GetFont(false, true), font.GetFont(true, true) };
                    // Missing styles fall back to the same TextureFont instance, so Distinct keeps
                    // a shared texture from being extended twice, which would append the special
                    // glyphs again and leave the offsets wrong.
                    foreach (TextureFont f in fs.Distinct())
                    {
                        // A style slot can hold null when the normal face is absent and was used
                        // as a fallback.
                        if (f != null)
                        {
                            // The special glyph texture is appended below the font texture. For a
                            // 128x64 font and 32x16 glyphs the new texture is 128x80, with the
                            // glyphs starting at row 64.
                            Texture2D n = new Texture2D(content.GetGraphicsDevice(), f.Texture.Width, f.Texture.Height + specialGlyphs.Height);
                            // Taken before the texture is replaced, because the glyph rows are
                            // shifted by the old height.
                            int height = f.Texture.Height;
                            Color[] d1 = new Color[f.Texture.Width * f.Texture.Height];
                            f.Texture.GetData(d1);
                            Color[] d2 = new Color[specialGlyphs.Width * specialGlyphs.Height];
                            specialGlyphs.GetData(d2);
                            n.SetData(0, new Rectangle(0, 0, f.Texture.Width, f.Texture.Height), d1, 0, d1.Length);
                            n.SetData(0, new Rectangle(0, f.Texture.Height, specialGlyphs.Width, specialGlyphs.Height), d2, 0, d2.Length);
                            f.Texture = n;
                            foreach (KeyValuePair<char, Glyph> pair in glyphs)
                            {
                                // Glyph positions are relative to the special glyph texture, so Y
                                // moves down by the old height; a glyph at Y=4 in the example
                                // lands at Y=68. Characters already in the font are overwritten.
                                f.Glyphs[pair.Key] = new Glyph(pair.Value.X, pair.Value.Y + height, pair.Value.Width, pair.Value.Height, pair.Value.Advance) { HasOwnColor = pair.Value.HasOwnColor };
                            }
                        }
                    }
                }
                fonts[name] = font;
            }

            return fonts[name];
        }

        /// <summary>
        /// Gets a tileset.
        /// </summary>
        /// <param name="walkable">Whether or not the tileset is walkable.</param>
        /// <param name="graphic">The graphic of the tileset to get.</param>
        /// <returns>A tileset with the provided path.</returns>
        public static Tileset GetTileset(bool walkable, TileGraphic graphic)
        {
            return GetTileset(new TilesetKey(walkable, graphic));
        }

        /// <summary>
        /// Gets a tileset.
        /// </summary>
        /// <param name="key">The key of the tileset to get.</param>
        /// <returns>A tileset.</returns>
        public static Tileset GetTileset(TilesetKey key)
        {
            // Null rather than an exception when no tileset matches the walkable flag and graphic.
            if (!tilesets.ContainsKey(key))
            {
                return null;
            }

            return tilesets[key];
        }
    }
}
