/*
 * Draws an explored-level minimap as a diamond view, keeps it in an off-screen render target, and
 * offers a fast-travel menu from it. Init sizes the render target to the level. DrawTiles adds
 * each newly explored tile once, picking a wall piece from its 3x3 neighbourhood. Redraw clears
 * the target and rebuilds every explored tile, and it runs when Dirty is set. Render rotates the
 * cached image 45 degrees around ViewPos, then draws entity blips and markers on top.
 * UntransformCoords reverses that rotation so FastTravel can turn a click into a tile and look for
 * reachable nearby tiles.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using Galsavel.Framework;
using Galsavel.Framework.BitOps;
using Galsavel.Framework.IO;
using Galsavel.Framework.Random;
using Galsavel.Framework.Xna;
using Galsavel.Framework.Xna.Fonts;
using Galsavel.Framework.Xna.GUI;
using Galsavel.Framework.Xna.GUI.Widgets;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using MidBoss.Entities;
using MidBoss.Entities.CutsceneTriggers;
using MidBoss.Environments;
using MidBoss.Graphics;
using MidBoss.Items;
using MidBoss.PC;

namespace MidBoss.GUI {
    /// <summary>
    /// The widget's own image is the parchment background. The map itself is a separate render
    /// target that Render draws over it.
    /// </summary>
    public class MiniMap : ImageWidget, IMiniMap {
        /// <summary>
        /// Holds the marker icons, each a 16x16 cell of the widgets/mapmarkers atlas, selected by
        /// its pixel rectangle.
        /// </summary>
        private class Markers {
            public SourceTexture Merchant;
            public SourceTexture CratefishKing;
            public SourceTexture StairsUp;
            public SourceTexture StairsDown;
            public SourceTexture RareItem;
            public SourceTexture Favorite;
            public SourceTexture ShrineRavinder;
            public SourceTexture ShrineDevyn;
            public SourceTexture ShrineTrask;
            public SourceTexture ShrineStack;

            /// <summary>
            /// The cells form a grid whose coordinates are multiples of 16. Changing the atlas
            /// layout means changing these rectangles to match.
            /// </summary>
            public Markers( ContentManager content ) {
                Texture2D text = content.LoadTexture( System.IO.Path.Combine( "widgets", "mapmarkers" ) ).Texture;
                Merchant = new SourceTexture( text, new Rectangle( 0, 0, 16, 16 ) );
                CratefishKing = new SourceTexture( text, new Rectangle( 16, 0, 16, 16 ) );
                RareItem = new SourceTexture( text, new Rectangle( 32, 0, 16, 16 ) );
                Favorite = new SourceTexture( text, new Rectangle( 32, 16, 16, 16 ) );
                StairsUp = new SourceTexture( text, new Rectangle( 0, 16, 16, 16 ) );
                StairsDown = new SourceTexture( text, new Rectangle( 16, 16, 16, 16 ) );
                ShrineRavinder = new SourceTexture( text, new Rectangle( 0, 32, 16, 16 ) );
                ShrineDevyn = new SourceTexture( text, new Rectangle( 0, 48, 16, 16 ) );
                ShrineTrask = new SourceTexture( text, new Rectangle( 16, 32, 16, 16 ) );
                ShrineStack = new SourceTexture( text, new Rectangle( 16, 48, 16, 16 ) );
            }
        }

        /// <summary>
        /// Maps each wall, corner or floor piece to its cell in the minimap atlas. The constructor
        /// fills it in the order of the types list.
        /// </summary>
        private Dictionary<MiniMapType, SourceTexture> components;
        private SourceTexture componentTexture;
        /// <summary>
        /// This is the cell right after the last listed type in the atlas, and it is used for the
        /// blips passed to SetEntities.
        /// </summary>
        private SourceTexture entityTexture;

        private Level level;

        private HashSet<Point> drawnTiles; // tracks what it has already drawn

        /// <summary>
        /// Created with PreserveContents so that tiles drawn in earlier frames stay. Only new tiles
        /// are added each time.
        /// </summary>
        private RenderTarget2D minimapTarget;
        /// <summary>
        /// Covers the render target minus its 1-pixel border. It is the image Render draws and the
        /// Tiles property exposes.
        /// </summary>
        private SourceTexture minimap;
        private List<MiniMapType> types;
        /// <summary>
        /// Pixel size of one square tile piece. It is one eighth of the atlas width, so the atlas
        /// is eight pieces wide.
        /// </summary>
        private Int32 componentSize;
        /// <summary>
        /// Measured in tiles, not pixels. Render and UntransformCoords multiply it by
        /// componentSize.
        /// </summary>
        private Vector2 viewPos; // this is the center of the minimap for where the player is on it

        /// <summary>
        /// Tile positions drawn as blips. It starts null, so SetEntities must be called before the
        /// first Render, which enumerates it.
        /// </summary>
        private HashSet<Point> entities;

        private Label label;

        private Boolean drawBackground;

        /// <summary>
        /// Opacity set through Alpha. SetAlpha derives the effective alpha from it.
        /// </summary>
        private Single baseAlpha;
        /// <summary>
        /// Effective opacity applied in Render. It always comes from SetAlpha, based on baseAlpha,
        /// maximizedAlpha and maximized.
        /// </summary>
        private Single alpha;
        private Single? maximizedAlpha;
        /// <summary>
        /// The window area from before maximizing, so that ToggleSize can restore it.
        /// </summary>
        private Rectangle lastSize;

        private Boolean maximized;
        private Markers markers;
        private ContextMenu contextMenu;
        private Boolean disposed;
        
        /// <summary>
        /// Overload that gives the widget an empty name.
        /// </summary>
        public MiniMap( Rectangle windowArea, Font font, Single fontSize, Level level, ContentManager content )
            : this( String.Empty, windowArea, font, fontSize, level, content ) {
        }

        /// <summary>
        /// Rebuilds the render target for the current level. The constructor calls it, and so does
        /// the Level setter whenever the level changes.
        /// </summary>
        protected void Init( GraphicsDevice graphicsDevice ) {
            // The new target starts empty, so no tile counts as drawn any more.
            drawnTiles.Clear();

            if( this.minimapTarget != null ) {
                try {
                    // A failed dispose of the old target is only logged, so that a new target is
                    // still created.
                    this.minimapTarget.Dispose();
                }
                catch( Exception ex ) {
                    Log.WriteLine( LogType.Debug, "Could not dispose minimap target" );
                    Log.WriteException( LogType.Developer, ex, false );
                }
            }

            // One extra pixel on each side gives a transparent border. For example, 40 tiles at
            // componentSize 8 gives 40*8+2 = 322 pixels.
            Int32 width = this.level.TileWidth * this.componentSize + 2;
            Int32 height = this.level.TileHeight * this.componentSize + 2;
            this.minimapTarget = new RenderTarget2D(
                graphicsDevice,
                width,
                height,
                false,
                SurfaceFormat.Color,
                DepthFormat.None,
                0,
                RenderTargetUsage.PreserveContents );

            // The device may return a smaller surface than requested. That case is only logged,
            // and drawing goes on with the smaller target.
            if( this.minimapTarget.Width < width || this.minimapTarget.Height < height ) {
                Log.WriteLine(
                    LogType.Debug,
                    "Invalid minimap texture size, was {0}x{1}, expected {2}x{3}.",
                    this.minimapTarget.Width,
                    this.minimapTarget.Height,
                    width,
                    height );
            }

            // Starting at (1,1) skips the border. DrawTiles offsets every tile by 1 pixel to
            // match.
            this.minimap = new SourceTexture( this.minimapTarget, new Rectangle( 1, 1, width - 2, height - 2 ) );

            // Clears to fully transparent so that unexplored areas show the background. The
            // device's target is then set back to the back buffer.
            graphicsDevice.SetRenderTarget( this.minimapTarget );
            graphicsDevice.Clear( new Color( 0, 0, 0, 0 ) );
            graphicsDevice.SetRenderTarget( null );
        }

        /// <summary>
        /// Loads the atlases, builds the render target, slices the atlas into pieces and sets up
        /// the floor label and the fast-travel menu.
        /// </summary>
        public MiniMap( String name, Rectangle windowArea, Font font, Single fontSize, Level level, ContentManager content )
            : base( name, content.LoadTexture( @"widgets\parchment" ), windowArea ) {
            this.EnforceClipping = true;

            this.level = level;
            this.entities = null;
            this.drawnTiles = new HashSet<Point>();

            this.componentTexture = content.LoadTexture( @"widgets\minimap" );

            this.markers = new Markers( content );

            GraphicsDevice graphicsDevice = content.GetGraphicsDevice();
            // Must be set before Init, which uses it to size the render target.
            this.componentSize = this.componentTexture.Width / 8;

            this.Init( graphicsDevice );

            // Cursor in pixels across the atlas while the pieces are sliced in list order.
            Int32 cx = 0;
            Int32 cy = 0;

            // The order serves two purposes. It gives the atlas position of each piece, and
            // DrawTiles takes the first type that matches, so earlier entries win over later ones.
            this.types = new List<MiniMapType>();
            this.types.Add( MiniMapType.WallFull );
            this.types.Add( MiniMapType.WallNoTop );
            this.types.Add( MiniMapType.WallNoBottom );
            this.types.Add( MiniMapType.WallNoRight );
            this.types.Add( MiniMapType.WallNoLeft );
            this.types.Add( MiniMapType.WallLeftRight );
            this.types.Add( MiniMapType.WallTopBottom );
            this.types.Add( MiniMapType.WallBottomLeft );
            this.types.Add( MiniMapType.WallTopLeft );
            this.types.Add( MiniMapType.WallTopRight );
            this.types.Add( MiniMapType.WallBottomRight );
            this.types.Add( MiniMapType.WallBottom );
            this.types.Add( MiniMapType.WallLeft );
            this.types.Add( MiniMapType.WallTop );
            this.types.Add( MiniMapType.WallRight );
            this.types.Add( MiniMapType.CornerNoTopRight );
            this.types.Add( MiniMapType.CornerNoBottomRight );
            this.types.Add( MiniMapType.CornerNoBottomLeft );
            this.types.Add( MiniMapType.CornerNoTopLeft );
            this.types.Add( MiniMapType.CornerTopLeftBottomRight );
            this.types.Add( MiniMapType.CornerBottomLeftTopRight );
            this.types.Add( MiniMapType.CornerBottom );
            this.types.Add( MiniMapType.CornerLeft );
            this.types.Add( MiniMapType.CornerTop );
            this.types.Add( MiniMapType.CornerRight );
            this.types.Add( MiniMapType.CornerBottomRight );
            this.types.Add( MiniMapType.CornerBottomLeft );
            this.types.Add( MiniMapType.CornerTopLeft );
            this.types.Add( MiniMapType.CornerTopRight );
            this.types.Add( MiniMapType.Floor );

            this.components = new Dictionary<MiniMapType, SourceTexture>();
            // Walks the atlas left to right and top to bottom, one cell per type. With 8 cells per
            // row, entry 8 starts the second row.
            for( Int32 i = 0; i < this.types.Count; i++ ) {
                this.components[ this.types[ i ] ] = new SourceTexture(
                    this.componentTexture,
                    new Rectangle(
                        cx,
                        cy,
                        this.componentSize,
                        this.componentSize ) );

                cx += this.componentSize;
                // Wraps to the next row once the cursor reaches the atlas width.
                if( cx >= this.componentTexture.Width ) {
                    cx = 0;
                    cy += this.componentSize;
                }
            }

            // After the loop, the cursor points at the cell after the last of the 30 types, which
            // is row 3, column 6 when rows hold 8 cells.
            this.entityTexture = new SourceTexture(
                this.componentTexture,
                new Rectangle(
                    cx,
                    cy,
                    this.componentSize,
                    this.componentSize ) );

            this.drawBackground = true;
            // Clicks pass through the minimap to whatever is underneath.
            this.ClickThrough = true;

            this.ToolTip.Opacity = Engine.ToolTipOpacity;
            this.ToolTip.Color = Engine.Colors.ToolTipBackground;

            // Starts as "1F", which is what Update shows for floor 0. Update refreshes it every
            // tick.
            this.label = new Label( "1F", font, fontSize, 0, 0, true, false, false );
            this.label.ClickThrough = true;
            base.AddChild( this.label );

            // The fast-travel menu. FastTravel fills it again each time it is opened.
            this.contextMenu = new ContextMenu( Color.Black * 0.9f, Engine.GUI.DefaultFont, 0.0f, false, false );
            this.contextMenu.CanSpread = false;
            this.contextMenu.SetGuiManager( Engine.GUI );
            this.contextMenu.BackgroundOpacity = 0.95f;
        }

        /// <summary>
        /// Hides the menu that FastTravel opened.
        /// </summary>
        public void CloseFastTravelMenu() {
            this.contextMenu.Hide();
        }

        /// <summary>
        /// Overload for a tile given as separate coordinates.
        /// </summary>
        public Point? GetTravelTarget( Int32 x, Int32 y, Boolean allowUnexplored ) {
            return this.GetTravelTarget( new Point( x, y ), allowUnexplored );
        }

        /// <summary>
        /// Overload that takes the entity's current position as the tile.
        /// </summary>
        public Point? GetTravelTarget( IEntity entity, Boolean allowUnexplored ) {
            return this.GetTravelTarget( entity.Position, allowUnexplored );
        }

        /// <summary>
        /// Picks the tile nearest to the given tile that the player can move to, that is explored,
        /// and that has line of sight from it. The search covers a 7x7 square centred on the tile.
        /// It returns null if nothing qualifies, or if the tile is unexplored and allowUnexplored
        /// is false.
        /// </summary>
        public Point? GetTravelTarget( Point tile, Boolean allowUnexplored ) {
            if( !allowUnexplored ) {
                Tile t = this.level[ tile.X, tile.Y ];
                if( !t.Explored ) {
                    return null;
                }
            }

            List<Point> travelTargets = new List<Point>();

            // Search radius in tiles, so the square runs from tile-3 to tile+3 on each axis.
            Int32 dist = 3;
            for( Int32 x = tile.X - dist; x <= tile.X + dist; x++ ) {
                for( Int32 y = tile.Y - dist; y <= tile.Y + dist; y++ ) {
                    Point p = new Point( x, y );

                    if( Engine.Player.Mobile.CanMoveTo(
                        p,
                        false,
                        false ) ) {
                        Tile t = this.level[ p.X, p.Y ];
                        // Only explored tiles in view of the target are used, so the travel point
                        // is one the player has seen and that faces the target.
                        if( t.Explored && this.level.LineOfSight( tile, p, true, true ) ) {
                            travelTargets.Add( p );
                        }
                    }
                }
            }

            bool containsAnyTiles = travelTargets.Count > 0;
            // Closest by straight-line distance. For a target at (10,10), the candidate (11,11) at
            // about 1.41 beats (12,10) at 2. On a tie, OrderBy keeps scan order, with x as the
            // outer loop.
            Point? result = !containsAnyTiles ? (Point?)null : travelTargets.OrderBy( p =>
                  new Vector2( p.X - tile.X, p.Y - tile.Y ).Length() ).First();
            return result;
        }

        /// <summary>
        /// Fills the context menu with fast-travel choices for the clicked point and shows it.
        /// Choosing an entry calls func with three values: a function giving the destination's live
        /// position, the reachable tile found near it, and true only for the cursor choice.
        /// </summary>
        public void FastTravel( Single x, Single y, Action<Func<Point>, Point, Boolean> func ) {
            if( Engine.Player == null || Engine.Player.Mobile == null ) {
                return;
            }

            Mobile player = (Mobile)Engine.Player.Mobile;

            // build menu options
            this.contextMenu.ClearItems();

            // The cursor target allows unexplored tiles. The merchant, cratefish king and stairs
            // targets need an explored tile.
            Point cursor = this.UntransformCoords( x, y );
            Point? tile = this.GetTravelTarget( cursor, true );

            Merchant merchant = this.level.FindEntity( typeof( Merchant ) ) as Merchant;

            //if it's already marked as an aggressor, then we know we've already found them.
            if( merchant != null ) {
                // The merchant is left out if it is hostile to the player or if the level is on
                // floor 0.
                if( Merchant.IsAggroToPlayer || this.level.Floor == 0 ) {
                    merchant = null;
                }
            }

            // merchantTarget stays null when there is no merchant, and its menu entry then gets
            // true as its last argument.
            Point? merchantTarget = merchant == null ? null : this.GetTravelTarget( merchant, false );

            CratefishKingTrigger cratefishKing =
                this.level.FindEntity( typeof( CratefishKingTrigger ) ) as CratefishKingTrigger;

            Point? cratefishKingTarget = cratefishKing == null ? null : this.GetTravelTarget( cratefishKing, false );
            Point? stairsUpTarget = this.level.StairsUp == null ? null : this.GetTravelTarget( this.level.StairsUp, false );
            Point? stairsDownTarget = this.level.StairsDown == null ? null : this.GetTravelTarget( this.level.StairsDown, false );

            // The last argument of each entry is true when its target is missing. For the header
            // line it is false.
            this.contextMenu.AddMenuItem( "Fast travel to:", null, false );
            this.contextMenu.AddMenuItem(
                "  Cursor", src => {
                    // The lambdas capture the targets computed above. The position functions read
                    // merchant, cratefish king and stairs positions only when func calls them.
                    func.Invoke( () => cursor, tile.Value, true );
                }, !tile.HasValue
            );
            this.contextMenu.AddMenuItem(
                "  Merchant", src => {
                    func.Invoke( () => merchant.Position, merchantTarget.Value, false );
                }, !merchantTarget.HasValue
            );

            this.contextMenu.AddMenuItem(
                "  Cratefish king", src => {
                    func.Invoke( () => cratefishKing.Position, cratefishKingTarget.Value, false );
                }, !cratefishKingTarget.HasValue
            );
            this.contextMenu.AddMenuItem(
                "  Stairs down", src => {
                    func.Invoke( () => this.level.StairsDown.Position, stairsDownTarget.Value, false );
                }, !stairsDownTarget.HasValue
            );
            this.contextMenu.AddMenuItem(
                "  Stairs up", src => {
                    func.Invoke( () => this.level.StairsUp.Position, stairsUpTarget.Value, false );
                }, !stairsUpTarget.HasValue
            );
            this.contextMenu.Show( false );
        }

        /// <summary>
        /// Turns a widget-local point into a tile by undoing Render's 45-degree rotation around
        /// viewPos. A tile step of (+1,0) appears at a screen offset of (+s,+s), and (0,+1) appears
        /// at (-s,+s), where s is componentSize.
        /// </summary>
        private Point UntransformCoords( Single x, Single y ) {
            Vector2 windowOrigin = new Vector2( this.windowArea.Width / 2.0f, this.windowArea.Height / 2.0f );
            Vector2 position = this.viewPos;

            // Horizontal screen offset in tiles. Moving right raises X and lowers Y by half that
            // amount each.
            Single sx = ( x - windowOrigin.X ) / this.componentSize;
            position.X += sx / 2.0f;
            position.Y -= sx / 2.0f;

            // Vertical screen offset in tiles. Moving down raises both X and Y by half. For an
            // offset of (s,s), sx=1 and sy=1, so X rises by 1 and Y does not change.
            Single sy = ( y - windowOrigin.Y ) / this.componentSize;
            position.X += sy / 2.0f;
            position.Y += sy / 2.0f;

            // Adding 0.5 and then flooring rounds to the nearest tile, since viewPos marks a
            // tile's centre.
            position.X += 0.5f;
            position.Y += 0.5f;

            return new Point( Calc.Floor( position.X ), Calc.Floor( position.Y ) );
        }

        /// <summary>
        /// Clears the render target and draws every explored tile again from scratch. DrawTiles
        /// calls it when Dirty is set.
        /// </summary>
        public void Redraw() {
            GraphicsDevice device = this.GuiManager.GraphicsDevice;
            RenderState renderState = device.ChangeState();

            try {
                device.SetRenderTarget( this.minimapTarget );
                device.Clear( new Color( 0, 0, 0, 0 ) );

                // Must be cleared along with the target. Otherwise DrawTiles would skip tiles it
                // thinks are still drawn.
                this.drawnTiles.Clear();

                Log.WriteLine( "Rendering minimap state" );

                HashSet<Point> explored = new HashSet<Point>();
                for( Int32 y = 0; y < this.level.TileHeight; y++ ) {
                    for( Int32 x = 0; x < this.level.TileWidth; x++ ) {
                        if( this.level[ x, y ].Explored ) {
                            explored.Add( new Point( x, y ) );
                        }
                    }
                }

                SpriteBatch batch = new SpriteBatch( device );
                // Dirty was cleared before this call, so DrawTiles draws the tiles here instead of
                // calling Redraw again.
                this.DrawTiles( batch, explored );
                batch.Dispose();
            }
            finally {
                // The state object from ChangeState is disposed even if drawing throws.
                if( renderState != null ) {
                    renderState.Dispose();
                }
            }
        }

        public void UpdateMarkers() {
        }

        /// <summary>
        /// Draws the background, then the rotated map, the blips from SetEntities, and markers for
        /// explored items, merchant, stairs, cratefish king and unused altars. this.Color is scaled
        /// by alpha during drawing and restored at the end.
        /// </summary>
        protected override void Render( SpriteBatch batch, Int32 x, Int32 y ) {
            Color c = this.Color;
            this.Color *= this.alpha;

            if( this.drawBackground ) {
                base.Render( batch, x, y );
            }

            // For a tiled background, the batch is ended and started again in Immediate mode
            // before the map is drawn.
            if( this.Tiled ) {
                batch.End();
                batch.Begin( SpriteSortMode.Immediate, null );
            }

            // Scaling by the square root of 2 makes a tile, once rotated, move (s,s) on screen for
            // each step. That matches the marker and blip offsets below.
            Single sqrt2 = (Single)Math.Sqrt( 2 );
            if( !this.maximized ) {
                // Windowed mode draws a window-sized part of the map centred on the middle of the
                // viewPos tile. It rotates about the part's centre, which sits at the widget's
                // centre.
                batch.Draw(
                    this.minimap,
                    new Vector2( x + ( this.windowArea.Width / 2 ), y + ( this.windowArea.Height / 2 ) ),
                    new Rectangle(
                        Calc.Round( this.viewPos.X * this.componentSize - this.windowArea.Width / 2.0f + this.componentSize / 2.0f ),
                        Calc.Round( this.viewPos.Y * this.componentSize - this.windowArea.Height / 2.0f + this.componentSize / 2.0f ),
                        this.windowArea.Width,
                        this.windowArea.Height ),
                    this.Color * this.Opacity,
                    (Single)Math.PI / 4.0f,
                    new Vector2(
                        this.windowArea.Width / 2,
                        this.windowArea.Height / 2 ),
                        sqrt2, SpriteEffects.None, 0 );
            }
            else {
                // Maximized mode draws the whole map with its origin at the centre of the viewPos
                // tile, so that tile lands at the widget's centre.
                batch.Draw(
                    this.minimap,
                    new Vector2( x + ( this.windowArea.Width / 2 ), y + ( this.windowArea.Height / 2 ) ),
                    null,
                    this.Color * this.Opacity,
                    (Single)Math.PI / 4.0f,
                    new Vector2(
                        ( this.viewPos.X + 0.5f ) * this.componentSize,
                        ( this.viewPos.Y + 0.5f ) * this.componentSize ),
                    sqrt2, SpriteEffects.None, 0 );
            }

            // Blips reuse the rotation formula: dx = (ex - vx - (ey - vy))*s and dy = (ex - vx +
            // ey - vy)*s. They rotate about their centre and are drawn at scale 1.
            foreach( Point e in this.entities ) {
                batch.Draw( this.entityTexture,
                            new Vector2(
                                x + ( this.windowArea.Width / 2 ) + ( ( e.X - this.viewPos.X ) * this.componentSize -
                                                                      ( e.Y - this.viewPos.Y ) * this.componentSize ),
                                y + ( this.windowArea.Height / 2 ) + ( ( e.X - this.viewPos.X ) * this.componentSize +
                                                                      ( e.Y - this.viewPos.Y ) * this.componentSize ) ),
                            null, Engine.Colors.MiniMapBlip * this.Opacity, (Single)Math.PI / 4.0f,
                            new Vector2( this.componentSize / 2.0f, this.componentSize / 2.0f ),
                            1.0f, SpriteEffects.None, 0.0f
                );
            }

            // Markers are drawn upright, centred on the tile's rotated screen position, and
            // rounded to whole pixels.
            foreach( IEntity entity in this.level.Entities.Values ) {
                IItem item = entity as IItem;
                if( item != null ) {
                    Tile tile = this.level[ entity.X, entity.Y ];
                    if( tile.Explored ) {
                        IItem i = ( (IItem)entity );
                        // Legendary and unique items take priority over the favourite marker. An
                        // item gets only one marker.
                        if( i.RarityCategory == ItemRarity.Legendary || i.RarityCategory == ItemRarity.Unique ) {
                            SourceTexture marker = this.markers.RareItem;
                            batch.Draw(
                                marker,
                                new Vector2(
                                    Calc.Round( x + this.windowArea.Width / 2 + ( entity.X - this.viewPos.X ) * this.componentSize - ( entity.Y - this.viewPos.Y ) * this.componentSize - marker.Width / 2 ),
                                    Calc.Round( y + this.windowArea.Height / 2 + ( entity.X - this.viewPos.X ) * this.componentSize + ( entity.Y - this.viewPos.Y ) * this.componentSize - marker.Height / 2 ) ),
                                Color.White );
                        }
                        else if( i.Favorite ) {
                            SourceTexture marker = this.markers.Favorite;
                            batch.Draw(
                                marker,
                                new Vector2(
                                    Calc.Round( x + this.windowArea.Width / 2 + ( entity.X - this.viewPos.X ) * this.componentSize - ( entity.Y - this.viewPos.Y ) * this.componentSize - marker.Width / 2 ),
                                    Calc.Round( y + this.windowArea.Height / 2 + ( entity.X - this.viewPos.X ) * this.componentSize + ( entity.Y - this.viewPos.Y ) * this.componentSize - marker.Height / 2 ) ),
                                Color.White );
                        }
                    }
                }
                else if( entity is Merchant && !Engine.Player.Flags.Contains( GameFlags.MerchantAggro ) ) {
                    Tile tile = this.level[ entity.X, entity.Y ];
                    if( tile.Explored && this.level.Floor > 0 ) {
                        SourceTexture marker = this.markers.Merchant;
                        batch.Draw(
                            marker,
                            new Vector2(
                                Calc.Round( x + this.windowArea.Width / 2 + ( entity.X - this.viewPos.X ) * this.componentSize - ( entity.Y - this.viewPos.Y ) * this.componentSize - marker.Width / 2 ),
                                Calc.Round( y + this.windowArea.Height / 2 + ( entity.X - this.viewPos.X ) * this.componentSize + ( entity.Y - this.viewPos.Y ) * this.componentSize - marker.Height / 2 ) ),
                            Color.White );
                    }
                }
                else if( entity is Stairs ) {
                    Tile tile = this.level[ entity.X, entity.Y ];
                    if( tile.Explored ) {
                        SourceTexture marker = ( (Stairs)entity ).Up ? this.markers.StairsUp : this.markers.StairsDown;
                        batch.Draw(
                            marker,
                            new Vector2(
                                Calc.Round( x + this.windowArea.Width / 2 + ( entity.X - this.viewPos.X ) * this.componentSize - ( entity.Y - this.viewPos.Y ) * this.componentSize - marker.Width / 2 ),
                                Calc.Round( y + this.windowArea.Height / 2 + ( entity.X - this.viewPos.X ) * this.componentSize + ( entity.Y - this.viewPos.Y ) * this.componentSize - marker.Height / 2 ) ),
                            Color.White );
                    }
                }
                else if( entity is CratefishKing ) {
                    // The explored check and the marker both use the tile at (X-1, Y-1), not the
                    // entity's own tile.
                    Tile thintile = this.level[ entity.X - 1, entity.Y - 1 ];
                    if( thintile.Explored ) {
                        SourceTexture marker = this.markers.CratefishKing;
                        batch.Draw(
                            marker,
                            new Vector2(
                                Calc.Round( x + this.windowArea.Width / 2 + ( entity.X - 1 - this.viewPos.X ) * this.componentSize - ( entity.Y - 1 - this.viewPos.Y ) * this.componentSize - marker.Width / 2 ),
                                Calc.Round( y + this.windowArea.Height / 2 + ( entity.X - 1 - this.viewPos.X ) * this.componentSize + ( entity.Y - 1 - this.viewPos.Y ) * this.componentSize - marker.Height / 2 ) ),
                            Color.White );
                    }
                }
                else if( entity is Altar ) {
                    Tile tile = this.level[ entity.X, entity.Y ];
                    if( tile.Explored ) {
                        Altar altar = (Altar)entity;
                        // Used altars get no marker, and neither does a god whose name is not one
                        // of the four listed cases.
                        if( !altar.Used ) {
                            SourceTexture table = null;
                            switch( altar.God.Name ) {
                                case "Ravinder":
                                    table = this.markers.ShrineRavinder;
                                    break;
                                case "Devyn":
                                    table = this.markers.ShrineDevyn;
                                    break;
                                case "Trask":
                                    table = this.markers.ShrineTrask;
                                    break;
                                case "Stack":
                                    table = this.markers.ShrineStack;
                                    break;
                            }
                            if( table != null ) {
                                batch.Draw(
                                    table,
                                    new Vector2(
                                        Calc.Round( x + this.windowArea.Width / 2 + ( entity.X - this.viewPos.X ) * this.componentSize - ( entity.Y - this.viewPos.Y ) * this.componentSize - table.Width / 2 ),
                                        Calc.Round( y + this.windowArea.Height / 2 + ( entity.X - this.viewPos.X ) * this.componentSize + ( entity.Y - this.viewPos.Y ) * this.componentSize - table.Height / 2 ) ),
                                    Color.White );
                            }
                        }
                    }
                }
            }
            this.Color = c;
        }

        /// <summary>
        /// Replaces the set drawn as blips. The set is stored, not copied, so later changes to it
        /// show up on the next Render.
        /// </summary>
        public void SetEntities( HashSet<Point> entities ) {
            this.entities = entities;
        }

        /// <summary>
        /// Draws each given tile that is not yet in drawnTiles into the render target. If Dirty is
        /// set, it calls Redraw and the given tiles are not drawn by this call.
        /// </summary>
        public void DrawTiles( SpriteBatch batch, HashSet<Point> tiles ) {
            if( this.Dirty ) {
                this.Dirty = false;

                this.Redraw();
                return;
            }

            // The state is restored when the using block ends, after the batch has finished
            // drawing into the minimap target.
            using( this.GuiManager.GraphicsDevice.ChangeState() ) {
                this.GuiManager.GraphicsDevice.SetRenderTarget( this.minimapTarget );
                batch.Begin();

                foreach( Point tilePos in tiles ) {
                    // Each tile is drawn once. A wall piece chosen here is not updated when its
                    // neighbours are explored later, until the next Redraw.
                    if( this.drawnTiles.Contains( tilePos ) ) {
                        continue;
                    }

                    this.drawnTiles.Add( tilePos );

                    Tile tile = this.level[ tilePos.X, tilePos.Y ];
                    SourceTexture tex = null;
                    if( !tile.IsWalkable ) {
                        // Bitmask of the 3x3 neighbourhood, in rows from the top-left. Bit 1 is
                        // (x-1,y-1), bit 16 is the tile itself and bit 256 is (x+1,y+1). A bit is
                        // set when that neighbour is neither Wall nor None, so a wall with floor
                        // just below sets only bit 128.
                        UInt32 linear = 0;
                        UInt32 bit = 1;

                        for( Int32 j = tilePos.Y - 1; j <= tilePos.Y + 1; j++ ) {
                            for( Int32 i = tilePos.X - 1; i <= tilePos.X + 1; i++ ) {
                                Tile t = this.level[ i, j ];
                                // It will still treat walls associated with the outerwall as wall
                                // thus complicating the bitflags, ignoring unmapped & outerwall regions
                                // for simplicity
                                if( t.Type != TileType.Wall && t.Type != TileType.None ) {
                                    BitMask.Set( ref linear, bit );
                                }

                                bit *= 2;
                            }
                        }

                        // Takes the first type, in list order, for which IsSet reports a match
                        // against the mask. A wall with no match gets no texture and is not drawn.
                        foreach( MiniMapType type in this.types ) {
                            if( linear.IsSet( (UInt32)type ) ) {
                                tex = this.components[ type ];
                                break;
                            }
                        }
                    }
                    else if( tile.IsWalkable ) {
                        tex = this.components[ MiniMapType.Floor ];
                    }

                    if( tex != null ) {
                        // The 1-pixel offset keeps tiles inside the render target's transparent
                        // border.
                        batch.Draw( tex, new Vector2( 1 + ( tilePos.X * this.componentSize ), 1 + ( tilePos.Y * this.componentSize ) ), Color.White );
                    }
                }

                batch.End();
            }
        }

        /// <summary>
        /// Switches between a full-screen map and the saved window area. The full-screen map has no
        /// background, label or tooltip.
        /// </summary>
        public void ToggleSize( Int32 width, Int32 height ) {
            this.maximized = !this.maximized;

            if( this.maximized ) {
                this.ToolTipEnabled = false;
                // Saved before the area changes so that the next toggle can restore it.
                this.lastSize = this.windowArea;
                base.SetWindowArea( new Rectangle( 0, 0, width, height ) );
                this.DrawBackground = false;
                this.ShowLabel = false;
            }
            else {
                this.ToolTipEnabled = true;
                base.SetWindowArea( this.lastSize );
                this.DrawBackground = true;
                this.ShowLabel = true;
            }

            this.SetAlpha();
        }

        /// <summary>
        /// Moves the saved window area to the new position and keeps its size, so that
        /// un-maximizing uses the updated location.
        /// </summary>
        public void ResolutionChanged( Int32 newX, Int32 newY ) {
            this.lastSize = new Rectangle( newX, newY, this.lastSize.Width, this.lastSize.Height );
        }

        /// <summary>
        /// Windowed opacity is baseAlpha. Maximized opacity is MaximizedAlpha if set, and otherwise
        /// three times baseAlpha capped at 1. A base of 0.2 gives 0.6, and a base of 0.4 gives 1.0.
        /// </summary>
        private void SetAlpha() {
            if( this.maximized ) {
                if( this.MaximizedAlpha != null ) {
                    this.alpha = this.MaximizedAlpha.Value;
                }
                else {
                    this.alpha = this.baseAlpha * 3;
                    if( this.alpha > 1.0f ) {
                        this.alpha = 1.0f;
                    }
                }
            }
            else {
                this.alpha = this.baseAlpha;
            }
        }

        protected override TimeSpan? Update( TimeSpan currentTime ) {
            // Floors count from 0 but are shown from 1, so floor 2 reads "3F". The label is only
            // assigned when its text changes.
            String floorText = ( Level.Floor + 1 ).ToStringInvariant() + "F";

            if( floorText != this.label.Text ) {
                this.label.Text = floorText;
            }

            return base.Update( currentTime );
        }

        /// <summary>
        /// Frees the render target, then suppresses finalization since cleanup is done.
        /// </summary>
        public override void Dispose() {
            this.Dispose( true );
            GC.SuppressFinalize( this );
        }

        [SuppressMessage( "Microsoft.Usage", "CA1816", Justification = "This is the Dispose method." )]
        protected virtual void Dispose( Boolean disposing ) {
            if( this.disposed ) {
                return;
            }

            // The render target is only disposed on an explicit Dispose. A call from the finalizer
            // skips it and goes straight to the base dispose.
            if( disposing ) {
                this.minimapTarget.Dispose();
            }

            base.Dispose();
        }
        ~MiniMap() {
            this.Dispose( false );
        }

        /// <summary>
        /// Set by callers when the whole map must be rebuilt. The next DrawTiles call clears it and
        /// runs Redraw.
        /// </summary>
        public Boolean Dirty { get; set; }

        public Level Level {
            get {
                return this.level;
            }
            // Rebuilds the render target on the old target's device for the new level's size.
            // Tiles from the old level are lost until they are drawn again.
            set {
                this.level = value;
                this.Init( this.minimapTarget.GraphicsDevice );
            }
        }

        /// <summary>
        /// The map region of the render target, without the border.
        /// </summary>
        public SourceTexture Tiles {
            get {
                return this.minimap;
            }
        }

        public Vector2 ViewPos {
            get {
                return this.viewPos;
            }
            set {
                this.viewPos = value;
            }
        }

        public Boolean DrawBackground {
            get {
                return this.drawBackground;
            }
            set {
                this.drawBackground = value;
            }
        }

        public Single Alpha {
            get {
                return this.baseAlpha;
            }
            set {
                // Each change to an alpha input recalculates the effective alpha right away.
                this.baseAlpha = value;
                this.SetAlpha();
            }
        }

        public Single? MaximizedAlpha {
            get {
                return this.maximizedAlpha;
            }
            set {
                this.maximizedAlpha = value;
                this.SetAlpha();
            }
        }

        /// <summary>
        /// Shows or hides the floor label. ToggleSize hides it while maximized.
        /// </summary>
        public Boolean ShowLabel {
            get {
                return this.label.Visible;
            }
            set {
                if( value ) {
                    this.label.Show( false );
                }
                else {
                    this.label.Hide( false );
                }
            }
        }

        public Boolean Maximized {
            get {
                return this.maximized;
            }
        }

        /// <summary>
        /// The menu that FastTravel fills, exposed so callers can place it or check whether it is
        /// open.
        /// </summary>
        public ContextMenu FastTravelMenu {
            get {
                return this.contextMenu;
            }
        }
    }
}
