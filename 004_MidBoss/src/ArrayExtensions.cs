namespace MidBoss
{
    /// <summary>
    /// Sizes of two-dimensional grids (such as a level's chunks) as width and height.
    /// </summary>
    public static class ArrayExtensions
    {
        public static int GetWidth<T>(this T[,] grid)
        {
            return grid.GetLength(0);
        }

        public static int GetHeight<T>(this T[,] grid)
        {
            return grid.GetLength(1);
        }
    }
}
