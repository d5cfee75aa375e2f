/*
 * A tileset where every index maps to the whole texture, so GetTile always succeeds.
 */
using Galsavel.Framework.Xna;

namespace MidBoss.Graphics
{
	public class SimpleTileset : Tileset
	{
		public SimpleTileset(SourceTexture texture) : base(texture)
		{
		}

		public override bool GetTile(int index, out SourceTexture region)
		{
			region = Texture;

			return true;
		}
	}
}
