/*
 * Defines candlestick clusters in copper, silver and gold. Each concrete type only fixes a
 * material. The shared base turns that material into a spawn name and passes it to SimpleCluster
 * with a corner anchor and exclusive anchor behavior.
 */
using Galsavel.Framework;
using Microsoft.Xna.Framework;
using MidBoss.Entities;

namespace MidBoss.Environments
{
    public abstract class TallCandlestickCluster : SimpleCluster
    {
        public TallCandlestickCluster(BaseRoom room, Point position, TallCandlestick.Material material)
            : base(room, position, ClusterAnchor.Corner, AnchorBehavior.Exclusive, TallCandlestick.SpawnNameFromMaterial(material))
        {
            // Set after the base constructor runs, so all three material variants skip orienting
            // along the wall.
            OrientAlongWall = false;
        }
    }

    public class CopperTallCandlestickCluster : TallCandlestickCluster
    {
        public CopperTallCandlestickCluster(BaseRoom room, Point position) : base(room, position, TallCandlestick.Material.Copper)
        {
        }
    }

    public class SilverTallCandlestickCluster : TallCandlestickCluster
    {
        public SilverTallCandlestickCluster(BaseRoom room, Point position) : base(room, position, TallCandlestick.Material.Silver)
        {
        }
    }

    public class GoldTallCandlestickCluster : TallCandlestickCluster
    {
        public GoldTallCandlestickCluster(BaseRoom room, Point position) : base(room, position, TallCandlestick.Material.Gold)
        {
        }
    }
}
