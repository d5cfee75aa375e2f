/*
 * Extension methods that turn strings into UTF-8 bytes and back, and bytes into Base64 text, all
 * through one shared encoder instance.
 */
using System;
using System.Text;

namespace Galsavel.Framework
{
	public static class ByteArrayExtensions
	{
		static readonly UTF8Encoding utf8Encoding = new UTF8Encoding();

		public static byte[] ToByteArray(this string str)
		{
			return utf8Encoding.GetBytes(str);
		}

		public static string ToText(this byte[] array)
		{
			return utf8Encoding.GetString(array);
		}

		public static string ToBase64(this byte[] array)
		{
			return Convert.ToBase64String(array);
		}
	}
	
}
