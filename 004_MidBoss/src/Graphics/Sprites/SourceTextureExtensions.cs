/*
 * Lets callers handle any SourceTexture the same way. Null is returned as null, an AnimatedTexture
 * gives its current frame or an offset clone, and any other texture is returned as it is.
 */
using Galsavel.Framework.Xna;

namespace MidBoss.Graphics.Sprites
{
	public static class SourceTextureExtensions
	{
		public static SourceTexture GetFrame(this SourceTexture texture)
		{
			if (texture == null)
				return null;

			if (texture is AnimatedTexture)
				return (texture as AnimatedTexture).Frame;

			return texture;
		}

		public static SourceTexture Clone(this SourceTexture texture)
		{
			if (texture == null)
				return null;

			if (texture is AnimatedTexture)
				return (texture as AnimatedTexture).Clone();

			return texture;
		}
	}
}
