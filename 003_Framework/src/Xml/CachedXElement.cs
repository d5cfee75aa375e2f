/*
 * An XElement that stores its own serialized XML after the first write and replays it on later
 * writes. Write is an iterator that yields progress markers, so a ResumableXmlDocument can spread
 * the output over several steps. Children are written through the document. The outermost uncached
 * element turns on the stream writer's caching, so its captured text includes all nested output.
 * Calling Refresh or setting AutoRefresh discards the cache.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Linq;

using Galsavel.Framework.Collections;
using Galsavel.Framework.IO;

namespace Galsavel.Framework.Xml
{
	public class CachedXElement : XElement
	{
		string cachedXml;
		bool autoRefresh;

		public CachedXElement(XElement other) : base(other)
		{
			var ele = other as CachedXElement;
			if(ele != null)
			{
				cachedXml = ele.cachedXml;
				autoRefresh = ele.autoRefresh;
			}
		}

		public CachedXElement(XName name) : base(name) { }
		public CachedXElement(XStreamingElement other) : base(other) { }
		public CachedXElement(XName name, object content) : base(name, content) { }
		public CachedXElement(XName name, params object[] content) : base(name, content) { }

		public IEnumerable<int> Write(CachedXmlWriter writer, ResumableXmlDocument doc, int depth = 0)
		{
			// Indents two spaces per level; for example, depth 3 gets a newline and six spaces.
			writer.WriteRaw(Environment.NewLine + new string(' ', depth * 2));
			if (cachedXml != null)
			{
				writer.WriteRaw(cachedXml);
				yield return 0;
				yield break;
			}

			// If caching is already on, an enclosing element owns the capture. This element then
			// neither stops caching nor stores text, so only the element that started caching
			// keeps a cache.
			bool caching = writer.StreamWriter.Caching;
			if (!caching)
				writer.StreamWriter.StartCaching();

			writer.WriteStartElement(Name.LocalName);

			// Write attributes
			foreach(var attribute in Attributes())
				writer.WriteAttributeString(attribute.Name.LocalName, attribute.Value);

			yield return 0;

			if (this.HasElements)
			{
				foreach (XElement child in this.Elements())
				{
					foreach (var i in doc.Write(child, writer, depth + 1))
						yield return i;
				}
				writer.WriteRaw(Environment.NewLine + new string(' ', depth * 2));
			}
			else
			{
				if (!this.IsEmpty)
					writer.WriteValue(this.Value);
			}

			writer.WriteEndElement();

			if (caching)
				yield break;

			writer.StreamWriter.StopCaching();
			cachedXml = writer.StreamWriter.CachedText;
		}

		public void Refresh()
		{
			cachedXml = null;
		}

		public bool AutoRefresh
		{
			get { return autoRefresh; }
			set { autoRefresh = value; cachedXml = null; }
		}
	}
	
	public class CachedXmlWriter : System.Xml.XmlTextWriter
	{
		CachedStreamWriter streamWriter;
		public CachedXmlWriter(CachedStreamWriter streamWriter) : base(streamWriter)
		{
			this.streamWriter = streamWriter;
			this.Formatting = System.Xml.Formatting.None;
		}

		public CachedStreamWriter StreamWriter { get { return streamWriter; } }
	}
}
