/*
 * Holds one typed message argument and converts it to and from bytes with BinConverter in the
 * chosen Endian. Strings go through BinConverter without the endian, byte arrays become a 4-byte
 * length and then the raw bytes, and other values use BinConverter's generic conversion. Reading
 * advances an index the caller owns, so several arguments can be read in turn from one buffer.
 */
using System;

namespace Galsavel.Framework.Networking
{
	public class MessageArgument<T> : IMessageArgument
	{
		public T value;
		public byte[] binary;

		private Endian endian;

		public MessageArgument() : this(default(T))
		{ }

		public MessageArgument(T val)
		{
			value = val;
		}

		public virtual byte[] ToBinary()
		{
			// Uses the runtime type when a value is present; a null value of type string still
			// takes the string path and is written as empty.
			Type type = value != null ? value.GetType() : typeof(T);

			if(type.Equals(typeof(string)))
			{
				string temp = (value as string) ?? "";
				binary = BinConverter.GetBytes(temp);
			}
			else if(value is byte[])
			{
				byte[] bytes = (byte[])(object)value;
				binary = new byte[bytes.Length + 4];
				BinConverter.WriteBytes(binary, 0, bytes.Length, endian);
				Buffer.BlockCopy(bytes, 0, binary, 4, bytes.Length);
			}
			else
			{
				binary = BinConverter.GetBytes(value, endian);
			}

			// A null result from the conversion is treated as an unsupported type.
			if(binary == null)
				throw new NotImplementedException("Cannot convert " + GetType().Name + " of type '" + value.GetType().Name + "' to binary.");

			return binary;
		}

		/// <summary>
		/// Decodes the stored binary from its start.
		/// </summary>
		public object FromBinary()
		{
			int index = 0;
			return FromBinary(binary, ref index);
		}

		/// <param name="data">The data from which to read this message argument.</param>
		/// <param name="startIndex">The starting index used to read the data.</param>
		public virtual object FromBinary(byte[] data, ref int startIndex)
		{
			// Reads one value at startIndex and leaves startIndex just past it, so a 5-byte array
			// uses 9 bytes. ToValue reports through failed when T cannot be read.
			bool failed = false;

			if(typeof(T) == typeof(byte[]))
			{
				int length = BinConverter.ToInt32(data, startIndex, endian);
				startIndex += 4;
				byte[] bytes = new byte[length];
				Buffer.BlockCopy(data, startIndex, bytes, 0, length);
				startIndex += length;
				value = (T)(object)bytes;
			}
			else
			{
				value = BinConverter.ToValue<T>(data, ref startIndex, ref failed, endian);
			}

			if(failed)
				throw new NotImplementedException("Cannot convert " + GetType().Name + " value of type '" + typeof(T).Name + "' from binary.");

			return value;
		}

		#region IMessageArgument implementation

		/// <summary>
		/// The setter casts, so a value of another type throws InvalidCastException.
		/// </summary>
		public object Value{ get{ return value; } set{ this.value = (T)value;} }

		public byte[] Binary{ get{ return binary; } set{ binary = value; } }
		public Endian Endian{ get{ return endian; } set{ endian = value;} }

		#endregion IMessageArgument implementation
	}
}
