/*
 * Base for patterns that map a tile coordinate to a graphic or null.
 */
using Microsoft.Xna.Framework;

namespace MidBoss.Environments
{
    public abstract class FillPattern
    {
        public abstract TileGraphic? Get(int x, int y);
    }
}
