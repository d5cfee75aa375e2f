using System;
using Galsavel.Framework.Integration;

namespace Galsavel.Framework
{
	/// <summary>
	/// Array2D is a set of static methods for working with two-dimensional arrays.<br/>
	/// Since both the X and the Y axis are used in games, this is good to have.
	/// </summary>
	public static class Array2D {
		/// <summary>
		/// Returns a slice of a two-dimensional array cut out at the provided bounds.
		/// </summary>
		/// <param name="array">
		/// The Array to slice.
		/// </param>
		/// <param name="rect">
		/// The rectangle representing the bounds at which to slice.
		/// </param>
		/// <typeparam name="T">
		/// The element type of the array.
		/// </typeparam>
		public static T[,] Slice<T>(T[,] array, Rect rect) {
			// Slice dimensions are Width × Height, matching how Copy treats X as the first index
			// and Y as the second.
			T[,] slice = new T[rect.Width,rect.Height];
			Copy(array, rect, slice);
			return slice;
		}

		/// <summary>
		/// Copies the contents of a two-dimensional array into another array. 
		/// </summary>
		/// <param name="source">
		/// The Array to copy from.
		/// </param>
		/// <param name="sourceRect">
		/// The rectangle of the source array which will be copied to the destination
		/// array. Its position is relative to <paramref name="source"/>.
		/// </param>
		/// <param name="dest">
		/// The Array to copy to.
		/// </param>
		/// <remarks>
		/// <paramref name="sourceRect"/> must not be greater than <paramref name="dest"/> along
		/// either the X or Y axis.
		/// </remarks>
		public static void Copy(Array source, Rect sourceRect, Array dest) {
			Copy(source, sourceRect, dest, new Pnt(0,0));
		}
		
		/// <summary>
		/// destPos follows the same axes as sourceRect: X is the first index of dest and Y is the
		/// second.
		/// </summary>
		public static void Copy(Array source, Rect sourceRect, Array dest, Pnt destPos) {
			int srcCols = source.GetLength(1);
			int destCols = dest.GetLength(1);
			for(int i = sourceRect.X, j = destPos.X; i < sourceRect.Right; i++, j++) {
				// Array.Copy sees a 2D array as one flat row-major run, so index = row × columns +
				// column. For a 4×5 source with X=1, Y=2, Height=3, this copies flat 7..9, then
				// 12..14. Y+Height must not exceed the column count, or the copy runs into the
				// next row.
				Array.Copy(source, i*srcCols + sourceRect.Y, dest, j*destCols + destPos.Y, sourceRect.Height);
			}
		}


	}
}
