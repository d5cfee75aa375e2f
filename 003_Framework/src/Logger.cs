/*
 * Logger that sends each string to Dev.Log; its base writer targets only an in-memory stream.
 */
using System.IO;
using Galsavel.Framework.IO;

namespace Galsavel.Framework
{
	class DevLogger: Logger {
		public DevLogger()
			: base(new StreamWriter(new MemoryStream()), true, false)
		{
		}
		
		protected override void WriteString(string str) {
			Dev.Log(str);
		}
	}
}
