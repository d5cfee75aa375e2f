/*
 * Places a single chest of a given entity name against a wall; the three subclasses only fix that
 * name. Start does nothing, and each Decorate call spawns the chest at Position, turns it along
 * the wall and reserves its two flanking tiles.
 */
using Galsavel;

namespace MidBoss.Environments
{
    public class ChestCluster : Cluster
    {
        string chestName;

        public ChestCluster(BaseRoom room, Microsoft.Xna.Framework.Point position, string chestName)
            : base(room, position, ClusterAnchor.Wall, AnchorBehavior.PreferAnchor)
        {
            this.chestName = chestName;
        }

        public override void Start()
        {
        }

        public override bool Decorate()
        {
            Entities.IEntity chest = Room.SpawnEntityAt(this.chestName, this.Position.X, this.Position.Y);
            chest.Direction = DecoPlacer.OrientAlongWall(this.Room, this.Position);
            // UpRight/DownLeft chests reserve the tiles above and below on Y; UpLeft/DownRight
            // chests reserve the tiles left and right on X, keeping other decorations off those
            // neighbours.
            switch (chest.Direction)
            {
                case Direction.UpRight:
                case Direction.DownLeft:
                    Room.ReserveTile(new Microsoft.Xna.Framework.Point(Position.X, Position.Y + 1));
                    Room.ReserveTile(new Microsoft.Xna.Framework.Point(Position.X, Position.Y - 1));
                    break;
                case Direction.UpLeft:
                case Direction.DownRight:
                    Room.ReserveTile(new Microsoft.Xna.Framework.Point(Position.X + 1, Position.Y));
                    Room.ReserveTile(new Microsoft.Xna.Framework.Point(Position.X - 1, Position.Y));
                    break;
            }
            // Always returns true after one placement; a second call would spawn another chest on
            // the same tile.
            return true;
        }
    }

    public class RoyalChestCluster : ChestCluster
    {
        public RoyalChestCluster(BaseRoom room, Microsoft.Xna.Framework.Point position)
            : base(room, position, "Royal chest") { }
    }

    public class OrnateChestCluster : ChestCluster
    {
        public OrnateChestCluster(BaseRoom room, Microsoft.Xna.Framework.Point position)
            : base(room, position, "Ornate chest") { }
    }

    public class PlainChestCluster : ChestCluster
    {
        public PlainChestCluster(BaseRoom room, Microsoft.Xna.Framework.Point position)
            : base(room, position, "Plain chest") { }
    }
}
