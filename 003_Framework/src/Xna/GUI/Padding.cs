using System;

namespace Galsavel.Framework.Xna.GUI
{
	/// <summary>
	/// Represents the horizontal and vertical spacing between items (such as the inner space of a widget).
	/// </summary>
	public struct Padding : IEquatable<Padding>
	{
		/// <summary>
		/// The fields have no setters, so a Padding cannot change after it is built.
		/// default(Padding) has all four sides at zero, the same as Zero.
		/// </summary>
		private int left;
		private int top;
		private int right;
		private int bottom;

		/// <summary>
		/// Returns the amount of padding needed on the X axis (X = Left + Right).
		/// </summary>
		public int X
		{
			get
			{
				// This counts both sides, so Padding(5) gives X = 10. Y works the same way for top
				// and bottom.
				return Left + Right;
			}
		}
		/// <summary>
		/// Returns the amount of padding needed on the Y axis (Y = Top + Bottom).
		/// </summary>
		public int Y
		{
			get
			{
				return Top + Bottom;
			}
		}

		/// <summary>
		/// Returns the amount of padding on the left side.
		/// </summary>
		public int Left
		{
			get
			{
				return left;
			}
		}
		/// <summary>
		/// Returns the amount of padding on the right side.
		/// </summary>
		public int Right
		{
			get
			{
				return right;
			}
		}
		/// <summary>
		/// Returns the amount of padding on the top side.
		/// </summary>
		public int Top
		{
			get
			{
				return top;
			}
		}
		/// <summary>
		/// Returns the amount of padding on the bottom side.
		/// </summary>
		public int Bottom
		{
			get
			{
				return bottom;
			}
		}

		/// <summary>
		/// Constructs a Padding that has the specified left, top, right, and bottom padding.
		/// </summary>
		/// <param name="left">Padding on the left side.</param>
		/// <param name="top">Padding on the top side.</param>
		/// <param name="right">Padding on the right side.</param>
		/// <param name="bottom">Padding on the bottom side.</param>
		public Padding(int left, int top, int right, int bottom)
		{
			this.left = left;
			this.top = top;
			this.right = right;
			this.bottom = bottom;
		}
		/// <summary>
		/// Constructs a Padding that has the same value (padding) applied to all sides.
		/// </summary>
		/// <param name="padding">The amount to apply to all sides.</param>
		public Padding(int padding)
			: this(padding, padding, padding, padding)
		{
		}
		/// <summary>
		/// Constructs a Padding that has the specified amount of horizontal (X) and vertical (Y) padding. The X (and Y) value is split evenly for both sides.
		/// e.g. (Padding(2, 3)):
		/// ++++
		/// |00|
		/// |00|
		/// |00|
		/// ++++
		/// Where '+' is the specified padding; and '0' is an item with this padding.
		/// </summary>
		/// <param name="x">Amount of horizontal padding.</param>
		/// <param name="y">Amount of vertical padding.</param>
		public Padding(int x, int y)
		{
			// Left and top take the rounded half, and right and bottom take the remainder, so Left
			// + Right always equals x. For x = 5, if Round(2.5) gives 3, right is 2. Either way X
			// is 5.
			left = Calc.Round((double)x / 2);
			top = Calc.Round((double)y / 2);
			right = x - left;
			bottom = y - top;
		}

		/// <summary>
		/// Defines an implicit conversion of an int to a Padding.
		/// </summary>
		/// <param name="padding">The padding for all sides.</param>
		/// <returns>Returns a Padding the has the specified int value (padding) applied to all sides.</returns>
		public static implicit operator Padding(int padding)
		{
			// This lets a plain int be passed where a Padding is expected. A value of 5 puts 5 on
			// every side, so X and Y are both 10.
			return new Padding(padding);
		}

		/// <summary>
		/// Compares an object for equality with this Padding.
		/// </summary>
		/// <param name="obj">The object to compare.</param>
		/// <returns>Returns true is obj is a Padding and is equals to this Padding.</returns>
		public override bool Equals(object obj)
		{
			if (obj == null)
			{
				return false;
			}
			// This gives null for any object that is not a boxed Padding, so other types compare
			// unequal instead of throwing.
			Padding? p = (obj as Padding?);
			if (p == null)
			{
				return false;
			}
			return p.Value.left == left && p.Value.top == top && p.Value.right == right && p.Value.bottom == bottom;
		}
		/// <summary>
		/// Compares another Padding for equality with this Padding. 
		/// </summary>
		public bool Equals(Padding p)
		{
			return p.left == left && p.top == top && p.right == right && p.bottom == bottom;
		}

		/// <summary>
		/// Gets the hash code for this Padding.
		/// </summary>
		/// <returns>The hash code.</returns>
		public override int GetHashCode()
		{
			// The hash uses only the side sums. Equal Paddings always hash equal. Paddings that
			// differ only in how a sum is split, such as (1,0,3,0) and (2,0,2,0), share a hash.
			return X.GetHashCode() ^ Y.GetHashCode();
		}

		/// <summary>
		/// Compares 2 Paddings for equality using ==.
		/// </summary>
		public static bool operator ==(Padding lhs, Padding rhs)
		{
			return lhs.Equals(rhs);
		}
		/// <summary>
		/// Compares 2 Paddings for equality using !=.
		/// </summary>
		public static bool operator !=(Padding lhs, Padding rhs)
		{
			return !lhs.Equals(rhs);
		}

		/// <summary>
		/// Returns a new empty Padding that has no horizontal or vertical padding applied (0, 0, 0, 0).
		/// </summary>
		public static Padding Zero
		{
			get
			{
				return new Padding(0, 0, 0, 0);
			}
		}

		/// <summary>
		/// Returns a string representation of this Padding.
		/// </summary>
		public override string ToString()
		{
			// The doubled braces write literal '{' and '}' around the values.
			return String.Format("{{Left:{0} Top:{1} Right:{2} Bottom:{3}}}", Left.ToString(), Top.ToString(), Right.ToString(), Bottom.ToString());
		}
	}

}
