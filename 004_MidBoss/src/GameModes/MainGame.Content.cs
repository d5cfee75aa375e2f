/*
 * Builds the game's whole set of drawable and audible assets in one static pass. It loads a few
 * image atlases and sound files through the content manager, cuts each atlas into named pixel
 * regions, and stores each result in the shared static Resources registry under a string key.
 * Later steps build composite sprites and tilesets by reading back keys stored earlier, so call
 * order matters: a name must be added before any GetTexture or GetSprite that uses it. The
 * GraphicsDevice is used once, for a generated one-pixel texture; everything else comes from files
 * under the content root. Character setup runs last, once everything else is registered.
 */
using System;
using System.IO;
using System.Linq;
using Galsavel.Framework.Xna;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MidBoss.Convo;
using MidBoss.Environments;
using MidBoss.Graphics;
using MidBoss.Graphics.Sprites;
namespace MidBoss.GameModes
{
    public partial class MainGame:
        SteppedGameMode,
        IMidBossGameMode
    {
        #region Initialization
        /// <summary>
        /// Must run after the GraphicsDevice exists, because it creates a texture on it, and before
        /// anything reads these assets from Resources by name. It is static and keeps no state of
        /// its own; everything it builds goes into Resources, so calling it twice would add every
        /// key a second time. Any load or lookup that throws stops the method partway, leaving
        /// every later section unregistered.
        /// </summary>
        public static void InitializeGraphics(GraphicsDevice GraphicsDevice,
            ContentManagerEx Content)
        {
            // The Log lines split the method into phases: tiles, tilesets, entities, status
            // effects, widgets, abilities, sounds, particles, items and characters. A log that
            // ends after one of these messages points at the section whose load failed.
            Log.WriteLine("Initializing graphics");
            
            #region textures
            // Misc
            Log.WriteLine("Loading tiles");
            // tiles_tex is the loaded wrapper, not its raw Texture2D. It goes straight into
            // SourceTexture for each region below, while the acid floor animation reads
            // tiles_tex.Texture because AnimatedTexture is given the underlying texture. All the
            // path, wall, stair, door, portcullis, tileset and smear regions in this method are
            // cut from this one image.
            var tiles_tex = Content.LoadTexture("textures\\tiles");
            // A 1×1 texture is created directly on the GraphicsDevice, which is the only reason
            // this method needs the device. Drawing it scaled over any rectangle with a colour
            // tint gives a solid block of that tint.
            var white_px = new Texture2D(GraphicsDevice, 1, 1);
            // SetData needs exactly one Color per texel, so the array has one element for the
            // single texel. White is used because a white texel multiplied by a draw tint gives
            // exactly the tint colour.
            white_px.SetData(new[]{Color.White});
            // Wrapped with the one-argument SourceTexture constructor, which takes no region,
            // unlike the atlas slices that follow. The whole 1×1 texture is the texture.
            Resources.AddTexture("white_pixel", new SourceTexture(white_px));
            // Each Rectangle is (x, y, width, height) in atlas pixels. The flat tiles are all 64
            // wide by 31 tall. path_eastwest at (0, 448) covers x 0–63 and y 448–478, and the next
            // path piece starts at x 64, so the four path variants sit side by side in one row.
            Resources.AddTexture("path_eastwest", new SourceTexture(tiles_tex,
                new Rectangle(0, 448, 64, 31)));
            Resources.AddTexture("path_northsouth", new SourceTexture(tiles_tex,
                new Rectangle(64, 448, 64, 31)));
            Resources.AddTexture("path_leftright", new SourceTexture(tiles_tex,
                new Rectangle(128, 448, 64, 31)));
            Resources.AddTexture("path_updown", new SourceTexture(tiles_tex,
                new Rectangle(192, 448, 64, 31)));
            // path_end starts a second row at y 480, 32 pixels below the path row: a 31-pixel tile
            // plus one spare pixel line. The acid animation frames below use the same 32-pixel
            // pitch at y 512, 544 and 576.
            Resources.AddTexture("path_end", new SourceTexture(tiles_tex,
                new Rectangle(0, 480, 64, 31)));
            // blanktile, floor and voidtile take the first atlas row at x 0, 64 and 128. floor and
            // voidtile are read back by name when the Walkable and Void tilesets are built, so
            // those two keys must keep their exact spelling.
            Resources.AddTexture("blanktile", new SourceTexture(tiles_tex,
                new Rectangle(0, 0, 64, 31)));
            Resources.AddTexture("floor", new SourceTexture(tiles_tex,
                new Rectangle(64, 0, 64, 31)));
            Resources.AddTexture("voidtile", new SourceTexture(tiles_tex,
                new Rectangle(128, 0, 64, 31)));
            // targettile shares the y 480 row with path_end and sits one 64-pixel cell to its
            // right.
            Resources.AddTexture("targettile", new SourceTexture(tiles_tex,
                new Rectangle(64, 480, 64, 31)));
            
            // Wall
            Resources.AddTexture("wall_t_e", new SourceTexture(tiles_tex,
                new Rectangle(64, 32, 64, 90)));
            // Wall pieces come in two families, each a row of three 64-pixel columns at x 0, 64
            // and 128. The _t_ keys are cut from y 32 and 123, the _s_ keys from y 214 and 305.
            // The pieces ending in e, s and se are 90 pixels tall; those ending in n, w and nw are
            // 102 pixels tall.
            Resources.AddTexture("wall_t_s", new SourceTexture(tiles_tex,
                new Rectangle(0, 32, 64, 90)));
            Resources.AddTexture("wall_t_se", new SourceTexture(tiles_tex,
                new Rectangle(128, 32, 64, 90)));
            Resources.AddTexture("wall_t_n", new SourceTexture(tiles_tex,
                new Rectangle(64, 123, 64, 102)));
            Resources.AddTexture("wall_t_w", new SourceTexture(tiles_tex,
                new Rectangle(0, 123, 64, 102)));
            Resources.AddTexture("wall_t_nw", new SourceTexture(tiles_tex,
                new Rectangle(128, 123, 64, 102)));
            
            // The _s_ family repeats the _t_ column layout 182 pixels further down the sheet (32 +
            // 182 = 214, 123 + 182 = 305). Its se and nw cells start 12 pixels lower than their
            // row neighbours, at 226 and 317.
            Resources.AddTexture("wall_s_e", new SourceTexture(tiles_tex,
                new Rectangle(64, 214, 64, 90)));
            Resources.AddTexture("wall_s_s", new SourceTexture(tiles_tex,
                new Rectangle(0, 214, 64, 90)));
            Resources.AddTexture("wall_s_se", new SourceTexture(tiles_tex,
                new Rectangle(128, 226, 64, 90)));
            Resources.AddTexture("wall_s_n", new SourceTexture(tiles_tex,
                new Rectangle(64, 305, 64, 102)));
            Resources.AddTexture("wall_s_w", new SourceTexture(tiles_tex,
                new Rectangle(0, 305, 64, 102)));
            Resources.AddTexture("wall_s_nw", new SourceTexture(tiles_tex,
                new Rectangle(128, 317, 64, 102)));
            
            // Stairs
            Resources.AddTexture("stairs_up_t_ns", new SourceTexture(tiles_tex,
                new Rectangle(192, 32, 64, 90)));
            // Stair art is laid out in column pairs, each cell 64×90: up stairs at x 192 and 256,
            // down stairs at x 320 and 384. In each pair the first column holds the _ns view and
            // the second the _ew view. Row y 32 holds the _t_ version and row y 135 the _s_
            // version.
            Resources.AddTexture("stairs_up_s_ns", new SourceTexture(tiles_tex,
                new Rectangle(192, 135, 64, 90)));
            Resources.AddTexture("stairs_up_t_ew", new SourceTexture(tiles_tex,
                new Rectangle(256, 32, 64, 90)));
            Resources.AddTexture("stairs_up_s_ew", new SourceTexture(tiles_tex,
                new Rectangle(256, 135, 64, 90)));
            
            // The eight stair keys registered here are read back by exact name when the stairs_up
            // and stairs_down TileSprites are built further down, so renaming one requires
            // changing both places.
            Resources.AddTexture("stairs_down_t_ns", new SourceTexture(tiles_tex,
                new Rectangle(320, 32, 64, 90)));
            Resources.AddTexture("stairs_down_s_ns", new SourceTexture(tiles_tex,
                new Rectangle(320, 135, 64, 90)));
            Resources.AddTexture("stairs_down_t_ew", new SourceTexture(tiles_tex,
                new Rectangle(384, 32, 64, 90)));
            Resources.AddTexture("stairs_down_s_ew", new SourceTexture(tiles_tex,
                new Rectangle(384, 135, 64, 90)));
            
            // Doors
            Resources.AddTexture("door_closed_t_ns", new SourceTexture(tiles_tex,
                new Rectangle(192, 225, 64, 95)));
            // Door cells are 64×95 and reuse the stair columns from 192 to 384. Closed doors are
            // at 192 (_ns) and 256 (_ew), open doors at 320 and 384. The _t_ row starts at y 225
            // and the _s_ row at y 320, exactly one 95-pixel cell lower.
            Resources.AddTexture("door_closed_t_ew", new SourceTexture(tiles_tex,
                new Rectangle(256, 225, 64, 95)));
            Resources.AddTexture("door_open_t_ns", new SourceTexture(tiles_tex,
                new Rectangle(320, 225, 64, 95)));
            Resources.AddTexture("door_open_t_ew", new SourceTexture(tiles_tex,
                new Rectangle(384, 225, 64, 95)));
            Resources.AddTexture("door_closed_s_ns", new SourceTexture(tiles_tex,
                new Rectangle(192, 320, 64, 95)));
            Resources.AddTexture("door_closed_s_ew", new SourceTexture(tiles_tex,
                new Rectangle(256, 320, 64, 95)));
            Resources.AddTexture("door_open_s_ns", new SourceTexture(tiles_tex,
                new Rectangle(320, 320, 64, 95)));
            Resources.AddTexture("door_open_s_ew", new SourceTexture(tiles_tex,
                new Rectangle(384, 320, 64, 95)));
            
            // Portcullis _t_ cells are 64×96 starting at y 582. The _s_ cells are only 62 tall and
            // start at y 616. Both end on pixel row 677 (582 + 96 − 1 and 616 + 62 − 1), so the
            // two versions share a bottom edge while the _s_ art is 34 pixels shorter.
            Resources.AddTexture("portcullis_t_ns", new SourceTexture(tiles_tex,
                new Rectangle(256, 582, 64, 96)));
            Resources.AddTexture("portcullis_t_ew", new SourceTexture(tiles_tex,
                new Rectangle(320, 582, 64, 96)));
            Resources.AddTexture("portcullis_s_ns", new SourceTexture(tiles_tex,
                new Rectangle(384, 616, 64, 62)));
            Resources.AddTexture("portcullis_s_ew", new SourceTexture(tiles_tex,
                new Rectangle(448, 616, 64, 62)));
            
            // Animated textures
            Resources.AddTexture("floor_acid", new AnimatedTexture(
                tiles_tex.Texture,
                TimeSpan.FromSeconds(0.12),
                new Rectangle(0, 512, 64, 31),
                new Rectangle(64, 512, 64, 31),
                new Rectangle(128, 512, 64, 31),
                new Rectangle(192, 512, 64, 31),
                new Rectangle(256, 512, 64, 31),
                new Rectangle(320, 512, 64, 31),
                new Rectangle(384, 512, 64, 31),
                new Rectangle(448, 512, 64, 31),
                new Rectangle(0, 544, 64, 31),
                new Rectangle(64, 544, 64, 31),
                new Rectangle(128, 544, 64, 31),
                new Rectangle(192, 544, 64, 31),
                new Rectangle(256, 544, 64, 31),
                new Rectangle(320, 544, 64, 31),
                new Rectangle(384, 544, 64, 31),
                new Rectangle(448, 544, 64, 31),
                new Rectangle(0, 576, 64, 31),
                new Rectangle(64, 576, 64, 31)));
            
            // Composed Sprites
            var sprite = new TileSprite();
            // Builds a TileSprite from textures registered above, so every GetTexture here depends
            // on its matching AddTexture having already run. Opposite diagonals share a picture:
            // UpRight and DownLeft get the _ns art, DownRight and UpLeft the _ew art. That way
            // four directions need only two images per variant.
            sprite.Textures[Direction.UpRight] = Resources.GetTexture("stairs_up_t_ns");
            sprite.Textures[Direction.DownLeft] = Resources.GetTexture("stairs_up_t_ns");
            sprite.Textures[Direction.DownRight] = Resources.GetTexture("stairs_up_t_ew");
            sprite.Textures[Direction.UpLeft] = Resources.GetTexture("stairs_up_t_ew");
            // The _s_ images fill ShortTextures with the same direction pairing as Textures, so
            // each of the four directions has one entry in each table.
            sprite.ShortTextures[Direction.UpRight] = Resources.GetTexture("stairs_up_s_ns");
            sprite.ShortTextures[Direction.DownLeft] = Resources.GetTexture("stairs_up_s_ns");
            sprite.ShortTextures[Direction.DownRight] = Resources.GetTexture("stairs_up_s_ew");
            sprite.ShortTextures[Direction.UpLeft] = Resources.GetTexture("stairs_up_s_ew");
            // The sprite is stored under stairs_up. The variable then receives a new TileSprite
            // before each following block, so the four direction slots are filled again from
            // scratch for each name.
            Resources.AddSprite("stairs_up", sprite);
            
            // Same four-direction pattern as stairs_up, using the down-stair cells at x 320 and
            // 384.
            sprite = new TileSprite();
            sprite.Textures[Direction.UpRight] = Resources.GetTexture("stairs_down_t_ns");
            sprite.Textures[Direction.DownLeft] = Resources.GetTexture("stairs_down_t_ns");
            sprite.Textures[Direction.DownRight] = Resources.GetTexture("stairs_down_t_ew");
            sprite.Textures[Direction.UpLeft] = Resources.GetTexture("stairs_down_t_ew");
            sprite.ShortTextures[Direction.UpRight] = Resources.GetTexture("stairs_down_s_ns");
            sprite.ShortTextures[Direction.DownLeft] = Resources.GetTexture("stairs_down_s_ns");
            sprite.ShortTextures[Direction.DownRight] = Resources.GetTexture("stairs_down_s_ew");
            sprite.ShortTextures[Direction.UpLeft] = Resources.GetTexture("stairs_down_s_ew");
            Resources.AddSprite("stairs_down", sprite);
            
            // The open and closed door sprites are registered as separate names, each complete by
            // itself. Nothing here links them, so a caller picks one by name.
            sprite = new TileSprite();
            sprite.Textures[Direction.UpRight] = Resources.GetTexture("door_open_t_ns");
            sprite.Textures[Direction.DownLeft] = Resources.GetTexture("door_open_t_ns");
            sprite.Textures[Direction.DownRight] = Resources.GetTexture("door_open_t_ew");
            sprite.Textures[Direction.UpLeft] = Resources.GetTexture("door_open_t_ew");
            sprite.ShortTextures[Direction.UpRight] = Resources.GetTexture("door_open_s_ns");
            sprite.ShortTextures[Direction.DownLeft] = Resources.GetTexture("door_open_s_ns");
            sprite.ShortTextures[Direction.DownRight] = Resources.GetTexture("door_open_s_ew");
            sprite.ShortTextures[Direction.UpLeft] = Resources.GetTexture("door_open_s_ew");
            Resources.AddSprite("door_open", sprite);
            
            sprite = new TileSprite();
            sprite.Textures[Direction.UpRight] = Resources.GetTexture("door_closed_t_ns");
            sprite.Textures[Direction.DownLeft] = Resources.GetTexture("door_closed_t_ns");
            sprite.Textures[Direction.DownRight] = Resources.GetTexture("door_closed_t_ew");
            sprite.Textures[Direction.UpLeft] = Resources.GetTexture("door_closed_t_ew");
            sprite.ShortTextures[Direction.UpRight] = Resources.GetTexture("door_closed_s_ns");
            sprite.ShortTextures[Direction.DownLeft] = Resources.GetTexture("door_closed_s_ns");
            sprite.ShortTextures[Direction.DownRight] = Resources.GetTexture("door_closed_s_ew");
            sprite.ShortTextures[Direction.UpLeft] = Resources.GetTexture("door_closed_s_ew");
            Resources.AddSprite("door_closed", sprite);
            
            // The portcullis sprite pairs the 96-pixel _t_ art in Textures with the 62-pixel _s_
            // art in ShortTextures. Its two tables therefore differ in height as well as in image.
            sprite = new TileSprite();
            sprite.Textures[Direction.UpRight] = Resources.GetTexture("portcullis_t_ns");
            sprite.Textures[Direction.DownLeft] = Resources.GetTexture("portcullis_t_ns");
            sprite.Textures[Direction.DownRight] = Resources.GetTexture("portcullis_t_ew");
            sprite.Textures[Direction.UpLeft] = Resources.GetTexture("portcullis_t_ew");
            sprite.ShortTextures[Direction.UpRight] = Resources.GetTexture("portcullis_s_ns");
            sprite.ShortTextures[Direction.DownLeft] = Resources.GetTexture("portcullis_s_ns");
            sprite.ShortTextures[Direction.DownRight] = Resources.GetTexture("portcullis_s_ew");
            sprite.ShortTextures[Direction.UpLeft] = Resources.GetTexture("portcullis_s_ew");
            Resources.AddSprite("portcullis", sprite);
            
            // Unlike the uniform-speed form, each Frame here carries its own duration. The 25
            // frames take 10.61 s in total. The region at (0, 0) appears seven times and holds for
            // 9.1 s of that (2.0 + 0.9 + 1.5 + 2.0 + 1.0 + 1.5 + 0.2). The other 64×80 cells show
            // for 0.03 s to 0.5 s each between those holds. The sheet is a separate file, and its
            // path is joined with Path.Combine, which uses the platform's separator.
            var glitch = new AnimatedTexture(Content.LoadTexture(Path.Combine("textures", "sorewahimitsudesu")).Texture,
                new Frame(TimeSpan.FromSeconds(2.0), new Rectangle(0, 0, 64, 80)),
                new Frame(TimeSpan.FromSeconds(0.05), new Rectangle(64, 0, 64, 80)),
                new Frame(TimeSpan.FromSeconds(0.9), new Rectangle(0, 0, 64, 80)),
                new Frame(TimeSpan.FromSeconds(0.08), new Rectangle(128, 0, 64, 80)),
                new Frame(TimeSpan.FromSeconds(0.05), new Rectangle(192, 0, 64, 80)),
                new Frame(TimeSpan.FromSeconds(1.5), new Rectangle(0, 0, 64, 80)),
                new Frame(TimeSpan.FromSeconds(0.05), new Rectangle(256, 0, 64, 80)),
                new Frame(TimeSpan.FromSeconds(0.1), new Rectangle(320, 0, 64, 80)),
                new Frame(TimeSpan.FromSeconds(0.07), new Rectangle(384, 0, 64, 80)),
                new Frame(TimeSpan.FromSeconds(0.03), new Rectangle(448, 0, 64, 80)),
                new Frame(TimeSpan.FromSeconds(0.05), new Rectangle(0, 80, 64, 80)),
                new Frame(TimeSpan.FromSeconds(0.05), new Rectangle(64, 80, 64, 80)),
                new Frame(TimeSpan.FromSeconds(2.0), new Rectangle(0, 0, 64, 80)),
                new Frame(TimeSpan.FromSeconds(0.05), new Rectangle(128, 80, 64, 80)),
                new Frame(TimeSpan.FromSeconds(1.0), new Rectangle(0, 0, 64, 80)),
                new Frame(TimeSpan.FromSeconds(0.08), new Rectangle(192, 80, 64, 80)),
                new Frame(TimeSpan.FromSeconds(1.5), new Rectangle(0, 0, 64, 80)),
                new Frame(TimeSpan.FromSeconds(0.1), new Rectangle(256, 80, 64, 80)),
                new Frame(TimeSpan.FromSeconds(0.05), new Rectangle(320, 80, 64, 80)),
                new Frame(TimeSpan.FromSeconds(0.5), new Rectangle(384, 80, 64, 80)),
                new Frame(TimeSpan.FromSeconds(0.07), new Rectangle(448, 80, 64, 80)),
                new Frame(TimeSpan.FromSeconds(0.03), new Rectangle(0, 160, 64, 80)),
                new Frame(TimeSpan.FromSeconds(0.2), new Rectangle(0, 0, 64, 80)),
                new Frame(TimeSpan.FromSeconds(0.05), new Rectangle(64, 160, 64, 80)),
                new Frame(TimeSpan.FromSeconds(0.05), new Rectangle(128, 160, 64, 80)));
            // Only the finished animation gets a name; the sheet it was cut from is not registered
            // as a texture.
            Resources.AddTexture("glitch_door", glitch);
            #endregion
            
            #region Tilesets
            // Each AddTileset call keys a tileset by a flag and a TileGraphic value. The first two
            // wrap textures fetched by name in a SimpleTileset, so floor and voidtile must have
            // been added before this point.
            Log.WriteLine("Loading tilesets");
            Resources.AddTileset(true, TileGraphic.Walkable, new SimpleTileset(
                Resources.GetTexture("floor")));
            Resources.AddTileset(true, TileGraphic.Void, new SimpleTileset(
                Resources.GetTexture("voidtile")));
            
            // Chasm, Acid and Carpet wrap new regions of tiles_tex that are not added as named
            // textures anywhere in this method. They can be reached only through their tilesets.
            Resources.AddTileset(true, TileGraphic.Chasm, new SimpleTileset(new
                SourceTexture(tiles_tex, new Rectangle(0, 608, 64, 31))));
            
            // The Acid tileset uses one still region at (64, 608), not the floor_acid animation
            // registered above. That animation has 18 frames at 0.12 s each, or 2.16 s for one
            // pass through all of them.
            Resources.AddTileset(true, TileGraphic.Acid, new SimpleTileset(new
                SourceTexture(tiles_tex, new Rectangle(64, 608, 64, 31))));
            
            // Carpet takes the fourth cell of the first atlas row at x 192, next to blanktile,
            // floor and voidtile at 0, 64 and 128.
            Resources.AddTileset(true, TileGraphic.Carpet, new SimpleTileset(new
                SourceTexture(tiles_tex, new Rectangle(192, 0, 64, 31))));
            
            // The Tileset-based sets take a large 448×224 block instead of a single tile: 7
            // columns of 64 and 7 rows of 32 pixels. The four blocks are stacked in one column at
            // x 512, at y 0, 224, 448 and 672, so block n starts at y 224·n.
            var wool_texture = new SourceTexture(tiles_tex, new Rectangle(512, 0,
                448, 224));
            // Tileset also receives a file path built by appending a backslash-separated relative
            // path to the content root. Wool, GreyCarpet and GreenCarpet all point at the same
            // carpet.xml, so they share whatever that file supplies and differ only in which pixel
            // block they are given.
            Resources.AddTileset(true, TileGraphic.Wool, new Tileset(wool_texture,
                Content.RootDirectory + "\\textures\\carpet.xml"));
            
            var grey_texture = new SourceTexture(tiles_tex, new Rectangle(512, 224,
                448, 224));
            Resources.AddTileset(true, TileGraphic.GreyCarpet, new Tileset(grey_texture,
                Content.RootDirectory + "\\textures\\carpet.xml"));
            
            var green_texture = new SourceTexture(tiles_tex, new Rectangle(512, 448,
                448, 224));
            Resources.AddTileset(true, TileGraphic.GreenCarpet, new Tileset(green_texture,
                Content.RootDirectory + "\\textures\\carpet.xml"));
            
            var cobble_texture = new SourceTexture(tiles_tex, new Rectangle(512, 672,
                448, 224));
            // Cobblestone uses the fourth block in the same column, at y 672, and reads cobble.xml
            // instead of carpet.xml.
            Resources.AddTileset(true, TileGraphic.Cobblestone, new Tileset(cobble_texture,
                Content.RootDirectory + "\\textures\\cobble.xml"));
            
            // The 3×3 array is filled in a scattered order, but each of its nine cells gets
            // exactly one region before the array is passed on, so none is left null. Every region
            // is 64×38 on a 39-pixel row pitch (y 640, 679, 718): four at y 640, four at y 679 and
            // the ninth at (0, 718).
            var ctileset = new SourceTexture[3, 3];
            ctileset[0, 0] = new SourceTexture(tiles_tex, new Rectangle(0, 640, 64, 38));
            ctileset[0, 1] = new SourceTexture(tiles_tex, new Rectangle(64, 640, 64, 38));
            ctileset[0, 2] = new SourceTexture(tiles_tex, new Rectangle(128, 640, 64, 38));
            ctileset[1, 2] = new SourceTexture(tiles_tex, new Rectangle(192, 640, 64, 38));
            ctileset[2, 2] = new SourceTexture(tiles_tex, new Rectangle(0, 679, 64, 38));
            ctileset[1, 0] = new SourceTexture(tiles_tex, new Rectangle(64, 679, 64, 38));
            ctileset[2, 0] = new SourceTexture(tiles_tex, new Rectangle(128, 679, 64, 38));
            ctileset[2, 1] = new SourceTexture(tiles_tex, new Rectangle(192, 679, 64, 38));
            ctileset[1, 1] = new SourceTexture(tiles_tex, new Rectangle(0, 718, 64, 38));
            // This is the only AddTileset call that passes false. It reuses TileGraphic.Wool,
            // which already has a Tileset registered under true, so Wool ends up with one entry
            // for each flag value.
            Resources.AddTileset(false, TileGraphic.Wool, new CratefishKingTileset(ctileset));
            
            #endregion
            
            #region Maps
            // Miscellaneous
            Resources.AddTexture("texture_void", Content.LoadTexture("textures\\void"));
            // Background images like these are added straight from LoadTexture with no region, so
            // each is registered at its full file size rather than as an atlas slice.
            Resources.AddTexture("texture_black_clouds", Content.LoadTexture("textures\\black_clouds"));
            Resources.AddTexture("texture_fireportal_bg", Content.LoadTexture("textures\\fireportal_background"));
            Resources.AddTexture("texture_fireportal_clouds", Content.LoadTexture("textures\\fireportal_clouds"));
            // The smear regions are 64×32 cells. The large a and b sets each fill a row of four
            // (top, left, right, bottom) at y 757 and 789, and the two small ones share the row at
            // y 821.
            Resources.AddTexture("texture_smear_lg_a_top", new SourceTexture(tiles_tex, new Rectangle(0, 757, 64, 32)));
            Resources.AddTexture("texture_smear_lg_a_left", new SourceTexture(tiles_tex, new Rectangle(64, 757, 64, 32)));
            Resources.AddTexture("texture_smear_lg_a_right", new SourceTexture(tiles_tex, new Rectangle(128, 757, 64, 32)));
            Resources.AddTexture("texture_smear_lg_a_bottom", new SourceTexture(tiles_tex, new Rectangle(192, 757, 64, 32)));
            Resources.AddTexture("texture_smear_lg_b_top", new SourceTexture(tiles_tex, new Rectangle(0, 789, 64, 32)));
            Resources.AddTexture("texture_smear_lg_b_left", new SourceTexture(tiles_tex, new Rectangle(64, 789, 64, 32)));
            Resources.AddTexture("texture_smear_lg_b_right", new SourceTexture(tiles_tex, new Rectangle(128, 789, 64, 32)));
            Resources.AddTexture("texture_smear_lg_b_bottom", new SourceTexture(tiles_tex, new Rectangle(192, 789, 64, 32)));
            Resources.AddTexture("texture_smear_sm_a", new SourceTexture(tiles_tex, new Rectangle(0, 821, 64, 32)));
            Resources.AddTexture("texture_smear_sm_b", new SourceTexture(tiles_tex, new Rectangle(64, 821, 64, 32)));
            #endregion
            
            #region Actors
            // Everything from here to the Statuses region is cut from the entities sheet loaded on
            // the next line.
            Log.WriteLine("Loading entities");
            // Only the raw Texture2D is kept from the loaded wrapper. Every entity region below is
            // built with SourceTexture's texture-and-rectangle form over this one image.
            var actor_tex = Content.LoadTexture("textures\\entities").Texture;
            
            #region monsters
            // Sprites
            Resources.AddTexture("rat", new SourceTexture(actor_tex,
                new Rectangle(77, 96, 38, 32)));
            // GetSprite looks up the name that was just passed to AddTexture. Each
            // texture-and-offset pair therefore depends on that order and on the two strings
            // matching exactly; a mismatch points the offset at a different entry or at none.
            // SetMouthPosition stores a per-creature Point on the sprite it is called on.
            Resources.GetSprite("rat").SetMouthPosition(new Point(-14, 11));
            Resources.AddTexture("bat", new SourceTexture(actor_tex,
                new Rectangle(271, 75, 34, 53)));
            // The mouth offsets are set one by one per creature. Every x in this section is
            // negative, from −1 to −14, and y tends to grow with the region's height: the 32-tall
            // rat uses 11, the 53-tall bat 45.
            Resources.GetSprite("bat").SetMouthPosition(new Point(-2, 45));
            Resources.AddTexture("zombie", new SourceTexture(actor_tex,
                new Rectangle(147, 64, 26, 64)));
            Resources.GetSprite("zombie").SetMouthPosition(new Point(-3, 49));
            Resources.AddTexture("skeleton", new SourceTexture(actor_tex,
                new Rectangle(206, 65, 36, 63)));
            Resources.GetSprite("skeleton").SetMouthPosition(new Point(-5, 49));
            Resources.AddTexture("ghost", new SourceTexture(actor_tex,
                new Rectangle(334, 63, 36, 65)));
            // ghost and animatedarmor are both 36×65 regions on the same row, 64 pixels apart at x
            // 334 and 398. Both share the offset (−5, 49) with the 36×63 skeleton.
            Resources.GetSprite("ghost").SetMouthPosition(new Point(-5, 49));
            Resources.AddTexture("animatedarmor", new SourceTexture(actor_tex,
                new Rectangle(398, 63, 36, 65)));
            Resources.GetSprite("animatedarmor").SetMouthPosition(new Point(-5, 49));
            Resources.AddTexture("mortipede", new SourceTexture(actor_tex,
                new Rectangle(450, 96, 60, 32)));
            // mortipede's region is wide and low (60×32), and its mouth y of 16 is far below the
            // values near 50 used for the upright 60–70-pixel creatures.
            Resources.GetSprite("mortipede").SetMouthPosition(new Point(-10, 16));
            Resources.AddTexture("minitaur", new SourceTexture(actor_tex,
                new Rectangle(522, 54, 44, 74)));
            // minitaur (44×74) and megataur (52×86) have the two largest mouth y values in this
            // section, 59 and 67, matching their tall regions.
            Resources.GetSprite("minitaur").SetMouthPosition(new Point(-11, 59));
            Resources.AddTexture("warlock", new SourceTexture(actor_tex,
                new Rectangle(648, 62, 48, 66)));
            Resources.GetSprite("warlock").SetMouthPosition(new Point(-2, 48));
            
            // A second group of creatures is cut from rows near y 440–510 of the same sheet.
            // hellrat reuses rat's offset (−14, 11) even though its region is 48×49 instead of
            // 38×32.
            Resources.AddTexture("hellrat", new SourceTexture(actor_tex,
                new Rectangle(8, 463, 48, 49)));
            Resources.GetSprite("hellrat").SetMouthPosition(new Point(-14, 11));
            Resources.AddTexture("aetherbat", new SourceTexture(actor_tex,
                new Rectangle(78, 455, 34, 57)));
            Resources.GetSprite("aetherbat").SetMouthPosition(new Point(-1, 42));
            Resources.AddTexture("ghoul", new SourceTexture(actor_tex,
                new Rectangle(137, 447, 45, 65)));
            Resources.GetSprite("ghoul").SetMouthPosition(new Point(-5, 48));
            Resources.AddTexture("rotworm", new SourceTexture(actor_tex,
                new Rectangle(194, 480, 60, 32)));
            Resources.GetSprite("rotworm").SetMouthPosition(new Point(-1, 14));
            // rotmaggot (29×32) and larva (30×32, registered further on) have nearly the same size
            // and share the offset (−8, 24).
            Resources.AddTexture("rotmaggot", new SourceTexture(actor_tex,
                new Rectangle(272, 480, 29, 32)));
            Resources.GetSprite("rotmaggot").SetMouthPosition(new Point(-8, 24));
            Resources.AddTexture("reaper", new SourceTexture(actor_tex,
                new Rectangle(303, 442, 96, 70)));
            Resources.GetSprite("reaper").SetMouthPosition(new Point(-7, 51));
            Resources.AddTexture("merchant", new SourceTexture(actor_tex,
                new Rectangle(403, 443, 50, 69)));
            Resources.GetSprite("merchant").SetMouthPosition(new Point(-4, 47));
            Resources.AddTexture("animatedarsenal", new SourceTexture(actor_tex,
                new Rectangle(512, 444, 64, 68)));
            Resources.GetSprite("animatedarsenal").SetMouthPosition(new Point(-6, 40));
            Resources.AddTexture("wraith", new SourceTexture(actor_tex,
                new Rectangle(578, 442, 60, 70)));
            Resources.GetSprite("wraith").SetMouthPosition(new Point(-8, 49));
            Resources.AddTexture("megataur", new SourceTexture(actor_tex,
                new Rectangle(582, 42, 52, 86)));
            Resources.GetSprite("megataur").SetMouthPosition(new Point(-14, 67));
            Resources.AddTexture("the_fool", new SourceTexture(actor_tex,
                new Rectangle(648, 433, 48, 79)));
            Resources.GetSprite("the_fool").SetMouthPosition(new Point(-2, 51));
            Resources.AddTexture("the_monarch", new SourceTexture(actor_tex,
                new Rectangle(708, 442, 56, 70)));
            Resources.GetSprite("the_monarch").SetMouthPosition(new Point(-3, 49));
            Resources.AddTexture("the_general", new SourceTexture(actor_tex,
                new Rectangle(779, 447, 42, 65)));
            Resources.GetSprite("the_general").SetMouthPosition(new Point(-3, 50));
            Resources.AddTexture("lichlords", new SourceTexture(actor_tex,
                new Rectangle(449, 687, 62, 81)));
            Resources.AddTexture("chimera_beast", new SourceTexture(actor_tex,
                new Rectangle(832, 444, 64, 68)));
            Resources.GetSprite("chimera_beast").SetMouthPosition(new Point(-13, 48));
            Resources.AddTexture("chimera_undead", new SourceTexture(actor_tex,
                new Rectangle(902, 432, 84, 80)));
            Resources.GetSprite("chimera_undead").SetMouthPosition(new Point(-5, 52));
            Resources.AddTexture("chimera_magic", new SourceTexture(actor_tex,
                new Rectangle(514, 691, 92, 77)));
            Resources.GetSprite("chimera_magic").SetMouthPosition(new Point(-5, 51));
            Resources.AddTexture("chimera", new SourceTexture(actor_tex,
                new Rectangle(619, 695, 74, 73)));
            Resources.GetSprite("chimera").SetMouthPosition(new Point(-5, 54));
            // The chimera forms are separate textures, each with its own region and offset.
            // chimera_dying is the smallest at 62×62 and uses (−7, 43).
            Resources.AddTexture("chimera_dying", new SourceTexture(actor_tex,
                new Rectangle(705, 706, 62, 62)));
            Resources.GetSprite("chimera_dying").SetMouthPosition(new Point(-7, 43));
            Resources.AddTexture("cultist", new SourceTexture(actor_tex,
                new Rectangle(8, 953, 48, 71)));
            Resources.GetSprite("cultist").SetMouthPosition(new Point(-2, 48));
            
            // The three coloured bats use identical 22×47 regions 64 pixels apart (x 85, 149, 213)
            // and the same offset (−1, 41), so they differ only in their pixels.
            Resources.AddTexture("acid_bat", new SourceTexture(actor_tex,
                new Rectangle(85, 977, 22, 47)));
            Resources.GetSprite("acid_bat").SetMouthPosition(new Point(-1, 41));
            Resources.AddTexture("lightning_bat", new SourceTexture(actor_tex,
                new Rectangle(149, 977, 22, 47)));
            Resources.GetSprite("lightning_bat").SetMouthPosition(new Point(-1, 41));
            Resources.AddTexture("magic_bat", new SourceTexture(actor_tex,
                new Rectangle(213, 977, 22, 47)));
            Resources.GetSprite("magic_bat").SetMouthPosition(new Point(-1, 41));
            Resources.AddTexture("larva", new SourceTexture(actor_tex,
                new Rectangle(273, 992, 30, 32)));
            Resources.GetSprite("larva").SetMouthPosition(new Point(-8, 24));
            Resources.AddTexture("fire_sword", new SourceTexture(actor_tex,
                new Rectangle(339, 960, 26, 64)));
            Resources.GetSprite("fire_sword").SetMouthPosition(new Point(-7, 46));
            Resources.AddTexture("flying_shield", new SourceTexture(actor_tex,
                new Rectangle(407, 972, 18, 52)));
            Resources.GetSprite("flying_shield").SetMouthPosition(new Point(-2, 34));
            
            // The imp is built from six 32×66 regions on the row at y 62: a portrait at x 16, the
            // body at x 720, and four flame frames at 784, 848, 912 and 976, one every 64 pixels.
            // They are added as plain textures first because the ImpSprite constructor below reads
            // each one back by name.
            Resources.AddTexture("imp_portrait", new SourceTexture(actor_tex,
                new Rectangle(16, 62, 32, 66)));
            Resources.AddTexture("imp", new SourceTexture(actor_tex,
                new Rectangle(720, 62, 32, 66)));
            Resources.AddTexture("imp_flame0", new SourceTexture(actor_tex,
                new Rectangle(784, 62, 32, 66)));
            Resources.AddTexture("imp_flame1", new SourceTexture(actor_tex,
                new Rectangle(848, 62, 32, 66)));
            Resources.AddTexture("imp_flame2", new SourceTexture(actor_tex,
                new Rectangle(912, 62, 32, 66)));
            Resources.AddTexture("imp_flame3", new SourceTexture(actor_tex,
                new Rectangle(976, 62, 32, 66)));
            // ImpSprite receives the body, then the portrait, then flame frames 0 to 3 in that
            // order. The constructor sees only positions, not names, so swapping two arguments
            // would swap their roles without any error.
            var imp_sprite = new ImpSprite(Resources.GetTexture("imp"),
                Resources.GetTexture("imp_portrait"),
                Resources.GetTexture("imp_flame0"),
                Resources.GetTexture("imp_flame1"),
                Resources.GetTexture("imp_flame2"),
                Resources.GetTexture("imp_flame3"));
            Resources.AddSprite("imp", imp_sprite);
            // Unlike the other creatures, the imp's offset is set as a property on the local
            // imp_sprite after AddSprite, not through SetMouthPosition on a sprite looked up by
            // name.
            imp_sprite.MouthPosition = new Point(-4, 49);
            
            // The four 8×10 mid_small frames sit inside the imp flame cells. mid_small0 at (808,
            // 93) lies within imp_flame0's area, x 784–815 by y 62–127, starting 24 pixels from
            // its left edge. Each later frame repeats that offset 64 pixels further right.
            Resources.AddTexture("mid_small0", new SourceTexture(actor_tex,
                new Rectangle(808, 93, 8, 10)));
            Resources.AddTexture("mid_small1", new SourceTexture(actor_tex,
                new Rectangle(872, 93, 8, 10)));
            Resources.AddTexture("mid_small2", new SourceTexture(actor_tex,
                new Rectangle(936, 93, 8, 10)));
            Resources.AddTexture("mid_small3", new SourceTexture(actor_tex,
                new Rectangle(1000, 93, 8, 10)));
            // MidSprite receives the four frames in index order 0 to 3, fetched by the names
            // registered just above.
            Resources.AddSprite("mid_small", new MidSprite(
                Resources.GetTexture("mid_small0"),
                Resources.GetTexture("mid_small1"),
                Resources.GetTexture("mid_small2"),
                Resources.GetTexture("mid_small3")));
            #endregion
            
            #region environment
            // The crates are four 64×54 variants in one row at y 202. They are not combined into a
            // sprite, so each variant is reached only by its own key.
            Resources.AddTexture("crate0", new SourceTexture(actor_tex,
                new Rectangle(0, 202, 64, 54)));
            Resources.AddTexture("crate1", new SourceTexture(actor_tex,
                new Rectangle(64, 202, 64, 54)));
            Resources.AddTexture("crate2", new SourceTexture(actor_tex,
                new Rectangle(128, 202, 64, 54)));
            Resources.AddTexture("crate3", new SourceTexture(actor_tex,
                new Rectangle(192, 202, 64, 54)));

            // The treasure piles have uneven heights (37, 31, 33) but start at y 347, 353 and 351,
            // so each ends on pixel row 383 (347 + 37 − 1 and so on). The yarnball cells, 32 tall
            // from y 352, end on the same row, giving this furniture a common bottom edge.
            Resources.AddTexture("treasure0", new SourceTexture(actor_tex,
                new Rectangle(256, 347, 64, 37)));
            Resources.AddTexture("treasure1", new SourceTexture(actor_tex,
                new Rectangle(320, 353, 64, 31)));
            Resources.AddTexture("treasure2", new SourceTexture(actor_tex,
                new Rectangle(384, 351, 64, 33)));
            Resources.AddTexture("yarnballs0", new SourceTexture(actor_tex,
                new Rectangle(448, 352, 64, 32)));
            Resources.AddTexture("yarnballs1", new SourceTexture(actor_tex,
                new Rectangle(512, 352, 64, 32)));
            
            // The forge halves follow the same bottom-edge rule. The tops are 40 tall from y 344;
            // the bottoms are 48 and 46 tall from y 336 and 338. All end on row 383, as do the
            // anvil, weapon rack and bookshelf cells further on.
            Resources.AddTexture("forge_x_top", new SourceTexture(actor_tex,
                new Rectangle(576, 344, 64, 40)));
            Resources.AddTexture("forge_x_bottom", new SourceTexture(actor_tex,
                new Rectangle(640, 336, 64, 48)));
            Resources.AddTexture("forge_y_top", new SourceTexture(actor_tex,
                new Rectangle(704, 344, 64, 40)));
            Resources.AddTexture("forge_y_bottom", new SourceTexture(actor_tex,
                new Rectangle(768, 338, 64, 46)));
            // ContainerSprite takes two direction-to-texture dictionaries, each holding only
            // DownLeft and DownRight. The forge puts its _y_ art under DownLeft and its _x_ art
            // under DownRight. Both dictionaries hold the same pair, so the forge looks the same
            // whichever of the two is drawn.
            Resources.AddSprite("forge_top", new ContainerSprite(
                new System.Collections.Generic.Dictionary<Direction, SourceTexture>
                {
                    {Direction.DownLeft, Resources.GetTexture("forge_y_top")},
                    {Direction.DownRight, Resources.GetTexture("forge_x_top")}
                },
                new System.Collections.Generic.Dictionary<Direction, SourceTexture>
                {
                    {Direction.DownLeft, Resources.GetTexture("forge_y_top")},
                    {Direction.DownRight, Resources.GetTexture("forge_x_top")}
                }));
            // forge_bottom repeats forge_top's layout with the bottom halves, so the forge is
            // split into two registered sprites, each with identical dictionaries.
            Resources.AddSprite("forge_bottom", new ContainerSprite(
                new System.Collections.Generic.Dictionary<Direction, SourceTexture>
                {
                    {Direction.DownLeft, Resources.GetTexture("forge_y_bottom")},
                    {Direction.DownRight, Resources.GetTexture("forge_x_bottom")}
                },
                new System.Collections.Generic.Dictionary<Direction, SourceTexture>
                {
                    {Direction.DownLeft, Resources.GetTexture("forge_y_bottom")},
                    {Direction.DownRight, Resources.GetTexture("forge_x_bottom")}
                }));
            
            Resources.AddTexture("anvil", new SourceTexture(actor_tex,
                new Rectangle(832, 343, 64, 41)));
            Resources.AddTexture("weaponrack_dl", new SourceTexture(actor_tex,
                new Rectangle(896, 326, 64, 58)));
            Resources.AddTexture("weaponrack_dr", new SourceTexture(actor_tex,
                new Rectangle(960, 326, 64, 58)));
            // The weapon rack also uses two identical dictionaries. Its _dl image goes under
            // DownLeft and its _dr image under DownRight, the same mapping every ContainerSprite
            // here follows.
            Resources.AddSprite("weaponrack", new ContainerSprite(
                new System.Collections.Generic.Dictionary<Direction, SourceTexture>
                {
                    {Direction.DownLeft, Resources.GetTexture("weaponrack_dl")},
                    {Direction.DownRight, Resources.GetTexture("weaponrack_dr")}
                },
                new System.Collections.Generic.Dictionary<Direction, SourceTexture>
                {
                    {Direction.DownLeft, Resources.GetTexture("weaponrack_dl")},
                    {Direction.DownRight, Resources.GetTexture("weaponrack_dr")}
                }));
            
            Resources.AddTexture("armorstand_dl", new SourceTexture(actor_tex,
                new Rectangle(0, 572, 64, 68)));
            Resources.AddTexture("armorstand_dr", new SourceTexture(actor_tex,
                new Rectangle(64, 572, 64, 68)));
            Resources.AddSprite("armorstand", new ContainerSprite(
                new System.Collections.Generic.Dictionary<Direction, SourceTexture>
                {
                    {Direction.DownLeft, Resources.GetTexture("armorstand_dl")},
                    {Direction.DownRight, Resources.GetTexture("armorstand_dr")}
                },
                new System.Collections.Generic.Dictionary<Direction, SourceTexture>
                {
                    {Direction.DownLeft, Resources.GetTexture("armorstand_dl")},
                    {Direction.DownRight, Resources.GetTexture("armorstand_dr")}
                }));
            
            // Each chest tier has four 64×37 cells in a row at y 219, in the order _c_dl, _o_dl,
            // _c_dr, _o_dr. Tiers are 256 pixels apart: copper from x 256, silver from 512, gold
            // from 768.
            Resources.AddTexture("copper_chest_c_dl", new SourceTexture(actor_tex,
                new Rectangle(256, 219, 64, 37)));
            Resources.AddTexture("copper_chest_o_dl", new SourceTexture(actor_tex,
                new Rectangle(320, 219, 64, 37)));
            Resources.AddTexture("copper_chest_c_dr", new SourceTexture(actor_tex,
                new Rectangle(384, 219, 64, 37)));
            Resources.AddTexture("copper_chest_o_dr", new SourceTexture(actor_tex,
                new Rectangle(448, 219, 64, 37)));
            // Unlike the forge, a chest's first dictionary holds the _c_ pair and its second the
            // _o_ pair. This gives the chest two distinct looks, one for each dictionary.
            Resources.AddSprite("copper_chest", new ContainerSprite(
                new System.Collections.Generic.Dictionary<Direction, SourceTexture>
                {
                    {Direction.DownLeft, Resources.GetTexture("copper_chest_c_dl")},
                    {Direction.DownRight, Resources.GetTexture("copper_chest_c_dr")}
                },
                new System.Collections.Generic.Dictionary<Direction, SourceTexture>
                {
                    {Direction.DownLeft, Resources.GetTexture("copper_chest_o_dl")},
                    {Direction.DownRight, Resources.GetTexture("copper_chest_o_dr")}
                }));
            
            Resources.AddTexture("silver_chest_c_dl", new SourceTexture(actor_tex,
                new Rectangle(512, 219, 64, 37)));
            Resources.AddTexture("silver_chest_o_dl", new SourceTexture(actor_tex,
                new Rectangle(576, 219, 64, 37)));
            Resources.AddTexture("silver_chest_c_dr", new SourceTexture(actor_tex,
                new Rectangle(640, 219, 64, 37)));
            Resources.AddTexture("silver_chest_o_dr", new SourceTexture(actor_tex,
                new Rectangle(704, 219, 64, 37)));
            Resources.AddSprite("silver_chest", new ContainerSprite(
                new System.Collections.Generic.Dictionary<Direction, SourceTexture>
                {
                    {Direction.DownLeft, Resources.GetTexture("silver_chest_c_dl")},
                    {Direction.DownRight, Resources.GetTexture("silver_chest_c_dr")}
                },
                new System.Collections.Generic.Dictionary<Direction, SourceTexture>
                {
                    {Direction.DownLeft, Resources.GetTexture("silver_chest_o_dl")},
                    {Direction.DownRight, Resources.GetTexture("silver_chest_o_dr")}
                }));
            
            Resources.AddTexture("gold_chest_c_dl", new SourceTexture(actor_tex,
                new Rectangle(768, 219, 64, 37)));
            Resources.AddTexture("gold_chest_o_dl", new SourceTexture(actor_tex,
                new Rectangle(832, 219, 64, 37)));
            Resources.AddTexture("gold_chest_c_dr", new SourceTexture(actor_tex,
                new Rectangle(896, 219, 64, 37)));
            Resources.AddTexture("gold_chest_o_dr", new SourceTexture(actor_tex,
                new Rectangle(960, 219, 64, 37)));
            Resources.AddSprite("gold_chest", new ContainerSprite(
                new System.Collections.Generic.Dictionary<Direction, SourceTexture>
                {
                    {Direction.DownLeft, Resources.GetTexture("gold_chest_c_dl")},
                    {Direction.DownRight, Resources.GetTexture("gold_chest_c_dr")}
                },
                new System.Collections.Generic.Dictionary<Direction, SourceTexture>
                {
                    {Direction.DownLeft, Resources.GetTexture("gold_chest_o_dl")},
                    {Direction.DownRight, Resources.GetTexture("gold_chest_o_dr")}
                }));
            
            // The adamantine chest uses the same four-cell order on the row at y 987, covering x
            // 448 to 703.
            Resources.AddTexture("adamantine_chest_c_dl", new SourceTexture(actor_tex,
                new Rectangle(448, 987, 64, 37)));
            Resources.AddTexture("adamantine_chest_o_dl", new SourceTexture(actor_tex,
                new Rectangle(512, 987, 64, 37)));
            Resources.AddTexture("adamantine_chest_c_dr", new SourceTexture(actor_tex,
                new Rectangle(576, 987, 64, 37)));
            Resources.AddTexture("adamantine_chest_o_dr", new SourceTexture(actor_tex,
                new Rectangle(640, 987, 64, 37)));
            Resources.AddSprite("adamantine_chest", new ContainerSprite(
                new System.Collections.Generic.Dictionary<Direction, SourceTexture>
                {
                    {Direction.DownLeft, Resources.GetTexture("adamantine_chest_c_dl")},
                    {Direction.DownRight, Resources.GetTexture("adamantine_chest_c_dr")}
                },
                new System.Collections.Generic.Dictionary<Direction, SourceTexture>
                {
                    {Direction.DownLeft, Resources.GetTexture("adamantine_chest_o_dl")},
                    {Direction.DownRight, Resources.GetTexture("adamantine_chest_o_dr")}
                }));
            
            Resources.AddTexture("adamantine_chest_c2_dl", new SourceTexture(actor_tex,
                new Rectangle(704, 987, 64, 37)));
            Resources.AddTexture("adamantine_chest_c2_dr", new SourceTexture(actor_tex,
                new Rectangle(768, 987, 64, 37)));
            // adamantine_chest_locked takes its first pair from the separate _c2_ cells at x 704
            // and 768 but shares its second pair with adamantine_chest. The two sprites differ
            // only in their first dictionary.
            Resources.AddSprite("adamantine_chest_locked", new ContainerSprite(
                new System.Collections.Generic.Dictionary<Direction, SourceTexture>
                {
                    {Direction.DownLeft, Resources.GetTexture("adamantine_chest_c2_dl")},
                    {Direction.DownRight, Resources.GetTexture("adamantine_chest_c2_dr")}
                },
                new System.Collections.Generic.Dictionary<Direction, SourceTexture>
                {
                    {Direction.DownLeft, Resources.GetTexture("adamantine_chest_o_dl")},
                    {Direction.DownRight, Resources.GetTexture("adamantine_chest_o_dr")}
                }));
            
            // The four bookshelf cells are 64×67 starting at y 317, so they end on pixel row 383
            // like the other furniture on this band.
            Resources.AddTexture("bookshelf_c_dl", new SourceTexture(actor_tex,
                new Rectangle(0, 317, 64, 67)));
            Resources.AddTexture("bookshelf_o_dl", new SourceTexture(actor_tex,
                new Rectangle(64, 317, 64, 67)));
            Resources.AddTexture("bookshelf_c_dr", new SourceTexture(actor_tex,
                new Rectangle(128, 317, 64, 67)));
            Resources.AddTexture("bookshelf_o_dr", new SourceTexture(actor_tex,
                new Rectangle(192, 317, 64, 67)));
            // bookshelf1 and bookshelf2 split the _c_ and _o_ cells into two sprites, each
            // repeating one pair in both dictionaries. Each looks fixed; they differ only in which
            // pair they hold.
            Resources.AddSprite("bookshelf1", new ContainerSprite(
                new System.Collections.Generic.Dictionary<Direction, SourceTexture>
                {
                    {Direction.DownLeft, Resources.GetTexture("bookshelf_c_dl")},
                    {Direction.DownRight, Resources.GetTexture("bookshelf_c_dr")}
                },
                new System.Collections.Generic.Dictionary<Direction, SourceTexture>
                {
                    {Direction.DownLeft, Resources.GetTexture("bookshelf_c_dl")},
                    {Direction.DownRight, Resources.GetTexture("bookshelf_c_dr")}
                }));
            Resources.AddSprite("bookshelf2", new ContainerSprite(
                new System.Collections.Generic.Dictionary<Direction, SourceTexture>
                {
                    {Direction.DownLeft, Resources.GetTexture("bookshelf_o_dl")},
                    {Direction.DownRight, Resources.GetTexture("bookshelf_o_dr")}
                },
                new System.Collections.Generic.Dictionary<Direction, SourceTexture>
                {
                    {Direction.DownLeft, Resources.GetTexture("bookshelf_o_dl")},
                    {Direction.DownRight, Resources.GetTexture("bookshelf_o_dr")}
                }));
            
            // The altar cells are 64×44 at y 724, ending on row 767. Its sprite follows the chest
            // pattern, with _c_ in the first dictionary and _o_ in the second.
            Resources.AddTexture("altar_c_dl", new SourceTexture(actor_tex,
                new Rectangle(192, 724, 64, 44)));
            Resources.AddTexture("altar_o_dl", new SourceTexture(actor_tex,
                new Rectangle(256, 724, 64, 44)));
            Resources.AddTexture("altar_c_dr", new SourceTexture(actor_tex,
                new Rectangle(320, 724, 64, 44)));
            Resources.AddTexture("altar_o_dr", new SourceTexture(actor_tex,
                new Rectangle(384, 724, 64, 44)));
            Resources.AddSprite("altar", new ContainerSprite(
                new System.Collections.Generic.Dictionary<Direction, SourceTexture>
                {
                    {Direction.DownLeft, Resources.GetTexture("altar_c_dl")},
                    {Direction.DownRight, Resources.GetTexture("altar_c_dr")}
                },
                new System.Collections.Generic.Dictionary<Direction, SourceTexture>
                {
                    {Direction.DownLeft, Resources.GetTexture("altar_o_dl")},
                    {Direction.DownRight, Resources.GetTexture("altar_o_dr")}
                }));
            
            Resources.AddTexture("cratefishstatue_dl", new SourceTexture(actor_tex,
                new Rectangle(128, 604, 65, 36)));
            Resources.AddTexture("cratefishstatue_dr", new SourceTexture(actor_tex,
                new Rectangle(192, 604, 65, 36)));
            // Like the forge, the statue sprite holds the same pair in both dictionaries, _dl
            // under DownLeft and _dr under DownRight.
            Resources.AddSprite("cratefishstatue", new ContainerSprite(
                new System.Collections.Generic.Dictionary<Direction, SourceTexture>
                {
                    {Direction.DownLeft, Resources.GetTexture("cratefishstatue_dl")},
                    {Direction.DownRight, Resources.GetTexture("cratefishstatue_dr")}
                },
                new System.Collections.Generic.Dictionary<Direction, SourceTexture>
                {
                    {Direction.DownLeft, Resources.GetTexture("cratefishstatue_dl")},
                    {Direction.DownRight, Resources.GetTexture("cratefishstatue_dr")}
                }));
            
            // The candlesticks come in three metals at x 0, 64 and 128, each 64×56. The _off
            // versions sit exactly 128 pixels lower (y 712 and 840). No sprite joins the two
            // states, so each is reached by its own key.
            Resources.AddTexture("tallcandlestick_copper", new SourceTexture(actor_tex,
                new Rectangle(0, 712, 64, 56)));
            Resources.AddTexture("tallcandlestick_silver", new SourceTexture(actor_tex,
                new Rectangle(64, 712, 64, 56)));
            Resources.AddTexture("tallcandlestick_gold", new SourceTexture(actor_tex,
                new Rectangle(128, 712, 64, 56)));
            
            Resources.AddTexture("tallcandlestick_copper_off", new SourceTexture(actor_tex,
                new Rectangle(0, 840, 64, 56)));
            Resources.AddTexture("tallcandlestick_silver_off", new SourceTexture(actor_tex,
                new Rectangle(64, 840, 64, 56)));
            Resources.AddTexture("tallcandlestick_gold_off", new SourceTexture(actor_tex,
                new Rectangle(128, 840, 64, 56)));
            
            // The portal textures and their _overlay partners are 40×88 cells on the row at y 808,
            // 64 pixels apart. On the sheet void_portal comes before its overlay, while the fire
            // pair is reversed: fireportal at x 396 and its overlay at x 332.
            Resources.AddTexture("void_portal", new SourceTexture(actor_tex,
                new Rectangle(204, 808, 40, 88)));
            Resources.AddTexture("void_portal_overlay", new SourceTexture(actor_tex,
                new Rectangle(268, 808, 40, 88)));
            Resources.AddTexture("fireportal", new SourceTexture(actor_tex,
                new Rectangle(396, 808, 40, 88)));
            Resources.AddTexture("fireportal_overlay", new SourceTexture(actor_tex,
                new Rectangle(332, 808, 40, 88)));
            #endregion
            
            #region Bosses
            // The seven frames are all 88 tall at y 552, with shrinking widths (122, 120, 102, 90,
            // 82, 68, 50). Each starts where the previous one ends: 256 + 122 = 378, 378 + 120 =
            // 498, and so on to 840 + 50 = 890. ToArray hands the sprite constructor the frames in
            // the order they were added.
            var kingTex = new System.Collections.Generic.List<SourceTexture>();
            kingTex.Add(new SourceTexture(actor_tex, new Rectangle(256, 552, 122, 88)));
            kingTex.Add(new SourceTexture(actor_tex, new Rectangle(378, 552, 120, 88)));
            kingTex.Add(new SourceTexture(actor_tex, new Rectangle(498, 552, 102, 88)));
            kingTex.Add(new SourceTexture(actor_tex, new Rectangle(600, 552, 90, 88)));
            kingTex.Add(new SourceTexture(actor_tex, new Rectangle(690, 552, 82, 88)));
            kingTex.Add(new SourceTexture(actor_tex, new Rectangle(772, 552, 68, 88)));
            kingTex.Add(new SourceTexture(actor_tex, new Rectangle(840, 552, 50, 88)));
            Resources.AddSprite("cratefishking", new CratefishKingSprite(kingTex.ToArray()));
            
            // The reward crate starts at x 890, where the last king frame ends. Its 60-pixel
            // height from y 580 ends on row 639, the same bottom edge as the king frames (552 + 88
            // − 1).
            Resources.AddTexture("cratefish_crate_reward", new SourceTexture(actor_tex, new Rectangle(890, 580, 60, 60)));
            Resources.AddTexture("cratefish_crate", new SourceTexture(actor_tex, new Rectangle(946, 580, 64, 60)));
            #endregion
            #endregion
            
            #region Statuses
            Log.WriteLine("Loading status effects");
            var status_tex = Content.LoadTexture("widgets\\status").Texture;
            // Status icons are 16×16 cells read left to right, eight per row. The n-th icon in
            // this list sits at x = 16·(n mod 8), y = 16·(n div 8). For example status_poison, n =
            // 2, is at (32, 0), and status_gore, n = 8, wraps to (0, 16). The 59 icons run to n =
            // 58, status_narrativemode at (32, 112).
            Resources.AddTexture("status_unknown", new SourceTexture(status_tex, new Rectangle(0, 0, 16, 16)));
            Resources.AddTexture("status_fear", new SourceTexture(status_tex, new Rectangle(16, 0, 16, 16)));
            Resources.AddTexture("status_poison", new SourceTexture(status_tex, new Rectangle(32, 0, 16, 16)));
            Resources.AddTexture("status_agility", new SourceTexture(status_tex, new Rectangle(48, 0, 16, 16)));
            Resources.AddTexture("status_arcane", new SourceTexture(status_tex, new Rectangle(64, 0, 16, 16)));
            Resources.AddTexture("status_biohazard", new SourceTexture(status_tex, new Rectangle(80, 0, 16, 16)));
            Resources.AddTexture("status_enhancedblock", new SourceTexture(status_tex, new Rectangle(96, 0, 16, 16)));
            Resources.AddTexture("status_ethereal", new SourceTexture(status_tex, new Rectangle(112, 0, 16, 16)));
            Resources.AddTexture("status_gore", new SourceTexture(status_tex, new Rectangle(0, 16, 16, 16)));
            Resources.AddTexture("status_gravelord", new SourceTexture(status_tex, new Rectangle(16, 16, 16, 16)));
            Resources.AddTexture("status_hardtarget", new SourceTexture(status_tex, new Rectangle(32, 16, 16, 16)));
            Resources.AddTexture("status_haste", new SourceTexture(status_tex, new Rectangle(48, 16, 16, 16)));
            Resources.AddTexture("status_imposter", new SourceTexture(status_tex, new Rectangle(64, 16, 16, 16)));
            Resources.AddTexture("status_infected", new SourceTexture(status_tex, new Rectangle(80, 16, 16, 16)));
            Resources.AddTexture("status_innocuous", new SourceTexture(status_tex, new Rectangle(96, 16, 16, 16)));
            Resources.AddTexture("status_nightmarefuel", new SourceTexture(status_tex, new Rectangle(112, 16, 16, 16)));
            Resources.AddTexture("status_paralytic", new SourceTexture(status_tex, new Rectangle(0, 32, 16, 16)));
            Resources.AddTexture("status_parry", new SourceTexture(status_tex, new Rectangle(16, 32, 16, 16)));
            Resources.AddTexture("status_reanimate", new SourceTexture(status_tex, new Rectangle(32, 32, 16, 16)));
            Resources.AddTexture("status_regeneration", new SourceTexture(status_tex, new Rectangle(48, 32, 16, 16)));
            Resources.AddTexture("status_retaliation", new SourceTexture(status_tex, new Rectangle(64, 32, 16, 16)));
            Resources.AddTexture("status_rot", new SourceTexture(status_tex, new Rectangle(80, 32, 16, 16)));
            Resources.AddTexture("status_shambler", new SourceTexture(status_tex, new Rectangle(96, 32, 16, 16)));
            Resources.AddTexture("status_tough", new SourceTexture(status_tex, new Rectangle(112, 32, 16, 16)));
            Resources.AddTexture("status_underfoot", new SourceTexture(status_tex, new Rectangle(0, 48, 16, 16)));
            Resources.AddTexture("status_wicked", new SourceTexture(status_tex, new Rectangle(16, 48, 16, 16)));
            Resources.AddTexture("status_soulfatigue", new SourceTexture(status_tex, new Rectangle(32, 48, 16, 16)));
            Resources.AddTexture("status_bloodlust", new SourceTexture(status_tex, new Rectangle(48, 48, 16, 16)));
            Resources.AddTexture("status_burn", new SourceTexture(status_tex, new Rectangle(64, 48, 16, 16)));
            Resources.AddTexture("status_inferno", new SourceTexture(status_tex, new Rectangle(80, 48, 16, 16)));
            Resources.AddTexture("status_volatile", new SourceTexture(status_tex, new Rectangle(96, 48, 16, 16)));
            Resources.AddTexture("status_respiration", new SourceTexture(status_tex, new Rectangle(112, 48, 16, 16)));
            Resources.AddTexture("status_manashield", new SourceTexture(status_tex, new Rectangle(0, 64, 16, 16)));
            Resources.AddTexture("status_horde", new SourceTexture(status_tex, new Rectangle(16, 64, 16, 16)));
            Resources.AddTexture("status_enrage", new SourceTexture(status_tex, new Rectangle(32, 64, 16, 16)));
            Resources.AddTexture("status_nausea", new SourceTexture(status_tex, new Rectangle(48, 64, 16, 16)));
            Resources.AddTexture("status_scythe", new SourceTexture(status_tex, new Rectangle(64, 64, 16, 16)));
            Resources.AddTexture("status_grim", new SourceTexture(status_tex, new Rectangle(80, 64, 16, 16)));
            Resources.AddTexture("status_ravinder", new SourceTexture(status_tex, new Rectangle(96, 64, 16, 16)));
            Resources.AddTexture("status_devyn", new SourceTexture(status_tex, new Rectangle(112, 64, 16, 16)));
            Resources.AddTexture("status_trask", new SourceTexture(status_tex, new Rectangle(0, 80, 16, 16)));
            Resources.AddTexture("status_stack", new SourceTexture(status_tex, new Rectangle(16, 80, 16, 16)));
            Resources.AddTexture("status_agony", new SourceTexture(status_tex, new Rectangle(32, 80, 16, 16)));
            Resources.AddTexture("status_carrion", new SourceTexture(status_tex, new Rectangle(48, 80, 16, 16)));
            Resources.AddTexture("status_chill", new SourceTexture(status_tex, new Rectangle(64, 80, 16, 16)));
            Resources.AddTexture("status_colossus", new SourceTexture(status_tex, new Rectangle(80, 80, 16, 16)));
            Resources.AddTexture("status_mimisbrunnr", new SourceTexture(status_tex, new Rectangle(96, 80, 16, 16)));
            Resources.AddTexture("status_noatun", new SourceTexture(status_tex, new Rectangle(112, 80, 16, 16)));
            Resources.AddTexture("status_overpower", new SourceTexture(status_tex, new Rectangle(0, 96, 16, 16)));
            Resources.AddTexture("status_retro", new SourceTexture(status_tex, new Rectangle(16, 96, 16, 16)));
            Resources.AddTexture("status_torment", new SourceTexture(status_tex, new Rectangle(32, 96, 16, 16)));
            Resources.AddTexture("status_voidkeeper", new SourceTexture(status_tex, new Rectangle(48, 96, 16, 16)));
            Resources.AddTexture("status_potion", new SourceTexture(status_tex, new Rectangle(64, 96, 16, 16)));
            Resources.AddTexture("status_enchanted", new SourceTexture(status_tex, new Rectangle(80, 96, 16, 16)));
            Resources.AddTexture("status_diseased", new SourceTexture(status_tex, new Rectangle(96, 96, 16, 16)));
            Resources.AddTexture("status_broodmother", new SourceTexture(status_tex, new Rectangle(112, 96, 16, 16)));
            Resources.AddTexture("status_guard", new SourceTexture(status_tex, new Rectangle(0, 112, 16, 16)));
            Resources.AddTexture("status_blind", new SourceTexture(status_tex, new Rectangle(16, 112, 16, 16)));
            Resources.AddTexture("status_narrativemode", new SourceTexture(status_tex, new Rectangle(32, 112, 16, 16)));
            // statusbox is a whole separate image loaded at full size, not a cell of the 16×16
            // status sheet.
            Resources.AddTexture("statusbox", Content.LoadTexture("widgets\\statusbox"));
            #endregion
            
            #region Widgets
            Log.WriteLine("Loading widgets");
            // Ability Widget
            var ability_tex = Content.LoadTexture("widgets\\abilitywidget").Texture;
            // The background and frame share the 32×32 size of every ability icon registered
            // later, and sit side by side on one small sheet at x 0 and 32.
            Resources.AddTexture("abilityicon_bg", new SourceTexture(ability_tex, new Rectangle(0,0,32,32)));
            Resources.AddTexture("abilityicon_frame", new SourceTexture(ability_tex, new Rectangle(32,0,32,32)));
            
            // Cat Merchant
            Resources.AddTexture("catmerchant_large", Content.LoadTexture("widgets\\catmerchant"));
            
            // The menu buttons are 32×32: four across the top row at x 0 to 96, and
            // menubutton_itemlabels alone on the second row at (0, 32).
            var tex7 = Content.LoadTexture("widgets\\menubuttons").Texture;
            Resources.AddTexture("menubutton_stats", new SourceTexture(tex7, new Rectangle(0, 0, 32, 32)));
            Resources.AddTexture("menubutton_forms", new SourceTexture(tex7, new Rectangle(32, 0, 32, 32)));
            Resources.AddTexture("menubutton_items", new SourceTexture(tex7, new Rectangle(64, 0, 32, 32)));
            Resources.AddTexture("menubutton_rest", new SourceTexture(tex7, new Rectangle(96, 0, 32, 32)));
            Resources.AddTexture("menubutton_itemlabels", new SourceTexture(tex7, new Rectangle(0, 32, 32, 32)));
            
            var tex8 = Content.LoadTexture("widgets\\map_buttons").Texture;
            // The two map buttons are 16×16 cells side by side at x 0 and 16.
            Resources.AddTexture("mapbutton_maximize", new SourceTexture(tex8, new Rectangle(0, 0, 16, 16)));
            Resources.AddTexture("mapbutton_minimize", new SourceTexture(tex8, new Rectangle(16, 0, 16, 16)));
            
            var tex9 = Content.LoadTexture("widgets\\itemslot").Texture;
            // The item slot pieces are 34×34, cut at (8, 8) and (55, 8). The first covers x 8–41,
            // leaving a 13-pixel gap (x 42–54) before the second begins.
            Resources.AddTexture("itemslot_background", new SourceTexture(tex9, new Rectangle(8, 8, 34, 34)));
            Resources.AddTexture("itemslot_frame", new SourceTexture(tex9, new Rectangle(55, 8, 34, 34)));
            Resources.AddTexture("itemlabel_background", Content.LoadTexture("widgets\\itemlabelbackground"));
            
            var tex11 = Content.LoadTexture("widgets\\star").Texture;
            // The mastery star and lock are 16×16 cells side by side; the progress bar images that
            // follow are loaded whole.
            Resources.AddTexture("mastery_star", new SourceTexture(tex11, new Rectangle(0, 0, 16, 16)));
            Resources.AddTexture("mastery_lock", new SourceTexture(tex11, new Rectangle(16, 0, 16, 16)));
            Resources.AddTexture("progressbar", Content.LoadTexture("widgets\\progressbar"));
            Resources.AddTexture("progressbar_background", Content.LoadTexture("widgets\\progressbarbackground"));
            // The mob health sheet stacks three 32×8 strips at y 0, 8 and 16, registered in order
            // as frame, bar and unknown.
            var tex12 = Content.LoadTexture("widgets\\mobhealthbar").Texture;
            Resources.AddTexture("mobhealth_frame", new SourceTexture(tex12, new Rectangle(0, 0, 32, 8)));
            Resources.AddTexture("mobhealth_bar", new SourceTexture(tex12, new Rectangle(0, 8, 32, 8)));
            Resources.AddTexture("mobhealth_unknown", new SourceTexture(tex12, new Rectangle(0, 16, 32, 8)));
            #endregion
            
            #region Abilities
            Log.WriteLine("Loading abilities");
            // Ability icons are 32×32 in rows of eight. With zero-based row r and column c, an
            // icon sits at (32·c, 32·r). Rows 0 to 3 are full and row 4 holds only miasma and
            // throw, 34 icons in all. For example abilityicon_charge, row 1 column 7, is at (224,
            // 32).
            var ability_icon_tex = Content.LoadTexture("widgets\\abilityicons").Texture;
            
            // Row 1
            Resources.AddTexture("abilityicon_possess", new SourceTexture(ability_icon_tex, new Rectangle(0, 0, 32, 32)));
            Resources.AddTexture("abilityicon_depossess", new SourceTexture(ability_icon_tex, new Rectangle(32, 0, 32, 32)));
            Resources.AddTexture("abilityicon_envenom", new SourceTexture(ability_icon_tex, new Rectangle(64, 0, 32, 32)));
            Resources.AddTexture("abilityicon_fireball", new SourceTexture(ability_icon_tex, new Rectangle(96, 0, 32, 32)));
            Resources.AddTexture("abilityicon_magic_missile", new SourceTexture(ability_icon_tex, new Rectangle(128, 0, 32, 32)));
            Resources.AddTexture("abilityicon_fear", new SourceTexture(ability_icon_tex, new Rectangle(160, 0, 32, 32)));
            Resources.AddTexture("abilityicon_heart_strike", new SourceTexture(ability_icon_tex, new Rectangle(192, 0, 32, 32)));
            Resources.AddTexture("abilityicon_life_leech", new SourceTexture(ability_icon_tex, new Rectangle(224, 0, 32, 32)));
            
            // Row 2
            Resources.AddTexture("abilityicon_scurry", new SourceTexture(ability_icon_tex, new Rectangle(0, 32, 32, 32)));
            Resources.AddTexture("abilityicon_dive_attack", new SourceTexture(ability_icon_tex, new Rectangle(32, 32, 32, 32)));
            Resources.AddTexture("abilityicon_body_slam", new SourceTexture(ability_icon_tex, new Rectangle(64, 32, 32, 32)));
            Resources.AddTexture("abilityicon_infection", new SourceTexture(ability_icon_tex, new Rectangle(96, 32, 32, 32)));
            Resources.AddTexture("abilityicon_rust", new SourceTexture(ability_icon_tex, new Rectangle(128, 32, 32, 32)));
            Resources.AddTexture("abilityicon_gravelord", new SourceTexture(ability_icon_tex, new Rectangle(160, 32, 32, 32)));
            Resources.AddTexture("abilityicon_ethereal", new SourceTexture(ability_icon_tex, new Rectangle(192, 32, 32, 32)));
            Resources.AddTexture("abilityicon_charge", new SourceTexture(ability_icon_tex, new Rectangle(224, 32, 32, 32)));
            
            // Row 3
            Resources.AddTexture("abilityicon_explosion", new SourceTexture(ability_icon_tex, new Rectangle(0, 64, 32, 32)));
            Resources.AddTexture("abilityicon_blink", new SourceTexture(ability_icon_tex, new Rectangle(32, 64, 32, 32)));
            Resources.AddTexture("abilityicon_vomit", new SourceTexture(ability_icon_tex, new Rectangle(64, 64, 32, 32)));
            Resources.AddTexture("abilityicon_bone_spear", new SourceTexture(ability_icon_tex, new Rectangle(96, 64, 32, 32)));
            Resources.AddTexture("abilityicon_shocking_grasp", new SourceTexture(ability_icon_tex, new Rectangle(128, 64, 32, 32)));
            Resources.AddTexture("abilityicon_stomp", new SourceTexture(ability_icon_tex, new Rectangle(160, 64, 32, 32)));
            Resources.AddTexture("abilityicon_acid_reflux", new SourceTexture(ability_icon_tex, new Rectangle(192, 64, 32, 32)));
            Resources.AddTexture("abilityicon_juggle", new SourceTexture(ability_icon_tex, new Rectangle(224, 64, 32, 32)));
            
            // Row4
            Resources.AddTexture("abilityicon_phantom_strike", new SourceTexture(ability_icon_tex, new Rectangle(0, 96, 32, 32)));
            Resources.AddTexture("abilityicon_conscription", new SourceTexture(ability_icon_tex, new Rectangle(32, 96, 32, 32)));
            Resources.AddTexture("abilityicon_magic_arrow", new SourceTexture(ability_icon_tex, new Rectangle(64, 96, 32, 32)));
            Resources.AddTexture("abilityicon_acid_puddle", new SourceTexture(ability_icon_tex, new Rectangle(96, 96, 32, 32)));
            Resources.AddTexture("abilityicon_zap", new SourceTexture(ability_icon_tex, new Rectangle(128, 96, 32, 32)));
            Resources.AddTexture("abilityicon_fester", new SourceTexture(ability_icon_tex, new Rectangle(160, 96, 32, 32)));
            Resources.AddTexture("abilityicon_flame_strike", new SourceTexture(ability_icon_tex, new Rectangle(192, 96, 32, 32)));
            Resources.AddTexture("abilityicon_guard", new SourceTexture(ability_icon_tex, new Rectangle(224, 96, 32, 32)));
            
            // Row 5
            Resources.AddTexture("abilityicon_miasma", new SourceTexture(ability_icon_tex, new Rectangle(0, 128, 32, 32)));
            Resources.AddTexture("abilityicon_throw", new SourceTexture(ability_icon_tex, new Rectangle(32, 128, 32, 32)));
            #endregion
            
            #region Sounds
            Log.WriteLine("Loading sounds");
            // Each sound is loaded through Engine.SfxManager from a backslash path under sounds
            // and stored under its own key. After the sound_ prefix, key and file name usually
            // match, but not always: sound_critical reads criticalhit, sound_magiccritical reads
            // magiccrit, and the fanfares read king_enter and king_exit. Search by key, not by
            // file name.
            Resources.AddSound("sound_hit", Content.LoadSound(Engine.SfxManager, "sounds\\hit", 0.1f));
            Resources.AddSound("sound_miss", Content.LoadSound(Engine.SfxManager, "sounds\\miss", 0.1f));
            Resources.AddSound("sound_critical", Content.LoadSound(Engine.SfxManager, "sounds\\criticalhit", 0.1f));
            
            // The third argument is passed straight to LoadSound and varies by sound, from 0.0 up
            // to 0.15 here. Related sounds often share a value, like the hit, miss and critical
            // trio at 0.1, while sound_magic and sound_poison use 0.05.
            Resources.AddSound("sound_magic", Content.LoadSound(Engine.SfxManager, "sounds\\magic", 0.05f));
            Resources.AddSound("sound_magichit", Content.LoadSound(Engine.SfxManager, "sounds\\magichit", 0.1f));
            Resources.AddSound("sound_magiccritical", Content.LoadSound(Engine.SfxManager, "sounds\\magiccrit", 0.1f));
            Resources.AddSound("sound_poison", Content.LoadSound(Engine.SfxManager, "sounds\\poison", 0.05f));
            Resources.AddSound("sound_bump", Content.LoadSound(Engine.SfxManager, "sounds\\bump", 0.1f));
            Resources.AddSound("sound_envenom", Content.LoadSound(Engine.SfxManager, "sounds\\envenom", 0.1f));
            Resources.AddSound("sound_charge", Content.LoadSound(Engine.SfxManager, "sounds\\charge", 0.1f));
            // Several loads pass exactly 0.0 for that argument, among them charge_thump, possess,
            // levelup, nope, the possession sounds, furnace, 1up and both fanfares.
            Resources.AddSound("sound_charge_thump", Content.LoadSound(Engine.SfxManager, "sounds\\charge_thump", 0.0f));
            Resources.AddSound("sound_possess", Content.LoadSound(Engine.SfxManager, "sounds\\possess", 0.0f));
            Resources.AddSound("sound_levelup", Content.LoadSound(Engine.SfxManager, "sounds\\levelup", 0.0f));
            Resources.AddSound("sound_stamina", Content.LoadSound(Engine.SfxManager, "sounds\\stamina", 0.05f));
            Resources.AddSound("sound_whud", Content.LoadSound(Engine.SfxManager, "sounds\\whud", 0.1f));
            
            Resources.AddSound("sound_drop", Content.LoadSound(Engine.SfxManager, "sounds\\drop", 0.025f));
            Resources.AddSound("sound_drop_potion", Content.LoadSound(Engine.SfxManager, "sounds\\drop_potion", 0.05f));
            Resources.AddSound("sound_drop_equipment", Content.LoadSound(Engine.SfxManager, "sounds\\drop_equipment", 0.05f));
            Resources.AddSound("sound_drop_accessory", Content.LoadSound(Engine.SfxManager, "sounds\\drop_accessory", 0.02f));
            Resources.AddSound("sound_drop_scroll", Content.LoadSound(Engine.SfxManager, "sounds\\drop_scroll", 0.05f));
            Resources.AddSound("sound_nope", Content.LoadSound(Engine.SfxManager, "sounds\\nope", 0.0f));
            Resources.AddSound("sound_pickup", Content.LoadSound(Engine.SfxManager, "sounds\\pickup", 0.05f));
            Resources.AddSound("sound_possess_giggle", Content.LoadSound(Engine.SfxManager, "sounds\\possess_giggle", 0.0f));
            Resources.AddSound("sound_possession_possessing", Content.LoadSound(Engine.SfxManager, "sounds\\possession_possessing", 0.0f));
            Resources.AddSound("sound_possession_giggle", Content.LoadSound(Engine.SfxManager, "sounds\\possession_giggle", 0.0f));
            Resources.AddSound("sound_depossess", Content.LoadSound(Engine.SfxManager, "sounds\\depossess", 0.0f));
            Resources.AddSound("sound_door_open", Content.LoadSound(Engine.SfxManager, "sounds\\door_open", 0.05f));
            Resources.AddSound("sound_door_close", Content.LoadSound(Engine.SfxManager, "sounds\\door_close", 0.05f));
            Resources.AddSound("sound_wing_beats", Content.LoadSound(Engine.SfxManager, "sounds\\wing_beats", 0.05f));
            Resources.AddSound("sound_bodyslam", Content.LoadSound(Engine.SfxManager, "sounds\\bodyslam", 0.05f));
            Resources.AddSound("sound_jump", Content.LoadSound(Engine.SfxManager, "sounds\\jump", 0.05f));
            Resources.AddSound("sound_fear", Content.LoadSound(Engine.SfxManager, "sounds\\fear", 0.1f));
            Resources.AddSound("sound_bigboom", Content.LoadSound(Engine.SfxManager, "sounds\\bigboom", 0.05f));
            Resources.AddSound("sound_burning", Content.LoadSound(Engine.SfxManager, "sounds\\burning", 0.075f));
            Resources.AddSound("sound_king_fanfare_enter", Content.LoadSound(Engine.SfxManager, "sounds\\king_enter", 0.0f));
            Resources.AddSound("sound_king_fanfare_exit", Content.LoadSound(Engine.SfxManager, "sounds\\king_exit", 0.0f));
            Resources.AddSound("sound_evil_whisper", Content.LoadSound(Engine.SfxManager, "sounds\\evil_whisper", 0.1f));
            // sound_blessing is the only load in this method that passes a fourth argument, true;
            // every other sound uses the three-argument form.
            Resources.AddSound("sound_blessing", Content.LoadSound(Engine.SfxManager, "sounds\\blessing", 0.1f, true));
            Resources.AddSound("sound_portcullis_open", Content.LoadSound(Engine.SfxManager, "sounds\\portcullis_open", 0.05f));
            Resources.AddSound("sound_portcullis_close", Content.LoadSound(Engine.SfxManager, "sounds\\portcullis_close", 0.05f));
            // The bladed hit and critical pair share 0.125, a value no other sound here uses.
            Resources.AddSound("sound_bladedhit", Content.LoadSound(Engine.SfxManager, "sounds\\bladedhit", 0.125f));
            Resources.AddSound("sound_bladedcritical", Content.LoadSound(Engine.SfxManager, "sounds\\criticalbladedhit", 0.125f));
            
            // The break sounds are grouped with chest_open and furnace. Their third arguments
            // range from 0.0 (furnace) to 0.15 (break_treasure, break_candlestick).
            Resources.AddSound("sound_break_wood", Content.LoadSound(Engine.SfxManager, "sounds\\break_wood", 0.1f));
            Resources.AddSound("sound_break_treasure", Content.LoadSound(Engine.SfxManager, "sounds\\break_treasure", 0.15f));
            Resources.AddSound("sound_break_chest", Content.LoadSound(Engine.SfxManager, "sounds\\break_chest", 0.1f));
            Resources.AddSound("sound_chest_open", Content.LoadSound(Engine.SfxManager, "sounds\\chest_open", 0.1f));
            Resources.AddSound("sound_break_candlestick", Content.LoadSound(Engine.SfxManager, "sounds\\break_candlestick", 0.15f));
            Resources.AddSound("sound_furnace", Content.LoadSound(Engine.SfxManager, "sounds\\furnace", 0.0f));
            
            Resources.AddSound("sound_vomit", Content.LoadSound(Engine.SfxManager, "sounds\\vomit", 0.1f));
            Resources.AddSound("sound_slurp_expel", Content.LoadSound(Engine.SfxManager, "sounds\\slurp_expel", 0.1f));
            Resources.AddSound("sound_splat", Content.LoadSound(Engine.SfxManager, "sounds\\splat", 0.1f));
            Resources.AddSound("sound_blurp", Content.LoadSound(Engine.SfxManager, "sounds\\blurp", 0.15f));
            // shock and criticalshock both pass 0.033, and cackle passes 0.067, finer values than
            // the steps of 0.025 used elsewhere.
            Resources.AddSound("sound_shock", Content.LoadSound(Engine.SfxManager, "sounds\\shock", 0.033f));
            Resources.AddSound("sound_shockcritical", Content.LoadSound(Engine.SfxManager, "sounds\\criticalshock", 0.033f));
            Resources.AddSound("sound_cackle", Content.LoadSound(Engine.SfxManager, "sounds\\cackle", 0.067f));
            Resources.AddSound("sound_marching", Content.LoadSound(Engine.SfxManager, "sounds\\marching", 0.05f));
            Resources.AddSound("sound_ignite", Content.LoadSound(Engine.SfxManager, "sounds\\ignite", 0.05f));
            Resources.AddSound("sound_shapeshift", Content.LoadSound(Engine.SfxManager, "sounds\\shapeshift", 0.025f));
            Resources.AddSound("sound_powerdown", Content.LoadSound(Engine.SfxManager, "sounds\\powerdown", 0.05f));
            
            // These last three loads are followed directly by the particle section, so no sound is
            // registered after sound_shatter_other.
            Resources.AddSound("sound_1up", Content.LoadSound(Engine.SfxManager, "sounds\\1up", 0.0f));
            Resources.AddSound("sound_shatter_glass", Content.LoadSound(Engine.SfxManager, "sounds\\shatter_glass", 0.1f));
            Resources.AddSound("sound_shatter_other", Content.LoadSound(Engine.SfxManager, "sounds\\shatter_other", 0.1f));
            #endregion
            
            #region Particles
            Log.WriteLine("Loading particles");
            // All particle regions and the four animated particle strips below are cut from this
            // one raw texture.
            var particles_texture = Content.LoadTexture("textures\\particles").Texture;
            // Particle textures
            Resources.AddTexture("particle_smoke", new SourceTexture(particles_texture,
                new Rectangle(0, 0, 32, 32)));
            // Particle regions vary from 5×5 to 128×96, so unlike the icon sheets there is no grid
            // formula; each rectangle has to be read as written.
            Resources.AddTexture("particle_magic", new SourceTexture(particles_texture,
                new Rectangle(32, 0, 32, 32)));
            Resources.AddTexture("particle_stamina", new SourceTexture(particles_texture,
                new Rectangle(0, 32, 32, 32)));
            Resources.AddTexture("particle_aggro", new SourceTexture(particles_texture,
                new Rectangle(32, 32, 32, 32)));
            Resources.AddTexture("particle_fire", new SourceTexture(particles_texture,
                new Rectangle(64, 0, 32, 32)));
            Resources.AddTexture("particle_grin", new SourceTexture(particles_texture,
                new Rectangle(64, 32, 32, 32)));
            // The four 8×8 particles fill the strip at y 0 from x 96 to 127.
            // particle_aether_sparkle (7×7 at (96, 8)) sits directly beneath the first of them.
            Resources.AddTexture("particle_poison", new SourceTexture(particles_texture,
                new Rectangle(96, 0, 8, 8)));
            Resources.AddTexture("particle_bloodorb", new SourceTexture(particles_texture,
                new Rectangle(104, 0, 8, 8)));
            Resources.AddTexture("particle_feather_black", new SourceTexture(particles_texture,
                new Rectangle(112, 0, 8, 8)));
            Resources.AddTexture("particle_feather_aether", new SourceTexture(particles_texture,
                new Rectangle(120, 0, 8, 8)));
            Resources.AddTexture("particle_wing_aether", new SourceTexture(particles_texture,
                new Rectangle(0, 128, 32, 32)));
            Resources.AddTexture("particle_fear_debuff", new SourceTexture(particles_texture,
                new Rectangle(32, 128, 32, 32)));
            Resources.AddTexture("particle_squiggle", new SourceTexture(particles_texture,
                new Rectangle(96, 32, 16, 16)));
            Resources.AddTexture("particle_shield", new SourceTexture(particles_texture,
                new Rectangle(0, 160, 96, 96)));
            Resources.AddTexture("particle_aether_sparkle", new SourceTexture(particles_texture,
                new Rectangle(96, 8, 7, 7)));
            Resources.AddTexture("particle_regeneration", new SourceTexture(particles_texture,
                new Rectangle(112, 32, 16, 16)));
            Resources.AddTexture("particle_magic_missile", new SourceTexture(particles_texture,
                new Rectangle(96, 48, 16, 16)));
            Resources.AddTexture("particle_fireball_core", new SourceTexture(particles_texture,
                new Rectangle(128, 0, 32, 32)));
            Resources.AddTexture("particle_snowflake", new SourceTexture(particles_texture,
                new Rectangle(0, 480, 32, 32)));
            Resources.AddTexture("particle_cloud", new SourceTexture(particles_texture,
                new Rectangle(32, 480, 32, 32)));
            // The six juggle frames are 7×7 on an 8-pixel pitch, so one blank pixel separates
            // neighbours. Frames 0 to 3 are at x 65, 73, 81 and 89 on row y 481; frames 4 and 5
            // are at x 65 and 73 on row y 489.
            Resources.AddTexture("particle_juggle0", new SourceTexture(particles_texture,
                new Rectangle(65, 481, 7, 7)));
            Resources.AddTexture("particle_juggle1", new SourceTexture(particles_texture,
                new Rectangle(73, 481, 7, 7)));
            Resources.AddTexture("particle_juggle2", new SourceTexture(particles_texture,
                new Rectangle(81, 481, 7, 7)));
            Resources.AddTexture("particle_juggle3", new SourceTexture(particles_texture,
                new Rectangle(89, 481, 7, 7)));
            Resources.AddTexture("particle_juggle4", new SourceTexture(particles_texture,
                new Rectangle(65, 489, 7, 7)));
            Resources.AddTexture("particle_juggle5", new SourceTexture(particles_texture,
                new Rectangle(73, 489, 7, 7)));
            Resources.AddTexture("particle_guard", new SourceTexture(particles_texture,
                new Rectangle(64, 128, 16, 16)));
            // 1UP has no particle_ prefix even though it is cut from the particle sheet, so any
            // lookup must use this exact key.
            Resources.AddTexture("1UP", new SourceTexture(particles_texture,
                new Rectangle(224, 448, 32, 32)));
            // The eight crate debris pieces are 32×32 in two rows of four, numbered left to right.
            // Piece k is at (32·(k mod 4), 64 + 32·(k div 4)); for example particle_crate5 is at
            // (32, 96).
            Resources.AddTexture("particle_crate0", new SourceTexture(particles_texture,
                new Rectangle(0, 64, 32, 32)));
            Resources.AddTexture("particle_crate1", new SourceTexture(particles_texture,
                new Rectangle(32, 64, 32, 32)));
            Resources.AddTexture("particle_crate2", new SourceTexture(particles_texture,
                new Rectangle(64, 64, 32, 32)));
            Resources.AddTexture("particle_crate3", new SourceTexture(particles_texture,
                new Rectangle(96, 64, 32, 32)));
            Resources.AddTexture("particle_crate4", new SourceTexture(particles_texture,
                new Rectangle(0, 96, 32, 32)));
            Resources.AddTexture("particle_crate5", new SourceTexture(particles_texture,
                new Rectangle(32, 96, 32, 32)));
            Resources.AddTexture("particle_crate6", new SourceTexture(particles_texture,
                new Rectangle(64, 96, 32, 32)));
            Resources.AddTexture("particle_crate7", new SourceTexture(particles_texture,
                new Rectangle(96, 96, 32, 32)));
            // Shelf debris mixes sizes. Pieces 0 to 4 are 16×16, stacked down x 192 from y 0 to y
            // 64. Pieces 5 to 9 are 32×32, stacked down x 160 from y 96 to y 224.
            Resources.AddTexture("particle_shelves0", new SourceTexture(particles_texture,
                new Rectangle(192, 0, 16, 16)));
            Resources.AddTexture("particle_shelves1", new SourceTexture(particles_texture,
                new Rectangle(192, 16, 16, 16)));
            Resources.AddTexture("particle_shelves2", new SourceTexture(particles_texture,
                new Rectangle(192, 32, 16, 16)));
            Resources.AddTexture("particle_shelves3", new SourceTexture(particles_texture,
                new Rectangle(192, 48, 16, 16)));
            Resources.AddTexture("particle_shelves4", new SourceTexture(particles_texture,
                new Rectangle(192, 64, 16, 16)));
            Resources.AddTexture("particle_shelves5", new SourceTexture(particles_texture,
                new Rectangle(160, 96, 32, 32)));
            Resources.AddTexture("particle_shelves6", new SourceTexture(particles_texture,
                new Rectangle(160, 128, 32, 32)));
            Resources.AddTexture("particle_shelves7", new SourceTexture(particles_texture,
                new Rectangle(160, 160, 32, 32)));
            Resources.AddTexture("particle_shelves8", new SourceTexture(particles_texture,
                new Rectangle(160, 192, 32, 32)));
            Resources.AddTexture("particle_shelves9", new SourceTexture(particles_texture,
                new Rectangle(160, 224, 32, 32)));
            // The seven treasure chips are 6×6 or 5×5 and are packed inside the small square from
            // (192, 80) to (207, 95).
            Resources.AddTexture("particle_treasure0", new SourceTexture(particles_texture,
                new Rectangle(192, 80, 6, 6)));
            Resources.AddTexture("particle_treasure1", new SourceTexture(particles_texture,
                new Rectangle(198, 80, 6, 6)));
            Resources.AddTexture("particle_treasure2", new SourceTexture(particles_texture,
                new Rectangle(202, 86, 6, 6)));
            Resources.AddTexture("particle_treasure3", new SourceTexture(particles_texture,
                new Rectangle(192, 86, 5, 5)));
            Resources.AddTexture("particle_treasure4", new SourceTexture(particles_texture,
                new Rectangle(192, 91, 5, 5)));
            Resources.AddTexture("particle_treasure5", new SourceTexture(particles_texture,
                new Rectangle(197, 86, 5, 5)));
            Resources.AddTexture("particle_treasure6", new SourceTexture(particles_texture,
                new Rectangle(197, 91, 5, 5)));
            // Each chest tier has a 32×32 lid and box, with the lid directly above the box in one
            // column: copper at x 192 (y 128 and 160), silver at x 192 (y 192 and 224), gold at x
            // 224 (y 192 and 224).
            Resources.AddTexture("particle_chest_copper_lid", new SourceTexture(particles_texture,
                new Rectangle(192, 128, 32, 32)));
            Resources.AddTexture("particle_chest_copper_box", new SourceTexture(particles_texture,
                new Rectangle(192, 160, 32, 32)));
            Resources.AddTexture("particle_chest_silver_lid", new SourceTexture(particles_texture,
                new Rectangle(192, 192, 32, 32)));
            Resources.AddTexture("particle_chest_silver_box", new SourceTexture(particles_texture,
                new Rectangle(192, 224, 32, 32)));
            Resources.AddTexture("particle_chest_gold_lid", new SourceTexture(particles_texture,
                new Rectangle(224, 192, 32, 32)));
            Resources.AddTexture("particle_chest_gold_box", new SourceTexture(particles_texture,
                new Rectangle(224, 224, 32, 32)));
            // Candlestick debris uses three adjacent 32-pixel columns, one per metal (x 256, 288,
            // 320). The top piece is at y 192 and the bottom at y 224.
            Resources.AddTexture("particle_candlestick_copper_top", new SourceTexture(particles_texture,
                new Rectangle(256, 192, 32, 32)));
            Resources.AddTexture("particle_candlestick_copper_bottom", new SourceTexture(particles_texture,
                new Rectangle(256, 224, 32, 32)));
            Resources.AddTexture("particle_candlestick_silver_top", new SourceTexture(particles_texture,
                new Rectangle(288, 192, 32, 32)));
            Resources.AddTexture("particle_candlestick_silver_bottom", new SourceTexture(particles_texture,
                new Rectangle(288, 224, 32, 32)));
            Resources.AddTexture("particle_candlestick_gold_top", new SourceTexture(particles_texture,
                new Rectangle(320, 192, 32, 32)));
            Resources.AddTexture("particle_candlestick_gold_bottom", new SourceTexture(particles_texture,
                new Rectangle(320, 224, 32, 32)));
            // Forge sparks 0 to 7 are 8×8 in a four-wide, two-high block starting at (192, 96).
            // Sparks 8 and 9 are 16×16, side by side just below at y 112.
            Resources.AddTexture("particle_forge0", new SourceTexture(particles_texture,
                new Rectangle(192, 96, 8, 8)));
            Resources.AddTexture("particle_forge1", new SourceTexture(particles_texture,
                new Rectangle(200, 96, 8, 8)));
            Resources.AddTexture("particle_forge2", new SourceTexture(particles_texture,
                new Rectangle(208, 96, 8, 8)));
            Resources.AddTexture("particle_forge3", new SourceTexture(particles_texture,
                new Rectangle(216, 96, 8, 8)));
            Resources.AddTexture("particle_forge4", new SourceTexture(particles_texture,
                new Rectangle(192, 104, 8, 8)));
            Resources.AddTexture("particle_forge5", new SourceTexture(particles_texture,
                new Rectangle(200, 104, 8, 8)));
            Resources.AddTexture("particle_forge6", new SourceTexture(particles_texture,
                new Rectangle(208, 104, 8, 8)));
            Resources.AddTexture("particle_forge7", new SourceTexture(particles_texture,
                new Rectangle(216, 104, 8, 8)));
            Resources.AddTexture("particle_forge8", new SourceTexture(particles_texture,
                new Rectangle(192, 112, 16, 16)));
            Resources.AddTexture("particle_forge9", new SourceTexture(particles_texture,
                new Rectangle(208, 112, 16, 16)));
            // The four anvil pieces form a 2×2 block of 32×32 cells at (352, 192), numbered down
            // each column first: 0 and 1 at x 352, 2 and 3 at x 384.
            Resources.AddTexture("particle_anvil0", new SourceTexture(particles_texture,
                new Rectangle(352, 192, 32, 32)));
            Resources.AddTexture("particle_anvil1", new SourceTexture(particles_texture,
                new Rectangle(352, 224, 32, 32)));
            Resources.AddTexture("particle_anvil2", new SourceTexture(particles_texture,
                new Rectangle(384, 192, 32, 32)));
            Resources.AddTexture("particle_anvil3", new SourceTexture(particles_texture,
                new Rectangle(384, 224, 32, 32)));
            // Armor stand pieces 0 to 3 are 16×16 in a 2×2 block at (416, 192), numbered across
            // each row. Piece 4 is 32×32 below them at (416, 224), and pieces 5 and 6 are 32×32 in
            // the next column at x 448.
            Resources.AddTexture("particle_armorstand0", new SourceTexture(particles_texture,
                new Rectangle(416, 192, 16, 16)));
            Resources.AddTexture("particle_armorstand1", new SourceTexture(particles_texture,
                new Rectangle(432, 192, 16, 16)));
            Resources.AddTexture("particle_armorstand2", new SourceTexture(particles_texture,
                new Rectangle(416, 208, 16, 16)));
            Resources.AddTexture("particle_armorstand3", new SourceTexture(particles_texture,
                new Rectangle(432, 208, 16, 16)));
            Resources.AddTexture("particle_armorstand4", new SourceTexture(particles_texture,
                new Rectangle(416, 224, 32, 32)));
            Resources.AddTexture("particle_armorstand5", new SourceTexture(particles_texture,
                new Rectangle(448, 192, 32, 32)));
            Resources.AddTexture("particle_armorstand6", new SourceTexture(particles_texture,
                new Rectangle(448, 224, 32, 32)));
            // The twelve weapon rack pieces come in six sizes, from 8×16 to 32×32, fitted into the
            // block from (224, 352) to (287, 447).
            Resources.AddTexture("particle_weaponrack00", new SourceTexture(particles_texture,
                new Rectangle(224, 352, 32, 32)));
            Resources.AddTexture("particle_weaponrack01", new SourceTexture(particles_texture,
                new Rectangle(256, 352, 16, 32)));
            Resources.AddTexture("particle_weaponrack02", new SourceTexture(particles_texture,
                new Rectangle(272, 352, 16, 32)));
            Resources.AddTexture("particle_weaponrack03", new SourceTexture(particles_texture,
                new Rectangle(224, 384, 16, 32)));
            Resources.AddTexture("particle_weaponrack04", new SourceTexture(particles_texture,
                new Rectangle(240, 384, 16, 32)));
            Resources.AddTexture("particle_weaponrack05", new SourceTexture(particles_texture,
                new Rectangle(256, 384, 16, 32)));
            Resources.AddTexture("particle_weaponrack06", new SourceTexture(particles_texture,
                new Rectangle(272, 384, 16, 32)));
            Resources.AddTexture("particle_weaponrack07", new SourceTexture(particles_texture,
                new Rectangle(224, 416, 16, 8)));
            Resources.AddTexture("particle_weaponrack08", new SourceTexture(particles_texture,
                new Rectangle(224, 424, 16, 24)));
            Resources.AddTexture("particle_weaponrack09", new SourceTexture(particles_texture,
                new Rectangle(240, 416, 8, 16)));
            Resources.AddTexture("particle_weaponrack10", new SourceTexture(particles_texture,
                new Rectangle(248, 416, 8, 16)));
            Resources.AddTexture("particle_weaponrack11", new SourceTexture(particles_texture,
                new Rectangle(240, 432, 16, 16)));
            
            Resources.AddTexture("particle_yarnball", new SourceTexture(particles_texture,
                new Rectangle(112, 48, 16, 16)));
            // The two light textures are 64×64 glows stacked in one column at (96, 128) and (96,
            // 192).
            Resources.AddTexture("particle_light", new SourceTexture(particles_texture,
                new Rectangle(96, 128, 64, 64)));
            Resources.AddTexture("particle_light_white", new SourceTexture(particles_texture,
                new Rectangle(96, 192, 64, 64)));
            Resources.AddTexture("particle_starburst", new SourceTexture(particles_texture,
                new Rectangle(208, 0, 48, 48)));
            Resources.AddTexture("particle_vomit", new SourceTexture(particles_texture,
                new Rectangle(128, 96, 32, 32)));
            // The 12×4 bone ends on row 195, and the 16×11 bone spear starts at y 197, leaving one
            // blank row between them.
            Resources.AddTexture("particle_bone", new SourceTexture(particles_texture,
                new Rectangle(480, 192, 12, 4)));
            Resources.AddTexture("particle_bone_spear", new SourceTexture(particles_texture,
                new Rectangle(480, 197, 16, 11)));
            Resources.AddTexture("particle_egg", new SourceTexture(particles_texture,
                new Rectangle(288, 397, 16, 19)));
            Resources.AddTexture("particle_ravinder", new SourceTexture(particles_texture,
                new Rectangle(128, 32, 32, 32)));
            Resources.AddTexture("particle_devyn", new SourceTexture(particles_texture,
                new Rectangle(128, 64, 32, 32)));
            Resources.AddTexture("particle_trask", new SourceTexture(particles_texture,
                new Rectangle(160, 32, 32, 32)));
            Resources.AddTexture("particle_stack", new SourceTexture(particles_texture,
                new Rectangle(160, 64, 32, 32)));
            Resources.AddTexture("particle_ravinder_small", new SourceTexture(particles_texture,
                new Rectangle(160, 0, 16, 16)));
            Resources.AddTexture("particle_devyn_small", new SourceTexture(particles_texture,
                new Rectangle(160, 16, 16, 16)));
            Resources.AddTexture("particle_trask_small", new SourceTexture(particles_texture,
                new Rectangle(176, 0, 16, 16)));
            Resources.AddTexture("particle_stack_small", new SourceTexture(particles_texture,
                new Rectangle(176, 16, 16, 16)));
            Resources.AddTexture("particle_vomit", new SourceTexture(particles_texture,
                new Rectangle(256, 416, 32, 32)));
            // particle_gold_additive is 64×64. The hit orb that follows is 96×96, the same size as
            // particle_shield, and the largest non-animated particles here.
            Resources.AddTexture("particle_gold_additive", new SourceTexture(particles_texture,
                new Rectangle(320, 352, 64, 64)));
            Resources.AddTexture("particle_hitorb", new SourceTexture(particles_texture,
                new Rectangle(128, 352, 96, 96)));
            Resources.AddTexture("particle_hitspark", new SourceTexture(particles_texture,
                new Rectangle(208, 48, 48, 48)));
            Resources.AddTexture("particle_smashstar", new SourceTexture(particles_texture,
                new Rectangle(128, 96, 32, 32)));
            // particle_stab uses the uniform-duration AnimatedTexture form: five 128×96 frames at
            // 0.075 s each, 0.375 s for one pass. The first four run across y 256 and the fifth
            // wraps to (0, 352).
            Resources.AddTexture("particle_stab", new AnimatedTexture(particles_texture, TimeSpan.FromSeconds(0.075),
                new Rectangle(0, 256, 128, 96),
                new Rectangle(128, 256, 128, 96),
                new Rectangle(256, 256, 128, 96),
                new Rectangle(384, 256, 128, 96),
                new Rectangle(0, 352, 128, 96)));
            // particle_slash uses the same 0.075 s per frame for five 96×96 frames, so slash and
            // stab both take 0.375 s. Its frames start at (320, 0) and (416, 0), then continue
            // along y 96 from x 224.
            Resources.AddTexture("particle_slash", new AnimatedTexture(particles_texture, TimeSpan.FromSeconds(0.075),
                new Rectangle(320, 0, 96, 96),
                new Rectangle(416, 0, 96, 96),
                new Rectangle(224, 96, 96, 96),
                new Rectangle(320, 96, 96, 96),
                new Rectangle(416, 96, 96, 96)));
            // Seven 16×16 worm frames at 0.05 s give 0.35 s per pass: four across y 448 and three
            // across y 464.
            Resources.AddTexture("particle_worms", new AnimatedTexture(particles_texture, TimeSpan.FromSeconds(0.05),
                new Rectangle(0, 448, 16, 16),
                new Rectangle(16, 448, 16, 16),
                new Rectangle(32, 448, 16, 16),
                new Rectangle(48, 448, 16, 16),
                new Rectangle(0, 464, 16, 16),
                new Rectangle(16, 464, 16, 16),
                new Rectangle(32, 464, 16, 16)));
            // Four 16×16 current frames at 0.067 s give about 0.268 s per pass, laid out as a 2×2
            // block starting at (64, 448).
            Resources.AddTexture("particle_electric_current", new AnimatedTexture(particles_texture, TimeSpan.FromSeconds(0.067),
                new Rectangle(64, 448, 16, 16),
                new Rectangle(80, 448, 16, 16),
                new Rectangle(64, 464, 16, 16),
                new Rectangle(80, 464, 16, 16)));
            // texture_vomit is a separate whole image, distinct from the particle_vomit slices of
            // the particle sheet.
            Resources.AddTexture("texture_vomit", Content.LoadTexture("textures\\vomit"));
            #endregion
            
            #region Items
            Log.WriteLine("Loading items");
            var map_items = Content.LoadTexture("textures\\mapitems").Texture;
            // Map items are small and irregular, from 6 to 29 pixels wide, and packed tightly on
            // their own sheet, so each region has to be read as given. The potion and its _lbl
            // version are the same 9×10 size, one above the other at y 1 and y 13.
            Resources.AddTexture("item_map_potion", new SourceTexture(map_items,
                new Rectangle(1, 1, 9, 10)));
            Resources.AddTexture("item_map_potion_lbl", new SourceTexture(map_items,
                new Rectangle(1, 13, 9, 10)));
            Resources.AddTexture("item_map_sword", new SourceTexture(map_items,
                new Rectangle(11, 1, 22, 12)));
            Resources.AddTexture("item_map_2hsword", new SourceTexture(map_items,
                new Rectangle(11, 14, 28, 15)));
            Resources.AddTexture("item_map_axe", new SourceTexture(map_items,
                new Rectangle(34, 1, 24, 12)));
            Resources.AddTexture("item_map_2haxe", new SourceTexture(map_items,
                new Rectangle(40, 14, 27, 17)));
            Resources.AddTexture("item_map_dagger", new SourceTexture(map_items,
                new Rectangle(59, 1, 17, 9)));
            Resources.AddTexture("item_map_wand", new SourceTexture(map_items,
                new Rectangle(77, 1, 17, 11)));
            Resources.AddTexture("item_map_staff", new SourceTexture(map_items,
                new Rectangle(68, 13, 26, 17)));
            Resources.AddTexture("item_map_shield", new SourceTexture(map_items,
                new Rectangle(97, 20, 26, 17)));
            Resources.AddTexture("item_map_accessory_ring", new SourceTexture(map_items,
                new Rectangle(22, 30, 9, 9)));
            Resources.AddTexture("item_map_tome", new SourceTexture(map_items,
                new Rectangle(31, 32, 14, 11)));
            // The retro icons fill a 3×3 block of 18×18 cells starting at (0, 49), read across
            // each row. The exception is the sketch, a 13×14 region at (39, 69) inside the cell
            // where a ninth 18×18 icon would sit.
            Resources.AddTexture("item_map_retro_gameboy", new SourceTexture(map_items,
                new Rectangle(0, 49, 18, 18)));
            Resources.AddTexture("item_map_retro_ega", new SourceTexture(map_items,
                new Rectangle(18, 49, 18, 18)));
            Resources.AddTexture("item_map_retro_c64", new SourceTexture(map_items,
                new Rectangle(36, 49, 18, 18)));
            Resources.AddTexture("item_map_retro_apple2", new SourceTexture(map_items,
                new Rectangle(0, 67, 18, 18)));
            Resources.AddTexture("item_map_retro_vic20", new SourceTexture(map_items,
                new Rectangle(18, 67, 18, 18)));
            Resources.AddTexture("item_map_retro_sketch", new SourceTexture(map_items,
                new Rectangle(39, 69, 13, 14)));
            Resources.AddTexture("item_map_retro_cga41", new SourceTexture(map_items,
                new Rectangle(0, 85, 18, 18)));
            Resources.AddTexture("item_map_retro_cga42", new SourceTexture(map_items,
                new Rectangle(18, 85, 18, 18)));
            Resources.AddTexture("item_map_retro_cga5", new SourceTexture(map_items,
                new Rectangle(36, 85, 18, 18)));
            Resources.AddTexture("item_map_armor_plate", new SourceTexture(map_items,
                new Rectangle(55, 33, 21, 21)));
            Resources.AddTexture("item_map_armor_leather", new SourceTexture(map_items,
                new Rectangle(55, 56, 21, 21)));
            Resources.AddTexture("item_map_armor_cloth", new SourceTexture(map_items,
                new Rectangle(55, 79, 27, 19)));
            Resources.AddTexture("item_map_boots_heavy", new SourceTexture(map_items,
                new Rectangle(95, 1, 19, 18)));
            Resources.AddTexture("item_map_boots_light", new SourceTexture(map_items,
                new Rectangle(1, 29, 19, 19)));
            Resources.AddTexture("item_map_accessory_amulet", new SourceTexture(map_items,
                new Rectangle(77, 38, 7, 7)));
            Resources.AddTexture("item_map_accessory_earring", new SourceTexture(map_items,
                new Rectangle(85, 38, 6, 6)));
            Resources.AddTexture("item_map_scroll", new SourceTexture(map_items,
                new Rectangle(79, 46, 14, 12)));
            Resources.AddTexture("item_map_holy_water", new SourceTexture(map_items,
                new Rectangle(92, 38, 15, 14)));
            Resources.AddTexture("item_map_eye_of_the_allfather", new SourceTexture(map_items,
                new Rectangle(0, 103, 9, 9)));
            Resources.AddTexture("item_map_grandmaster_medallion", new SourceTexture(map_items,
                new Rectangle(0, 112, 11, 11)));
            Resources.AddTexture("item_map_gore_boots", new SourceTexture(map_items,
                new Rectangle(11, 103, 21, 21)));
            Resources.AddTexture("item_map_multipurpose_jewelry", new SourceTexture(map_items,
                new Rectangle(32, 103, 8, 8)));
            Resources.AddTexture("item_map_smash_fist", new SourceTexture(map_items,
                new Rectangle(32, 111, 12, 12)));
            Resources.AddTexture("item_map_swamp_boots", new SourceTexture(map_items,
                new Rectangle(44, 103, 21, 21)));
            Resources.AddTexture("item_map_blood_hatchet", new SourceTexture(map_items,
                new Rectangle(65, 99, 26, 14)));
            Resources.AddTexture("item_map_blood_axe", new SourceTexture(map_items,
                new Rectangle(77, 58, 29, 19)));
            Resources.AddTexture("item_map_alchemists_manual", new SourceTexture(map_items,
                new Rectangle(115, 0, 14, 11)));
            Resources.AddTexture("item_map_spiked_shield", new SourceTexture(map_items,
                new Rectangle(106, 38, 28, 22)));
            Resources.AddTexture("item_map_flame_aegis", new SourceTexture(map_items,
                new Rectangle(106, 60, 23, 23)));
            Resources.AddTexture("item_map_poisoners_satchel", new SourceTexture(map_items,
                new Rectangle(83, 77, 22, 18)));
            Resources.AddTexture("item_map_templar_longsword", new SourceTexture(map_items,
                new Rectangle(105, 83, 25, 14)));
            Resources.AddTexture("item_map_pork_poker", new SourceTexture(map_items,
                new Rectangle(65, 113, 20, 8)));
            Resources.AddTexture("item_map_cold_iron_cleaver", new SourceTexture(map_items,
                new Rectangle(85, 113, 22, 13)));
            Resources.AddTexture("item_map_rod_of_destruction", new SourceTexture(map_items,
                new Rectangle(91, 97, 19, 14)));
            Resources.AddTexture("item_map_bone_armor", new SourceTexture(map_items,
                new Rectangle(124, 11, 23, 23)));
            Resources.AddTexture("item_map_eye_of_eternity", new SourceTexture(map_items,
                new Rectangle(129, 0, 12, 11)));
            Resources.AddTexture("item_map_temporal_ring", new SourceTexture(map_items,
                new Rectangle(107, 111, 9, 9)));
            Resources.AddTexture("item_map_sorcerors_codex", new SourceTexture(map_items,
                new Rectangle(134, 34, 18, 15)));
            Resources.AddTexture("item_map_gore_fist", new SourceTexture(map_items,
                new Rectangle(110, 97, 12, 12)));
            Resources.AddTexture("item_map_winged_cape", new SourceTexture(map_items,
                new Rectangle(129, 60, 24, 21)));
            Resources.AddTexture("item_map_skin_boots", new SourceTexture(map_items,
                new Rectangle(130, 81, 21, 21)));
            Resources.AddTexture("item_map_golden_ticket", new SourceTexture(map_items,
                new Rectangle(116, 109, 14, 12)));
            Resources.AddTexture("item_map_floppy", new SourceTexture(map_items,
                new Rectangle(130, 102, 15, 9)));
            // The eight icon keys are 12×8: four columns 12 pixels apart from x 150, with the
            // _minor form at y 0 and the _major form directly below at y 8.
            Resources.AddTexture("item_map_icon_devyn_minor", new SourceTexture(map_items,
                new Rectangle(150, 0, 12, 8)));
            Resources.AddTexture("item_map_icon_devyn_major", new SourceTexture(map_items,
                new Rectangle(150, 8, 12, 8)));
            Resources.AddTexture("item_map_icon_trask_minor", new SourceTexture(map_items,
                new Rectangle(162, 0, 12, 8)));
            Resources.AddTexture("item_map_icon_trask_major", new SourceTexture(map_items,
                new Rectangle(162, 8, 12, 8)));
            Resources.AddTexture("item_map_icon_ravinder_minor", new SourceTexture(map_items,
                new Rectangle(174, 0, 12, 8)));
            Resources.AddTexture("item_map_icon_ravinder_major", new SourceTexture(map_items,
                new Rectangle(174, 8, 12, 8)));
            Resources.AddTexture("item_map_icon_stack_minor", new SourceTexture(map_items,
                new Rectangle(186, 0, 12, 8)));
            Resources.AddTexture("item_map_icon_stack_major", new SourceTexture(map_items,
                new Rectangle(186, 8, 12, 8)));
            Resources.AddTexture("item_map_page", new SourceTexture(map_items,
                new Rectangle(147, 16, 18, 10)));
            Resources.AddTexture("item_map_scrap", new SourceTexture(map_items,
                new Rectangle(166, 16, 18, 14)));
            Resources.AddTexture("item_map_shamrock", new SourceTexture(map_items,
                new Rectangle(184, 16, 9, 9)));
            
            // Inventory items are 32×32 cells on a 32-pixel grid. The key order does not follow
            // the grid order, so each rectangle has to be checked against the sheet on its own.
            var inv_items = Content.LoadTexture("textures\\inventoryitems").Texture;
            Resources.AddTexture("item_inv_potion", new SourceTexture(inv_items,
                new Rectangle(0, 0, 32, 32)));
            // The sixteen potion labels fill a 4×4 block starting at (0, 32). Label k is at (32·(k
            // mod 4), 32 + 32·(k div 4)), so lbl5 is at (32, 64) and lbl12 at (0, 128). The
            // unlabelled potion is at (0, 0), directly above lbl0.
            Resources.AddTexture("item_inv_potion_lbl0", new SourceTexture(inv_items,
                new Rectangle(0, 32, 32, 32)));
            Resources.AddTexture("item_inv_potion_lbl1", new SourceTexture(inv_items,
                new Rectangle(32, 32, 32, 32)));
            Resources.AddTexture("item_inv_potion_lbl2", new SourceTexture(inv_items,
                new Rectangle(64, 32, 32, 32)));
            Resources.AddTexture("item_inv_potion_lbl3", new SourceTexture(inv_items,
                new Rectangle(96, 32, 32, 32)));
            Resources.AddTexture("item_inv_potion_lbl4", new SourceTexture(inv_items,
                new Rectangle(0, 64, 32, 32)));
            Resources.AddTexture("item_inv_potion_lbl5", new SourceTexture(inv_items,
                new Rectangle(32, 64, 32, 32)));
            Resources.AddTexture("item_inv_potion_lbl6", new SourceTexture(inv_items,
                new Rectangle(64, 64, 32, 32)));
            Resources.AddTexture("item_inv_potion_lbl7", new SourceTexture(inv_items,
                new Rectangle(96, 64, 32, 32)));
            Resources.AddTexture("item_inv_potion_lbl8", new SourceTexture(inv_items,
                new Rectangle(0, 96, 32, 32)));
            Resources.AddTexture("item_inv_potion_lbl9", new SourceTexture(inv_items,
                new Rectangle(32, 96, 32, 32)));
            Resources.AddTexture("item_inv_potion_lbl10", new SourceTexture(inv_items,
                new Rectangle(64, 96, 32, 32)));
            Resources.AddTexture("item_inv_potion_lbl11", new SourceTexture(inv_items,
                new Rectangle(96, 96, 32, 32)));
            Resources.AddTexture("item_inv_potion_lbl12", new SourceTexture(inv_items,
                new Rectangle(0, 128, 32, 32)));
            Resources.AddTexture("item_inv_potion_lbl13", new SourceTexture(inv_items,
                new Rectangle(32, 128, 32, 32)));
            Resources.AddTexture("item_inv_potion_lbl14", new SourceTexture(inv_items,
                new Rectangle(64, 128, 32, 32)));
            Resources.AddTexture("item_inv_potion_lbl15", new SourceTexture(inv_items,
                new Rectangle(96, 128, 32, 32)));
            // The weapon icons take the rest of the top row after the potion, x 32 to 224 in steps
            // of 32. They follow the same order as their map-sheet counterparts: sword, 2hsword,
            // axe, 2haxe, dagger, wand, staff.
            Resources.AddTexture("item_inv_sword", new SourceTexture(inv_items,
                new Rectangle(32, 0, 32, 32)));
            Resources.AddTexture("item_inv_2hsword", new SourceTexture(inv_items,
                new Rectangle(64, 0, 32, 32)));
            Resources.AddTexture("item_inv_axe", new SourceTexture(inv_items,
                new Rectangle(96, 0, 32, 32)));
            Resources.AddTexture("item_inv_2haxe", new SourceTexture(inv_items,
                new Rectangle(128, 0, 32, 32)));
            Resources.AddTexture("item_inv_dagger", new SourceTexture(inv_items,
                new Rectangle(160, 0, 32, 32)));
            Resources.AddTexture("item_inv_wand", new SourceTexture(inv_items,
                new Rectangle(192, 0, 32, 32)));
            Resources.AddTexture("item_inv_staff", new SourceTexture(inv_items,
                new Rectangle(224, 0, 32, 32)));
            Resources.AddTexture("item_inv_boots_heavy", new SourceTexture(inv_items,
                new Rectangle(128, 32, 32, 32)));
            Resources.AddTexture("item_inv_shield", new SourceTexture(inv_items,
                new Rectangle(160, 32, 32, 32)));
            Resources.AddTexture("item_inv_armor_plate", new SourceTexture(inv_items,
                new Rectangle(192, 32, 32, 32)));
            Resources.AddTexture("item_inv_accessory_ring", new SourceTexture(inv_items,
                new Rectangle(224, 32, 32, 32)));
            Resources.AddTexture("item_inv_tome", new SourceTexture(inv_items,
                new Rectangle(128, 64, 32, 32)));
            Resources.AddTexture("item_inv_armor_leather", new SourceTexture(inv_items,
                new Rectangle(160, 64, 32, 32)));
            Resources.AddTexture("item_inv_armor_cloth", new SourceTexture(inv_items,
                new Rectangle(192, 64, 32, 32)));
            Resources.AddTexture("item_inv_boots_light", new SourceTexture(inv_items,
                new Rectangle(224, 64, 32, 32)));
            Resources.AddTexture("item_inv_accessory_amulet", new SourceTexture(inv_items,
                new Rectangle(128, 96, 32, 32)));
            Resources.AddTexture("item_inv_accessory_earring", new SourceTexture(inv_items,
                new Rectangle(160, 96, 32, 32)));
            // The nine retro inventory icons fill a 3×3 block of 32×32 cells at (0, 160), read
            // across each row, in the same order as on the map sheet.
            Resources.AddTexture("item_inv_retro_gameboy", new SourceTexture(inv_items,
                new Rectangle(0, 160, 32, 32)));
            Resources.AddTexture("item_inv_retro_ega", new SourceTexture(inv_items,
                new Rectangle(32, 160, 32, 32)));
            Resources.AddTexture("item_inv_retro_c64", new SourceTexture(inv_items,
                new Rectangle(64, 160, 32, 32)));
            Resources.AddTexture("item_inv_retro_apple2", new SourceTexture(inv_items,
                new Rectangle(0, 192, 32, 32)));
            Resources.AddTexture("item_inv_retro_vic20", new SourceTexture(inv_items,
                new Rectangle(32, 192, 32, 32)));
            Resources.AddTexture("item_inv_retro_sketch", new SourceTexture(inv_items,
                new Rectangle(64, 192, 32, 32)));
            Resources.AddTexture("item_inv_retro_cga41", new SourceTexture(inv_items,
                new Rectangle(0, 224, 32, 32)));
            Resources.AddTexture("item_inv_retro_cga42", new SourceTexture(inv_items,
                new Rectangle(32, 224, 32, 32)));
            Resources.AddTexture("item_inv_retro_cga5", new SourceTexture(inv_items,
                new Rectangle(64, 224, 32, 32)));
            Resources.AddTexture("item_inv_scroll", new SourceTexture(inv_items,
                new Rectangle(192, 96, 32, 32)));
            Resources.AddTexture("item_inv_holy_water", new SourceTexture(inv_items,
                new Rectangle(224, 96, 32, 32)));
            Resources.AddTexture("item_inv_eye_of_the_allfather", new SourceTexture(inv_items,
                new Rectangle(128, 128, 32, 32)));
            Resources.AddTexture("item_inv_grandmaster_medallion", new SourceTexture(inv_items,
                new Rectangle(160, 128, 32, 32)));
            Resources.AddTexture("item_inv_gore_boots", new SourceTexture(inv_items,
                new Rectangle(192, 128, 32, 32)));
            Resources.AddTexture("item_inv_multipurpose_jewelry", new SourceTexture(inv_items,
                new Rectangle(224, 128, 32, 32)));
            Resources.AddTexture("item_inv_smash_fist", new SourceTexture(inv_items,
                new Rectangle(96, 160, 32, 32)));
            Resources.AddTexture("item_inv_swamp_boots", new SourceTexture(inv_items,
                new Rectangle(128, 160, 32, 32)));
            Resources.AddTexture("item_inv_blood_hatchet", new SourceTexture(inv_items,
                new Rectangle(160, 160, 32, 32)));
            Resources.AddTexture("item_inv_blood_axe", new SourceTexture(inv_items,
                new Rectangle(192, 160, 32, 32)));
            Resources.AddTexture("item_inv_alchemists_manual", new SourceTexture(inv_items,
                new Rectangle(96, 192, 32, 32)));
            Resources.AddTexture("item_inv_spiked_shield", new SourceTexture(inv_items,
                new Rectangle(128, 192, 32, 32)));
            Resources.AddTexture("item_inv_flame_aegis", new SourceTexture(inv_items,
                new Rectangle(160, 192, 32, 32)));
            Resources.AddTexture("item_inv_poisoners_satchel", new SourceTexture(inv_items,
                new Rectangle(192, 192, 32, 32)));
            Resources.AddTexture("item_inv_templar_longsword", new SourceTexture(inv_items,
                new Rectangle(96, 224, 32, 32)));
            Resources.AddTexture("item_inv_pork_poker", new SourceTexture(inv_items,
                new Rectangle(128, 224, 32, 32)));
            Resources.AddTexture("item_inv_cold_iron_cleaver", new SourceTexture(inv_items,
                new Rectangle(160, 224, 32, 32)));
            Resources.AddTexture("item_inv_rod_of_destruction", new SourceTexture(inv_items,
                new Rectangle(192, 224, 32, 32)));
            Resources.AddTexture("item_inv_bone_armor", new SourceTexture(inv_items,
                new Rectangle(0, 256, 32, 32)));
            Resources.AddTexture("item_inv_eye_of_eternity", new SourceTexture(inv_items,
                new Rectangle(32, 256, 32, 32)));
            Resources.AddTexture("item_inv_temporal_ring", new SourceTexture(inv_items,
                new Rectangle(64, 256, 32, 32)));
            Resources.AddTexture("item_inv_sorcerors_codex", new SourceTexture(inv_items,
                new Rectangle(96, 256, 32, 32)));
            Resources.AddTexture("item_inv_gore_fist", new SourceTexture(inv_items,
                new Rectangle(128, 256, 32, 32)));
            Resources.AddTexture("item_inv_winged_cape", new SourceTexture(inv_items,
                new Rectangle(160, 256, 32, 32)));
            Resources.AddTexture("item_inv_skin_boots", new SourceTexture(inv_items,
                new Rectangle(192, 256, 32, 32)));
            Resources.AddTexture("item_inv_golden_ticket", new SourceTexture(inv_items,
                new Rectangle(224, 160, 32, 32)));
            Resources.AddTexture("item_inv_floppy", new SourceTexture(inv_items,
                new Rectangle(224, 192, 32, 32)));
            // The inventory icon keys follow the map-sheet layout at 32-pixel scale: one column
            // per icon at x 0, 32, 64 and 96, with _minor at y 320 and _major below it at y 352.
            Resources.AddTexture("item_inv_icon_devyn_minor", new SourceTexture(inv_items,
                new Rectangle(0, 320, 32, 32)));
            Resources.AddTexture("item_inv_icon_devyn_major", new SourceTexture(inv_items,
                new Rectangle(0, 352, 32, 32)));
            Resources.AddTexture("item_inv_icon_trask_minor", new SourceTexture(inv_items,
                new Rectangle(32, 320, 32, 32)));
            Resources.AddTexture("item_inv_icon_trask_major", new SourceTexture(inv_items,
                new Rectangle(32, 352, 32, 32)));
            Resources.AddTexture("item_inv_icon_ravinder_minor", new SourceTexture(inv_items,
                new Rectangle(64, 320, 32, 32)));
            Resources.AddTexture("item_inv_icon_ravinder_major", new SourceTexture(inv_items,
                new Rectangle(64, 352, 32, 32)));
            Resources.AddTexture("item_inv_icon_stack_minor", new SourceTexture(inv_items,
                new Rectangle(96, 320, 32, 32)));
            Resources.AddTexture("item_inv_icon_stack_major", new SourceTexture(inv_items,
                new Rectangle(96, 352, 32, 32)));
            Resources.AddTexture("item_inv_page", new SourceTexture(inv_items,
                new Rectangle(224, 224, 32, 32)));
            Resources.AddTexture("item_inv_scrap", new SourceTexture(inv_items,
                new Rectangle(160, 288, 32, 32)));
            Resources.AddTexture("item_inv_shamrock", new SourceTexture(inv_items,
                new Rectangle(224, 256, 32, 32)));
            
            // The four upgrade icons share the row at y 288 from x 32 to 128. They are the only
            // keys cut from the inventory sheet without the item_ prefix.
            Resources.AddTexture("upgrade_pocket_library", new SourceTexture(inv_items,
                new Rectangle(32, 288, 32, 32)));
            Resources.AddTexture("upgrade_potion_pouch", new SourceTexture(inv_items,
                new Rectangle(64, 288, 32, 32)));
            Resources.AddTexture("upgrade_backpack", new SourceTexture(inv_items,
                new Rectangle(96, 288, 32, 32)));
            Resources.AddTexture("upgrade_bag_of_holding", new SourceTexture(inv_items,
                new Rectangle(128, 288, 32, 32)));
            
            // Both small markers fit inside the 32×32 cell at (0, 288), left of the upgrade icons:
            // the favourite mark spans x 1–11 and the throw mark x 13–28.
            Resources.AddTexture("item_favorite", new SourceTexture(inv_items,
                new Rectangle(1, 289, 11, 11)));
            
            Resources.AddTexture("item_throw", new SourceTexture(inv_items,
                new Rectangle(13, 289, 16, 13)));
            
            // Direction prompts come in three sizes. The diagonals are 28×20 in a row at y 0; left
            // and right are 31×16 at y 20; up and down are 22×21 at y 36. The two 28×21 rotate
            // prompts continue the y 20 row from x 62, where left and right end (31 + 31 = 62).
            var controls = Content.LoadTexture(Path.Combine("misc", "controls")).Texture;
            Resources.AddTexture("controls_upleft", new SourceTexture(controls, new Rectangle(0, 0, 28, 20)));
            Resources.AddTexture("controls_upright", new SourceTexture(controls, new Rectangle(28, 0, 28, 20)));
            Resources.AddTexture("controls_downleft", new SourceTexture(controls, new Rectangle(56, 0, 28, 20)));
            Resources.AddTexture("controls_downright", new SourceTexture(controls, new Rectangle(84, 0, 28, 20)));
            Resources.AddTexture("controls_left", new SourceTexture(controls, new Rectangle(0, 20, 31, 16)));
            Resources.AddTexture("controls_right", new SourceTexture(controls, new Rectangle(31, 20, 31, 16)));
            Resources.AddTexture("controls_up", new SourceTexture(controls, new Rectangle(0, 36, 22, 21)));
            Resources.AddTexture("controls_down", new SourceTexture(controls, new Rectangle(22, 36, 22, 21)));
            Resources.AddTexture("controls_rotate_left", new SourceTexture(controls, new Rectangle(62, 20, 28, 21)));
            Resources.AddTexture("controls_rotate_right", new SourceTexture(controls, new Rectangle(90, 20, 28, 21)));
            
            // Key caps are 26×26 in a four-column grid, letters in the first two rows and number
            // keys in the last two, in the order listed. The n-th key is at (26·(n mod 4), 26·(n
            // div 4)); key_n7 (n = 8) wraps to (0, 52) and key_n6 (n = 12) to (0, 78).
            var keys = Content.LoadTexture(Path.Combine("misc", "standard_keys")).Texture;
            Resources.AddTexture("key_q", new SourceTexture(keys, new Rectangle(0, 0, 26, 26)));
            Resources.AddTexture("key_w", new SourceTexture(keys, new Rectangle(26, 0, 26, 26)));
            Resources.AddTexture("key_e", new SourceTexture(keys, new Rectangle(52, 0, 26, 26)));
            Resources.AddTexture("key_a", new SourceTexture(keys, new Rectangle(78, 0, 26, 26)));
            Resources.AddTexture("key_s", new SourceTexture(keys, new Rectangle(0, 26, 26, 26)));
            Resources.AddTexture("key_d", new SourceTexture(keys, new Rectangle(26, 26, 26, 26)));
            Resources.AddTexture("key_z", new SourceTexture(keys, new Rectangle(52, 26, 26, 26)));
            Resources.AddTexture("key_c", new SourceTexture(keys, new Rectangle(78, 26, 26, 26)));
            Resources.AddTexture("key_n7", new SourceTexture(keys, new Rectangle(0, 52, 26, 26)));
            Resources.AddTexture("key_n8", new SourceTexture(keys, new Rectangle(26, 52, 26, 26)));
            Resources.AddTexture("key_n9", new SourceTexture(keys, new Rectangle(52, 52, 26, 26)));
            Resources.AddTexture("key_n4", new SourceTexture(keys, new Rectangle(78, 52, 26, 26)));
            Resources.AddTexture("key_n6", new SourceTexture(keys, new Rectangle(0, 78, 26, 26)));
            Resources.AddTexture("key_n1", new SourceTexture(keys, new Rectangle(26, 78, 26, 26)));
            Resources.AddTexture("key_n2", new SourceTexture(keys, new Rectangle(52, 78, 26, 26)));
            Resources.AddTexture("key_n3", new SourceTexture(keys, new Rectangle(78, 78, 26, 26)));
            #endregion
            
            Log.WriteLine("Loading characters");
            // Characters.Init receives the same content manager and runs only after every texture,
            // sprite, tileset and sound above has been registered. If any earlier load or lookup
            // throws, it is never reached.
            Characters.Init(Content);
        }
        
        #endregion
    }
}
