namespace Galsavel.Framework.BitOps {
	/// <summary>
	/// A class for checking bitfields,
	/// no idea why this doesn't exist in the standard library
	/// </summary>
	public static class Flags {
		/// <summary>
		/// Checks if the given value has the given flag set
		/// </summary>
		/// <returns>True if set</returns>
		/// <param name="val">Value.</param>
		/// <param name="flag">Flag.</param>
		public static bool IsSet(byte val, byte flag) {
			return (val & flag) == flag;
		}

		/// <summary>
		/// Checks if the given value has the given flag set
		/// </summary>
		/// <returns>True if set</returns>
		/// <param name="value">Value.</param>
		/// <param name="flag">Flag.</param>
		public static bool IsSet(this uint value, uint flag) {
			return (value & flag) == flag;
		}

		/// <summary>
		/// UNSAFE: Checks if the given value has the given flag set
		/// </summary>
		/// <returns>True if set</returns>
		/// <param name="value">Value.</param>
		/// <param name="flag">Flag.</param>
		public static bool IsSet(object value, object flag) {
			return ((uint)value & (uint)flag) == (uint)flag;
		}
	}
}
