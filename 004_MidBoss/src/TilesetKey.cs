/*
 * Immutable pairing of a walkability flag with a tile graphic.
 */
using MidBoss.Environments;

namespace MidBoss
{
	public struct TilesetKey
	{
		public readonly bool Walkable;
		public readonly TileGraphic Graphic;

		public TilesetKey(bool walkable, TileGraphic graphic)
		{
			this.Walkable = walkable;
			this.Graphic = graphic;
		}
	}
}
