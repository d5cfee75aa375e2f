/*
 * A tileset for a 3×3 sliced texture grid. Each of nine neighbour patterns maps to one slice and
 * to a layer/depth pair. GetTile records that pair as a side effect, so Layer and Depth reflect
 * the most recent lookup of a known index.
 */
using System;
using System.Collections.Generic;
using Galsavel.Framework;
using Galsavel.Framework.Xna;
using Microsoft.Xna.Framework;
using MidBoss.Environments;

namespace MidBoss.Graphics
{
	public class CratefishKingTileset : Tileset, IZOrderedTileset
	{
		/// <summary>
		/// textures is indexed [column, row]. For example, [0,0] is used where only E, SE and S
		/// match, which is a top-left corner. The centre slice [1,1] is also passed to the base
		/// tileset.
		/// </summary>
		public CratefishKingTileset(SourceTexture[,] textures) : base(textures[1, 1])
		{
			// Boolean order follows the Level overload in Tileset: NW, N, NE, E, SE, S, SW, W.
			this[IndexFromTiles(false, false, false, true, true, true, false, false)] = textures[0, 0];
			this[IndexFromTiles(false, true, true, true, true, true, false, false)] = textures[0, 1];
			this[IndexFromTiles(false, false, false, true, true, true, true, true)] = textures[1, 0];
			this[IndexFromTiles(false, true, true, true, false, false, false, false)] = textures[0, 2];
			this[IndexFromTiles(true, true, true, true, true, true, true, true)] = textures[1, 1];
			this[IndexFromTiles(false, false, false, false, false, true, true, true)] = textures[2, 0];
			this[IndexFromTiles(true, true, true, true, false, false, false, true)] = textures[1, 2];
			this[IndexFromTiles(true, true, false, false, false, true, true, true)] = textures[2, 1];
			this[IndexFromTiles(true, true, false, false, false, false, false, true)] = textures[2, 2];

			zorder = new Dictionary<int, Tuple<int, int>>();
			zorder[IndexFromTiles(false, false, false, true, true, true, false, false)] = zorder2D[0, 0];
			zorder[IndexFromTiles(false, true, true, true, true, true, false, false)] = zorder2D[0, 1];
			zorder[IndexFromTiles(false, false, false, true, true, true, true, true)] = zorder2D[1, 0];
			zorder[IndexFromTiles(false, true, true, true, false, false, false, false)] = zorder2D[0, 2];
			zorder[IndexFromTiles(true, true, true, true, true, true, true, true)] = zorder2D[1, 1];
			zorder[IndexFromTiles(false, false, false, false, false, true, true, true)] = zorder2D[2, 0];
			zorder[IndexFromTiles(true, true, true, true, false, false, false, true)] = zorder2D[1, 2];
			zorder[IndexFromTiles(true, true, false, false, false, true, true, true)] = zorder2D[2, 1];
			zorder[IndexFromTiles(true, true, false, false, false, false, false, true)] = zorder2D[2, 2];
		}

		/// <summary>
		/// Same [column, row] layout: the left column and top row get layer and depth 1, and all
		/// other slices get 0.
		/// </summary>
		private static Tuple<int, int>[,] zorder2D =
		{
			{new Tuple<int, int>(1, 1), new Tuple<int, int>(1, 1), new Tuple<int, int>(1, 1)},
			{new Tuple<int, int>(1, 1), new Tuple<int, int>(0, 0), new Tuple<int, int>(0, 0)},
			{new Tuple<int, int>(1, 1), new Tuple<int, int>(0, 0), new Tuple<int, int>(0, 0)}
		};

		private Dictionary<int, Tuple<int, int>> zorder;
		private int layer;
		private int depth;

		public override bool GetTile(int index, out SourceTexture region)
		{
			Tuple<int, int> graphic;

			// An unknown index leaves layer and depth unchanged from the previous lookup, so read
			// them right after GetTile.
			if (zorder.TryGetValue(index, out graphic))
			{
				layer = graphic.Item1;
				depth = graphic.Item2;
			}

			return base.GetTile(index, out region);
		}

		public int Layer
		{
			get { return layer; }
		}

		public int Depth
		{
			get { return depth; }
		}
	}
}
