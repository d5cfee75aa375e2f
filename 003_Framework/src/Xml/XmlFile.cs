/*
 * Loads and saves XML files, adding ".xml" to any file name that lacks it. A load tries the given
 * path first. If that fails and safe is true, it tries each path from SafeIO.FindSafePaths and
 * returns the first root that parses. If every path fails, it returns null when the first error
 * was a missing file or bad XML, and rethrows that error otherwise. A save wraps the element in a
 * UTF-8 document, under a root named "XmlFile" unless another name is given, and writes it either
 * directly or through SafeIO.SaveFile.
 */
using System;
using System.IO;
using System.Xml;
using System.Xml.XPath;
using System.Xml.Linq;
using Galsavel.Framework.IO;


namespace Galsavel.Framework.Xml
{
	public static class XmlFile
	{
		public static XElement LoadFromFile(string fileName, bool safe = true)
		{
			fileName = ValidateFileName(fileName);
			Exception error;

			XDocument xml;
			if ((xml = TryLoad(fileName, out error)) == null)
			{
				// Only bother with the safe paths if safe saving is enabled and the file
				// wasn't found or was invalid.
				if (safe)
				{
					// Try safe paths.
					foreach (string safePath in SafeIO.FindSafePaths(fileName))
					{
						Exception ignore;
						// Errors from the other paths are dropped; only the first attempt's error
						// decides between null and a throw.
						if ((xml = TryLoad(safePath, out ignore)) != null)
						{
							return xml.Root;
						}
					}

					// Nothing worked since we are here.
					if (error is FileNotFoundException ||
					    error is XmlException)
					{
						return null;
					}
					else
					{
						throw error;
					}
				}
				else
				{
					throw error;
				}
			}

			return xml.Root;
		}

		private static XDocument TryLoad(string fileName, out Exception error)
		{
			error = null;

			try
			{
				return XDocument.Load(fileName);
			}
			catch (Exception ex)
			{
				error = ex;
				return null;
			}
		}

		public static XDocument CreateDocument(XElement xml, string rootName = null, bool createRoot = true)
		{
			if (string.IsNullOrEmpty(rootName))
			{
				rootName = "XmlFile";
			}

			XDocument document;

			if (createRoot)
			{
				document =	new XDocument(
					new XDeclaration("1.0", "UTF-8", "yes"),
					new XElement(rootName, xml));
			}
			else
			{
				document =	new XDocument(
					new XDeclaration("1.0", "UTF-8", "yes"),
					xml);
			}
			return document;
		}

		public static void SaveToFile(string fileName, XElement xml, string rootName = null, bool safe = true, bool createRoot = true)
		{
			fileName = ValidateFileName(fileName);

			XDocument document = CreateDocument(xml, rootName, createRoot);

			if (safe)
			{
				// Setup the save stream.
				SafeSaveStream saveSream = SafeIO.SaveFile(document.Save, fileName);

				if (saveSream.Failed)
				{
					throw saveSream.Exception;
				}
			}
			else
			{
				document.Save(fileName);
			}
		}

		private static string ValidateFileName(string fileName)
		{
			// The match is case-sensitive, so "data.XML" becomes "data.XML.xml".
			if (!fileName.EndsWith(".xml"))
			{
				fileName += ".xml";
			}

			return fileName;
		}
	}
}
