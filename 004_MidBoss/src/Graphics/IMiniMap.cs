/*
 * Minimap contract that draws a set of tile points, takes entity points, and holds a view position
 * and dirty flag.
 */
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace MidBoss.Graphics {

	public interface IMiniMap {
		void DrawTiles(SpriteBatch batch, HashSet<Point> tiles);
		void SetEntities(HashSet<Point> entities);

		Vector2 ViewPos { get; set; }

		bool Dirty { get; set; }
	}

}
