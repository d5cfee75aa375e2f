/*
 * Checks whether rectangle a, moved to b's top-left corner, lies inside b, which means a's size
 * fits within b's.
 */
using System;
using System.Linq;
using XNA = Microsoft.Xna.Framework;

namespace Galsavel.Framework.Collections
{
	public static class RectangleExtensionMethods {
		public static bool TryFit(this XNA.Rectangle a, XNA.Rectangle b) {
			a.X = b.X;
			a.Y = b.Y;
			return b.Contains(a);
		}
		
		/// <summary>
		/// The result is that moved copy of a.
		/// </summary>
		public static bool TryFit(this XNA.Rectangle a, XNA.Rectangle b, out XNA.Rectangle result) {
			a.X = b.X;
			a.Y = b.Y;
			result = a;
			return b.Contains(a);
		}
	}
}
