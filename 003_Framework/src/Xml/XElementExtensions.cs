/*
 * Serializes an element to indented UTF-8 bytes, headed by a fixed XML declaration.
 */
using System;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Linq;


namespace Galsavel.Framework.Xml
{
	public static class MemoryDocumentExtensions
	{
		private static XDeclaration decl = new XDeclaration ("1.0", "UTF-8", "yes");

		public static byte[] GetXDocumentBytes (this XElement xml)
		{
			using (var mem = new MemoryStream ()) {
				using (var writer = XmlWriter.Create (mem, new XmlWriterSettings {
					Indent = true,
					OmitXmlDeclaration = true,
					Encoding = Encoding.UTF8
				})) {
					// The writer omits its own declaration, so the one in decl is written as raw
					// text followed by a newline.
					writer.WriteRaw (decl.ToString () + Environment.NewLine);
					xml.WriteTo (writer);
					// Flush pushes buffered output into the stream before ToArray copies it.
					writer.Flush ();
					return mem.ToArray ();
				}
			}
		}
	}
}
