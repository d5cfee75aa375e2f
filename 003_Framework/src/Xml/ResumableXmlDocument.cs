using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using Galsavel.Framework.IO;
using System.Xml.Linq;

namespace Galsavel.Framework.Xml
{
	/// <summary>
	/// Saves an <c>XElement</c> as an XML document, allowing for saves that are
	/// resumeable over multiple updates. This is useful when you want to save
	/// an XML that may be very large and block the UI for an unacceptable time.
	/// </summary>
	/// <remarks>
	/// If you want to be able to resume a multi-update <c>Save</c>, call
	/// <c>Save</c> with a timeout. Then call <c>ContinueSave</c> on the next
	/// iteration of the game loop. Call <c>Dispose</c> when you are done in
	/// order to release its resources (this releases safe saving as well, so
	/// data loss might occur) or after calling <c>Save</c> if you don't need
	/// to save across multiple updates.
	/// </remarks>
	public class ResumableXmlDocument : IResumable
	{
		private Resumable<ResumableXmlDocument> resumable;

		private XElement root;

		private string filename;

		private bool safe;

		private TimeSpan? timeout;

		private bool started = false;

		private bool done = false;

		private bool failed = false;

		private bool disposed = false;

		private XDeclaration declaration;

		private Stream stream;

		private CachedStreamWriter streamWriter;

		private CachedXmlWriter xmlWriter;

		private Exception failException;

		public ResumableXmlDocument(XDeclaration declaration, XElement root)
		{
			resumable = new Resumable<ResumableXmlDocument>(this);

			this.root = root;
			this.declaration = declaration;
		}

		public ResumableXmlDocument(XElement root) : this(new XDeclaration("1.0", "UTF-8", "yes"), root) { }

		/// <summary>
		/// Continues the save procedure. The timeout of the previous
		/// <c>Save</c> call will be reused.
		/// </summary>
		/// <seealso cref="Save"/>
		[Obsolete("Using this is hazardous. Use Save() instead.")]
		public void ContinueSave(TimeSpan? timeout = null)
		{
			legacy_ContinueSave(timeout);
		}

		private void legacy_ContinueSave(TimeSpan? timeout = null)
		{
			if (done)
			{
				throw new XmlException("Cannot save ResumableXmlDocument: already done.");
			}

			if (!timeout.HasValue)
			{
				timeout = this.timeout;
			}

			if (!started)
			{
				throw new XmlException("Called ContinueSave on ResumableXmlDocument"
				+ " which has not started saving.");
			}

			Run(timeout.Value);

			if (done)
			{
				CleanUp();
			}
		}

		/// <summary>
		/// Saves the <c>XElement</c>.
		/// </summary>
		/// <param name="filename">Filename.</param>
		/// <param name="timeout">Maximum time to spend writing document.</param>
		/// <param name="safe">If <c>true</c>, use safe saving.</param>
		public void Save(string filename, TimeSpan? timeout = null, bool safe = true)
		{
			if (done)
			{
				throw new XmlException("Cannot save ResumableXmlDocument: already done.");
			}

			if (!timeout.HasValue)
			{
				if (!this.timeout.HasValue)
				{
					timeout = TimeSpan.Zero;
				}
				else
				{
					timeout = this.timeout.Value;
				}
			}

			this.filename = filename;
			this.safe = safe;
			this.timeout = timeout.Value;

			if (!started)
			{
				stream = safe
				? (Stream) new SafeSaveStream(filename)
				: (Stream) new FileStream(filename, FileMode.Create);

				streamWriter = new CachedStreamWriter(stream);
				xmlWriter = new CachedXmlWriter(streamWriter);

				started = true;
			}

			Run(timeout.Value);

			if (done)
			{
				CleanUp();
			}
		}

		private void CleanUp()
		{
			SafeSaveStream safeStream = stream as SafeSaveStream;
			if (safeStream != null)
			{
				safeStream.Failed = failed;
			}

			if (streamWriter != null)
			{
				streamWriter.Dispose();
			}
			disposed = true;

			if (!failed && safe && safeStream != null && safeStream.Failed)
			{
				failed = true;
				failException = safeStream.Exception;
			}

			if (failed)
			{
				throw new XmlException("ResumableXmlDocument instance"
				+ " failed to save properly.", failException);
			}
		}

		private void Run(TimeSpan timeout)
		{
			try
			{
				resumable.RunUntil(timeout);
			}
			catch (Exception ex)
			{
				failException = ex;
				failed = true;

				done = true;
			}

			if (resumable.Done)
			{
				done = true;
			}
		}

		public IEnumerable<int> Start()
		{
			xmlWriter.WriteRaw(declaration.ToString());
			foreach (int resume in Write(root, xmlWriter))
			{
				yield return resume;
			}
		}
		#region Legacy methods

		/// <summary>
		/// Saves the <c>XElement</c>.
		/// </summary>
		[Obsolete("Using this is hazardous. Use Save() instead.")]
		public void FinishSave(string filename = null)
		{
			if (StringExtensions.IsNullOrEmpty(this.filename) && StringExtensions.IsNullOrEmpty(filename))
			{
				throw new ArgumentNullException("Called FinishSave on " + this.ToStringInvariant()
				+ " without filename when Save was never called.");
			}

			if (!StringExtensions.IsNullOrEmpty(filename))
			{
				this.filename = filename;
			}
			legacy_ContinueSave(TimeSpan.Zero);
		}

		#endregion

		protected internal IEnumerable<int> Write(XElement node, XmlWriter writer, int depth = 0)
		{
			// If we are dealing with a cached node, just write it out using its cached
			// data because it probably has a better serialized representation.
			// Also, if we are not going to auto-refresh it, there is no reason to do a
			// checked write which has a slight performance cost so always do a
			// fast write for such cases.
			CachedXElement cachedNode = node as CachedXElement;
			CachedXmlWriter cachedWriter = writer as CachedXmlWriter;

			if (cachedNode != null && !cachedNode.AutoRefresh && cachedWriter != null)
			{
				foreach (int resume in cachedNode.Write(cachedWriter, this, depth))
				{
					yield return resume;
				}

				yield break;
			}

			writer.WriteRaw(Environment.NewLine +
				new string(' ', depth * 2));
			writer.WriteStartElement(node.Name.LocalName);

			foreach (XAttribute attribute in node.Attributes())
			{
				writer.WriteAttributeString(attribute.Name.LocalName, attribute.Value);
			}

			yield return 0;

			if (node.HasElements)
			{
				foreach (XElement child in node.Elements())
				{
					foreach (int resume in Write(child, writer, depth + 1))
					{
						yield return resume;
					}
				}
				writer.WriteRaw(Environment.NewLine +
					new string(' ', depth * 2));
			}
			else
			{
				if (!node.IsEmpty)
				{
					writer.WriteValue(node.Value);
				}
			}

			writer.WriteEndElement();
		}

		public void Dispose()
		{
			if (!disposed)
			{
				CleanUp();
				done = true;
			}
		}

		public bool IsDisposed { get { return disposed; } }

		public bool Done { get { return started && done; } }
	}
}
