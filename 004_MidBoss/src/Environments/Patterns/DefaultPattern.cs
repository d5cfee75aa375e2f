/*
 * Returns the same graphic given at construction for every coordinate; Get ignores both x and y.
 */
namespace MidBoss.Environments.Patterns
{
    public class DefaultPattern : FillPattern
    {
        private TileGraphic graphic;

        public DefaultPattern(TileGraphic graphic)
        {
            this.graphic = graphic;
        }

        public override TileGraphic? Get(int x, int y)
        {
            return graphic;
        }
    }
}
