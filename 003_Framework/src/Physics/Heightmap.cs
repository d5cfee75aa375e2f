using System;
using Microsoft.Xna.Framework;

namespace Galsavel.Framework.Physics
{
    /// <summary>
    /// Ground given as a grid of heights, one every cell size along X and Z from the shape's position.
    /// </summary>
    public class Heightmap : Shape
    {
        private float[,] heights;
        private float cellSize;

        public Heightmap(Vector3 position, float[,] heights, float cellSize)
            : base(position)
        {
            this.heights = heights;
            this.cellSize = cellSize;
        }

        protected override void CalculateBoundingVolume()
        {
            float min = float.MaxValue, max = float.MinValue;
            foreach (float h in heights)
            {
                min = Math.Min(min, h);
                max = Math.Max(max, h);
            }
            var size = new Vector3((heights.GetLength(0) - 1) * cellSize, max - min, (heights.GetLength(1) - 1) * cellSize);
            Volume = new Box(new Vector3(Position.X, Position.Y + min, Position.Z), size);
        }

        /// <summary>
        /// Gets the height of the ground under a point, interpolated between the four heights around it.
        /// </summary>
        /// <param name="map">The heightmap.</param>
        /// <param name="mapPos">Where the heightmap lies.</param>
        /// <param name="pos">The point.</param>
        /// <param name="height">The world height of the ground under the point.</param>
        /// <returns>False if the point is not over the heightmap.</returns>
        public static bool HeightAt(Heightmap map, Vector3 mapPos, Vector3 pos, out float height)
        {
            float fx = (pos.X - mapPos.X) / map.cellSize;
            float fz = (pos.Z - mapPos.Z) / map.cellSize;
            int maxX = map.heights.GetLength(0) - 1;
            int maxZ = map.heights.GetLength(1) - 1;
            height = 0;
            if (fx < 0 || fz < 0 || fx > maxX || fz > maxZ)
            {
                return false;
            }

            int x = Math.Min((int)fx, Math.Max(maxX - 1, 0));
            int z = Math.Min((int)fz, Math.Max(maxZ - 1, 0));
            float tx = fx - x, tz = fz - z;
            float h00 = map.heights[x, z];
            float h10 = map.heights[Math.Min(x + 1, maxX), z];
            float h01 = map.heights[x, Math.Min(z + 1, maxZ)];
            float h11 = map.heights[Math.Min(x + 1, maxX), Math.Min(z + 1, maxZ)];
            height = mapPos.Y + MathHelper.Lerp(MathHelper.Lerp(h00, h10, tx), MathHelper.Lerp(h01, h11, tx), tz);
            return true;
        }
    }
}
