/*
 * Tileset ordering contract exposing a layer and a depth.
 */
using Microsoft.Xna.Framework.Graphics;

namespace MidBoss.Graphics
{
	public interface IZOrderedTileset
	{
		int Layer { get; }
		int Depth { get; }
	}
}
