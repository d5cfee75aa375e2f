using System;

namespace Galsavel.Framework.BitOps
{
    /// <summary>
    /// Represents a singular bit, as opposed to an infinitely large BitField.
    /// </summary>
    public struct Bit: IEquatable<Bit>
    {
        bool value;

        public Bit(bool set)
        {
            value = set;
        }

        public static implicit operator bool(Bit bit)
        {
            return bit.value;
        }
        public static implicit operator Bit(bool val)
        {
            return new Bit(val);
        }
        /// <summary>
        /// Any non-zero value sets the bit: 2, -1 and 0.5 all give 1. Negative zero gives 0.
        /// </summary>
        public static implicit operator Bit(int val)
        {
            return new Bit(val != 0);
        }
        public static implicit operator Bit(long val)
        {
            return new Bit(val != 0);
        }
        public static implicit operator Bit(double val)
        {
            // NaN != 0 is true, so NaN converts to a set bit.
            return new Bit(val != 0);
        }

        public static explicit operator BitField(Bit bit)
        {
            return new BitField(new Bit[] { bit });
        }

        /// <summary>
        /// Operands are joined in the order written, left first.
        /// </summary>
        public static BitField operator +(BitField b1, Bit b2)
        {
            return b1 + new BitField(new Bit[]{b2});
        }
        public static BitField operator +(Bit b1, BitField b2)
        {
            return new BitField(new Bit[] { b1 }) + b2;
        }
        public static BitField operator +(Bit b1, Bit b2)
        {
            BitField ret = new BitField(new Bit[] { b1 });
            return ret + new BitField(new Bit[] { b2 });
        }

        public static Bit operator !(Bit bit)
        {
            return new Bit(!bit.value);
        }
        public static Bit operator &(Bit b1, Bit b2)
        {
            return new Bit(b1.value & b2.value);
        }
        public static Bit operator |(Bit b1, Bit b2)
        {
            return new Bit(b1.value | b2.value);
        }
        /// <summary>
        /// Defining true and false together with &amp; and | lets &amp;&amp; and || short-circuit
        /// on Bit values.
        /// </summary>
        public static bool operator true(Bit bit)
        {
            return bit.value;
        }
        public static bool operator false(Bit bit)
        {
            return !bit.value;
        }

        public override bool Equals(object obj)
        {
            // If parameter is null return false.
            if (obj == null)
            {
                return false;
            }

            // If parameter cannot be cast to Bit return false.
            Bit? p = obj as Bit?;
            if ((object)p == null)
            {
                return false;
            }

            // Return true if the fields match:
            return p.Value.value == value;
        }
        public bool Equals(Bit b)
        {
            // If parameter is null return false:
            if ((object)b == null)
            {
                return false;
            }

            // Return true if the fields match:
            return b.value == value;
        }
        public bool Equals(bool b)
        {
            // If parameter is null return false:
            if ((object)b == null)
            {
                return false;
            }

            // Return true if the fields match:
            return b == value;
        }
        /// <summary>
        /// Only 1 matches a set bit. Equals(2) is false, even though converting 2 gives a set bit.
        /// </summary>
        public bool Equals(int i)
        {
            // If parameter is null return false:
            if ((object)i == null)
            {
                return false;
            }

            // Return true if the fields match:
            return i == (value ? 1 : 0);
        }

        public static bool operator ==(Bit a, Bit b)
        {
            // If both are null, or both are same instance, return true.
            if (ReferenceEquals(a, b))
            {
                return true;
            }

            // If one is null, but not both, return false.
            if (((object)a == null) || ((object)b == null))
            {
                return false;
            }

            // Return true if the fields match:
            return a.value == b.value;
        }
        public static bool operator !=(Bit a, Bit b)
        {
            return !(a == b);
        }
        /// <summary>
        /// Returns 1 or 0 to match equality on the single stored value.
        /// </summary>
        public override int GetHashCode()
        {
            return value ? 1 : 0;
        }

        public override string ToString()
        {
            return value ? "1" : "0";
        }
    }
}
