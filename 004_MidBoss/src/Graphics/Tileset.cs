/*
 * Wraps a blob-autotile tileset around one preloaded texture. It fills tile regions from an XML
 * description, or lets subclasses assign them directly. It also turns a level cell's eight
 * neighbours into a tile index by checking which neighbours share the cell's graphics.
 */
using System;
using System.Collections.Generic;
using Blobator.Tileset;
using Galsavel.Framework;
using Galsavel.Framework.Xna;
using Microsoft.Xna.Framework;
using MidBoss.Environments;

namespace MidBoss.Graphics
{
	public class Tileset : BlobTileset<SourceTexture, SourceTexture>
	{
		private SourceTexture texture;

		/// <summary>
		/// Used by subclasses that assign tiles themselves and skip Init.
		/// </summary>
		protected Tileset(SourceTexture texture)
		{
			this.texture = texture;
		}

		public Tileset(SourceTexture texture, string path) : this(texture)
		{
			// Backslash-separated paths are rewritten with forward slashes on non-Windows systems.
			if (Environment.OSVersion.Platform != PlatformID.Win32NT)
				path = path.Replace("\\", "/");

			Init(BlobTileset.FromXmlFile(path));
		}

		protected void Init(Dictionary<string, object> xml)
		{
			if (xml == null)
				throw new ArgumentNullException("xml", GetType().Name + " xml was null");

			// The image step runs first; LoadImage ignores the path and returns the stored
			// texture.
			ImageFromJson(xml);
			BitsFromJson(xml);
			TilesFromJson(xml);
		}

		public int IndexFromTiles(Level level, int x, int y)
		{
			var central = level[x, y];

			// Neighbours are passed clockwise from the top-left, and each is true when it has the
			// same graphics as the centre cell.
			return IndexFromTiles(
				level[x - 1, y - 1].GraphicsEquals(central), level[x, y - 1].GraphicsEquals(central), level[x + 1, y - 1].GraphicsEquals(central),
				level[x + 1, y].GraphicsEquals(central),
				level[x + 1, y + 1].GraphicsEquals(central), level[x, y + 1].GraphicsEquals(central), level[x - 1, y + 1].GraphicsEquals(central),
				level[x - 1, y].GraphicsEquals(central));
		}
		
		protected override SourceTexture LoadImage(string path)
		{
			return texture;
		}

		protected override SourceTexture LoadRegion(SourceTexture image, int x, int y, int width, int height)
		{
			// Each region is one pixel shorter than the height given.
			return new SourceTexture(image, new Rectangle(x, y, width, height - 1));
		}

		public SourceTexture Texture
		{
			get { return texture; }
		}
	}
}
