/*
 * Draws the visible part of a level each frame. Render first recentres the Camera on its target,
 * then walks every tile from the camera's corner across the screen. It blits floor, stairs or a
 * wall piece picked from that wall's 3x3 neighbourhood, and then draws the mobiles on top. Camera
 * holds the top-left tile, and Translate turns tile coordinates into pixels from it.
 */
using MidBossClassic.Mobs;
using MidBossClassic.Render;

namespace MidBossClassic.Maps
{
    /// <summary>
    /// Keeps the tracked mobile in the middle of the screen.
    /// </summary>
    public class Camera
    {
        public Mobile Target;
        public int X;
        public int Y;

        public void Update()
        {
            if (Target == null)
                return;
            // Integer division gives half the screen in whole tiles: for example, 640 pixels over
            // 32-pixel tiles is 20 tiles, half is 10, so a target at X 25 puts the camera at 15.
            X = Target.X - Engine.ScreenWidth / Engine.TileSize / 2;
            Y = Target.Y - Engine.ScreenHeight / Engine.TileSize / 2;
        }

        /// <summary>
        /// The screen position of tile x, y.
        /// </summary>
        public POINT Translate(int x, int y)
        {
            // Tiles left of or above the camera give negative pixel positions.
            return new POINT((x - X) * Engine.TileSize, (y - Y) * Engine.TileSize);
        }
    }

    /// <summary>
    /// Draws a level's tiles (walls shaped by their neighbours through the blob tileset) and the
    /// mobiles the player sees.
    /// </summary>
    public class LevelRenderer : Renderable
    {
        private static DummyTileset tileset;

        public Level Level;
        public Camera Camera = new Camera();

        public LevelRenderer(Level level)
        {
            Level = level;
        }

        public override void Render(ISurface screen)
        {
            // The tileset is static, so it is built on the first Render and shared by every
            // renderer.
            if (tileset == null)
                tileset = new DummyTileset();
            Camera.Update();
            int size = Engine.TileSize;
            // The <= bound draws one extra row and column, which covers partly visible tiles at
            // the edge.
            for (int y = Camera.Y; y <= Camera.Y + screen.Height / size; y++)
            {
                for (int x = Camera.X; x <= Camera.X + screen.Width / size; x++)
                {
                    var position = Camera.Translate(x, y);
                    // OutOfBounds tiles match no case and draw nothing.
                    switch (Level.GetTile(x, y).Type)
                    {
                        case TileType.Floor:
                            screen.Blit(Content.GetImage("floor"), position);
                            break;
                        case TileType.StairsUp:
                            screen.Blit(Content.GetImage("stairsup"), position);
                            break;
                        case TileType.StairsDown:
                            screen.Blit(Content.GetImage("stairsdown"), position);
                            break;
                        case TileType.Wall:
                            int style = tileset.StyleFromTiles(Neighbourhood(x, y));
                            // The style picks a column of the walls strip: style 3 with 32-pixel
                            // tiles reads from x 96.
                            screen.Blit(Content.GetImage("walls"), position, new RECT(style * size, 0, size, size));
                            break;
                    }
                }
            }
            foreach (var mob in Level.Mobiles.Values)
            {
                // The player's body is always drawn, other mobiles only in line of sight, and
                // imageless mobiles never.
                if (mob.Img != null && (mob == Engine.Player.Mobile || mob.HasLos))
                    screen.Blit(mob.Img, Camera.Translate(mob.X, mob.Y));
            }
        }

        /// <summary>
        /// Entry [i, j] is the tile at column offset i-1 and row offset j-1, so [1, 1] is the tile
        /// itself.
        /// </summary>
        private Tile[,] Neighbourhood(int x, int y)
        {
            var tiles = new Tile[3, 3];
            for (int i = 0; i < 3; i++)
                for (int j = 0; j < 3; j++)
                    tiles[i, j] = Level.GetTile(x + i - 1, y + j - 1);
            return tiles;
        }
    }
}
