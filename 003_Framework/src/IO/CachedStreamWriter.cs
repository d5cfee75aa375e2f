using System.IO;
using System.Text;

namespace Galsavel.Framework.IO
{
	/// <summary>
	/// StreamWriter which is able to cache what has been written to it for fast access.
	/// </summary>
	public class CachedStreamWriter : StreamWriter {
		private StringBuilder stringBuilder;
		private bool caching;
		
		public CachedStreamWriter(Stream stream)
			: base(stream)
		{
		}
		
		public CachedStreamWriter(string path)
			: base(path)
		{
		}
		
		public CachedStreamWriter (Stream stream, Encoding encoding)
			: base(stream, encoding)
		{
		}
		
		public CachedStreamWriter(string path, bool append)
			: base(path, append)
		{
		}

		public CachedStreamWriter (Stream stream, Encoding encoding, int bufferSize)
			: base(stream, encoding, bufferSize)
		{
		}
		
		public CachedStreamWriter(string path, bool append, Encoding encoding)
			: base(path, append, encoding)
		{
		}

		public CachedStreamWriter(string path, bool append, Encoding encoding, int bufferSize)
			: base(path, append, encoding, bufferSize)
		{
		}

		/// <summary>
		/// Starts caching of what is written to the stream.
		/// </summary>
		public void StartCaching() {
			caching = true;
			stringBuilder = new StringBuilder();
		}
		
		/// <summary>
		/// Stops caching further content.
		/// </summary>
		public void StopCaching() {
			caching = false;
		}
		
		protected virtual void Cache(string value) {
			if(caching) {
				stringBuilder.Append(value);
			}
		}
		
		public override void Write(string value)
		{
			base.Write(value);
			Cache(value);
		}

		public override void WriteLine(string value)
		{
			base.Write(value);
			base.Write(CoreNewLine);
			Cache(value + new string(CoreNewLine));
		}

		public override void Write (char value)
		{
			base.Write (value);
			Cache(value.ToString());
		}

		public override void Write (char[] buffer)
		{
			base.Write (buffer);
			Cache(new string(buffer));
		}

		public override void Write (char[] buffer, int index, int count)
		{
			base.Write (buffer, index, count);
			Cache(new string(buffer, index, count));
		}

		/// <value>
		/// The text accumulated by the cache.
		/// </value>
		public string CachedText {
			get {
				return stringBuilder == null ? null : stringBuilder.ToString();
			}
		}
		
		/// <value>
		/// Whether or not this CachedStreamWriter is currently caching.
		/// </value>
		public bool Caching {
			get {
				return caching;
			}
		}
	}
}
