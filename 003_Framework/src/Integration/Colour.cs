/*
 * Mutable four-byte RGBA colour that converts implicitly to and from the XNA Color, so either can
 * be passed where the other is expected. Equality compares all four channels by value.
 */
using System;
using XNA = Microsoft.Xna.Framework;

namespace Galsavel.Framework.Integration
{
	/// <summary>
	/// Colour is a data type used instead of FNA.Color
	/// </summary>
	public struct Colour: IEquatable<Colour> {
		private byte r,g,b,a;
		
		public Colour(byte r, byte g, byte b, byte a) {
			this.r = r;
			this.g = g;
			this.b = b;
			this.a = a;
		}
		
		#region Implicit casting
		public static implicit operator XNA.Color(Colour col) {
			// The int casts select the integer-channel constructor, whose channels run from 0 to
			// 255.
			return new XNA.Color((int)col.R, (int)col.G,(int)col.B,(int)col.A);
		}
		
		public static implicit operator Colour(XNA.Color col) {
			return new Colour(col.R, col.G, col.B, col.A);
		}
		#endregion

		#region Member properties
		public byte R { get { return r; } set { r = value; } }
		public byte G { get { return g; } set { g = value; } }
		public byte B { get { return b; } set { b = value; } }
		public byte A { get { return a; } set { a = value; } }
		#endregion
		
		#region Operators
		
		
		public override bool Equals(Object obj) {
	        if (obj == null) return false;

	        // A boxed Colour unboxes through the nullable cast; an object of any other type gives
	        // null, and the method returns false.
	        var p = obj as Colour?;
	        if (p == null) return false;

	        return R == p.Value.R && G == p.Value.G && B == p.Value.B && A == p.Value.A;
   		}
		
		public bool Equals(Colour p) {
	        // Return true if the fields match:
	        return R == p.R && G == p.G && B == p.B && A == p.A;
	    }
		
		public override int GetHashCode() {
	        // Packs the four bytes into one int, red in the low byte and alpha in the high byte,
	        // so distinct colours get distinct hashes.
	        return R | (G<<8) | (B<<16) | (A<<24);
	    }
		#endregion
	}
}
