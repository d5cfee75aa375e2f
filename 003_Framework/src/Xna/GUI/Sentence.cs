/*
 * Wraps a string in a value type that converts implicitly to and from string, so the two can be
 * used interchangeably. Its ToString overloads return the wrapped string.
 */
using System;

namespace Galsavel.Framework.Xna.GUI
{
    public struct Sentence : IFormattable
    {
        /// <summary>
        /// Null in a default-constructed Sentence, because struct fields start zeroed.
        /// </summary>
        private string value;
        public Sentence(string str) { value = str; }

        public static implicit operator string(Sentence str)
        {
            return str.value;
        }
        public static implicit operator Sentence(string str)
        {
            return new Sentence(str);
        }

        public override string ToString() { return value.ToString(); }
        public string ToString(IFormatProvider formatProvider) { return value.ToString(formatProvider); }

        public string Value
        {
            get { return value; }
        }

        public string ToString(string format, IFormatProvider formatProvider) { return value.ToString(formatProvider); }
    }
}
