/*
 * Packs rectangles into a bounding area in shelf fashion: items go tallest first, left to right
 * along rows stacked downward from the area's top. Pack writes each stored rectangle's new
 * position in place and returns that list, or null when a row would run past the area.
 * FitLowestPowerOf2 searches power-of-two sizes until Pack succeeds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Galsavel.Framework;
using Microsoft.Xna.Framework;

namespace Galsavel.Framework.Collections
{
	public class RectanglePackerException: CustomException {
		public RectanglePackerException(Rectangle source, Rectangle dest): base(string.Format("Rectangle with dimensions ({0}, {1}) cannot fit into destination rectangle with dimensions ({2}, {3}).",
			                                                                     source.Width,
			                                                                     source.Height,
			                                                                     dest.Width,
			                                                                     dest.Height))
		{
		}
	}

	public class RectanglePacker {
		public static RectanglePacker FitLowestPowerOf2(List<Rectangle> items) {
			int wPow2 = 1;
			int hPow2 = 1;
			
			double areaSum = 0;
			foreach(var item in items) {
				areaSum += item.Width * item.Height;
			}
			
			// Estimate lowest power of 2 rect which can fit this many items
			bool incW = true;
			// Width and height exponents grow in turn from 2x2 until the area covers the items'
			// total area; for a total of 100 the area steps 4, 8, 16, 32, 64, 128 and stops at 16
			// wide by 8 high.
			while(Math.Pow(2,wPow2) * Math.Pow(2,hPow2) < areaSum) {
				if(incW) {
					wPow2++;
				}
				else {
					hPow2++;
				}
				incW = !incW;
			}
			
			RectanglePacker rp = null;
			// Total area is only a lower bound, so each size is tried on a fresh packer and grown
			// alternately until Pack succeeds.
			while(rp == null) {
				var test = new RectanglePacker((int)Math.Pow(2, wPow2), (int)Math.Pow(2, hPow2), items);
				if(test.Pack() != null) {
					rp = test;
				}
				if(incW) {
					wPow2++;
				}
				else {
					hPow2++;
				}
				incW = !incW;
			}
			return rp;
		}

		private Rectangle source;
		private List<Rectangle> items;

		public RectanglePacker(int width, int height) {
			Initialize();
			source = new Rectangle(0, 0, width, height);
		}
		
		public RectanglePacker(int width, int height, List<Rectangle> items) {
			// Copies the caller's list, so Pack's in-place rewrites never reach it.
			this.items = new List<Rectangle>(items);
			source = new Rectangle(0, 0, width, height);
		}
		
		public RectanglePacker(Rectangle rectangle, List<Rectangle> items) {
			this.items = new List<Rectangle>(items);
			source = rectangle;
		}

		public RectanglePacker(Rectangle rectangle) {
			Initialize();
			source = new Rectangle(rectangle.X, rectangle.Y, rectangle.Width, rectangle.Height);
		}


		private void Initialize() {
			items = new List<Rectangle>();
		}

		public void Add(Rectangle rect) {
			items.Add(rect);
		}
		
		static Func<KeyValuePair<int, Rectangle>, int> cb;

		/// <summary>
		/// Packs rectangles as tightly as possible such that it uses as few rows as possible.<br/>
		/// Returns null if it could not be packed, otherwise returns a list of rectangles with
		/// the correct x/y set respectively, correspoding to the rectangle's index in the original list.
		/// </summary>
		public List<Rectangle> Pack() {
			// Each row is a free strip whose X and Width shrink as items land in it, while its Y
			// and Height stay fixed.
			List<Rectangle> rows = new List<Rectangle>();
			Dictionary<int, Rectangle> itemsDict = new Dictionary<int, Rectangle>();
			int i;
			for(i = 0; i < items.Count; i++) {
				itemsDict[i] = items[i];
			}

			// Tallest first, so the item opening a row is its tallest and later items fit under
			// that row's height.
			var sorted = from kvp in itemsDict orderby kvp.Value.Height descending select kvp;

			foreach(var kvp in sorted) {
				if(rows.Count == 0) {
					rows.Add(new Rectangle(source.X, source.Y, source.Width, (int)kvp.Value.Height));
					if(!source.Contains(rows[0])) {
						return null;
					}
				}
				bool added = false;
				for(i = 0; i < rows.Count; i++) {
					if(FitInRow(kvp, rows, i)) {
						added = true;
						break;
					}
				}
				if(!added) {

					// A new row starts at the last row's bottom, with the current item's height.
					Rectangle row = new Rectangle(source.X, rows[rows.Count-1].Bottom, source.Width, kvp.Value.Height);
					if(!source.Contains(row)) {
						return null;
					}
					rows.Add(row);
					if(!FitInRow(kvp, rows, rows.Count-1))
						return null;
				}
			}
			// The internal list itself; after a null return some entries may already be moved.
			return items;
		}

		private bool FitInRow(KeyValuePair<int, Rectangle> kvp, List<Rectangle> rows, int index) {
			var row = rows[index];
			Rectangle rec;
			if(kvp.Value.TryFit(row, out rec)) {
				items[kvp.Key] = rec;
				row.X = rec.Right;
				row.Width = source.Right - row.X;
				// Rectangle is a struct, so the shrunken copy must be written back; the free strip
				// now runs from the placed item's right edge to the area's right edge.
				rows[index] = row;
				return true;
			}
			return false;
		}

		public List<Rectangle> Items {
			get {
				return items;
			}
		}
	}
}
