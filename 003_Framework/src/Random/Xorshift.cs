/*
 * Generates pseudo-random numbers with a four-word xorshift generator and can save and restore its
 * state as XML. Shifter holds the four state words and advances them. Xorshift routes Next,
 * NextDouble, Next with bounds, NextBytes and Sample through Shifter.Next, so every draw comes
 * from one sequence. ToXml writes the seed and the current X, Y, Z and W, and FromXml builds a new
 * generator that resumes from them.
 */
using System;
using System.Xml.Linq;
using Galsavel.Framework.Xml;

namespace Galsavel.Framework.Random {
	public class Xorshift : System.Random, IXSerializable<Xorshift> {
		public sealed class Shifter {
			public int X;
			public int Y;
			public int Z;
			public int W;

			public Shifter(int x, int y, int z, int w) {
				// Each zero argument is replaced by a fixed nonzero default, so a zero seed or
				// zero XML value never leaves that state word at zero.
				X = (x != 0) ? x : 123456789;
				Y = (y != 0) ? y : 362436069;
				Z = (z != 0) ? z : 521288629;
				W = (w != 0) ? w : 88675123;
			}

			public int Next() {
				int t = X ^ (X << 11);
				X = Y;
				Y = Z;
				Z = W;
				return W = W ^ (W >> 19) ^ t ^ (t >> 8);
			}
		}

		private int seed;
		private Shifter xor;

		public Xorshift() : this((int)DateTime.UtcNow.Ticks) {}

		public Xorshift(int seed) {
			this.seed = seed;
			this.xor = new Shifter(seed, 1623606227, 1746532126, 1357923565);
		}

		public Xorshift(int seed, int x, int y, int z, int w) {
			this.seed = seed;
			this.xor = new Shifter(x, y, z, w);
		}

		/// <summary>
		/// This builds and returns a new instance and leaves this one unchanged; FillFromXml
		/// returns that same new instance.
		/// </summary>
		public Xorshift FromXml(XElement xml) {
			return new Xorshift(
				xml.AttributeToInt("seed").Value,
				xml.AttributeToInt("x").Value,
				xml.AttributeToInt("y").Value,
				xml.AttributeToInt("z").Value,
				xml.AttributeToInt("w").Value
			);
		}

		public XElement ToXml(string name = null) {
			XElement xml = new XElement("Xorshift");

			xml.Add(new XAttribute("seed", this.seed));
			xml.Add(new XAttribute("x", this.xor.X));
			xml.Add(new XAttribute("y", this.xor.Y));
			xml.Add(new XAttribute("z", this.xor.Z));
			xml.Add(new XAttribute("w", this.xor.W));

			XmlHelper.AddNameTo(xml, name);
			return xml;
		}

		public object FillFromXml(XElement xml) {
			return FromXml(xml);
		}

		public override int Next() {
			return xor.Next();
		}

		public override int Next(int maxValue) {
			return Calc.Floor(NextDouble() * maxValue);
		}

		public override int Next(int minValue, int maxValue) {
			return Calc.Floor(NextDouble() * (maxValue - minValue)) + minValue;
		}

		public override double NextDouble() {
			// This divides by 2^31; for example, a Next() of 1073741824 gives 0.5.
			return (double)Next() / 2147483648.0;
		}

		public override void NextBytes(byte[] buffer) {
			// Each Next() supplies up to four bytes, lowest byte first. For 6 bytes, count is 2:
			// the first value fills bytes 0 to 3, and the second fills bytes 4 and 5 before the
			// length check breaks.
			int count = Calc.Ceiling(buffer.Length / 4d);
			int bufferIndex = 0;

			for(int i = 0; i < count; i++) {
				int val = Next();

				if(bufferIndex >= buffer.Length)
					break;
				buffer[bufferIndex] = (byte)(val & 0xFF);
				bufferIndex++;

				if(bufferIndex >= buffer.Length)
					break;
				buffer[bufferIndex] = (byte)((val >> 8) & 0xFF);
				bufferIndex++;

				if(bufferIndex >= buffer.Length)
					break;
				buffer[bufferIndex] = (byte)((val >> 16) & 0xFF);
				bufferIndex++;

				if(bufferIndex >= buffer.Length)
					break;
				buffer[bufferIndex] = (byte)((val >> 24) & 0xFF);
				bufferIndex++;
			}
		}

		protected override double Sample() {
			return NextDouble();
		}

		public int Seed {
			get {
				return seed;
			}
		}

		public Shifter Xor {
			get {
				return xor;
			}
		}
	}
}
