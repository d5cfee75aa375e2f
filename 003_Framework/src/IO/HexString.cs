/*
 * Holds the uppercase hex text of bytes, two characters per byte; strings are encoded as text,
 * UTF-8 by default, not parsed as hex.
 */
using System.Text;
using System;

namespace Galsavel.Framework.IO
{
	public struct HexString {
		private string val;
		
		public HexString(string str, Encoding encoding = null) {
			if(encoding == null) {
				encoding = Encoding.UTF8;
			}
			
			val = GetString(encoding.GetBytes(str));
		}
		
		public HexString(byte[] bytes) {
			val = GetString(bytes);
		}
		
		public static implicit operator HexString(string str) {
			return new HexString(str);
		}
		
		public static implicit operator HexString(byte[] bytes) {
			return new HexString(bytes);
		}
		
		#region Public static functions
		public static byte[] GetBytes(string hexString) {
			// Throws FormatException on odd length or non-hex characters.
			return Convert.FromHexString(hexString);
		}
		
		public static string GetString(byte[] bytes) {
			return Convert.ToHexString(bytes);
		}
		#endregion
		
		public override string ToString() {
			return this.val;
		}
	}
}
