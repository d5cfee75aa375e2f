/*
 * Holds a three-part major.minor.revision version as a value type that is parsed from dotted text,
 * ordered field by field and written back to text or XML. The comparison operators check Major
 * first, then Minor, then Revision. FromFile, both TryParse overloads and FromXml all go through
 * the string constructor and return Zero (0.0.0) when it throws, so a failed parse looks the same
 * as a real 0.0.0.
 */
using System;
using System.Xml.Linq;
using Galsavel.Framework;
using Galsavel.Framework.Xml;

namespace Galsavel.Framework.Networking
{
	public struct VersionInfo : IEquatable<VersionInfo>, IXSerializable<VersionInfo>
	{
		public int Major;
		public int Minor;
		public int Revision;

		//maj.min.rev
		public VersionInfo(string versionString)
		{
			var values = versionString.Split('.');
			Major = Convert.ToInt32(values[0].Trim());
			Minor = Convert.ToInt32(values[1].Trim());
			Revision = Convert.ToInt32(values[2].Trim());
		}

		public VersionInfo(int major, int minor, int revision)
		{
			Major = major;
			Minor = minor;
			Revision = revision;
		}

		//in (Major.Minor.Revision) format 
		//for example, Version 1.0.1 is (1.0.1)
		public override string ToString()
		{
			return Major.ToStringInvariant() + "." +
				Minor.ToStringInvariant() + "." +
				Revision.ToStringInvariant();
		}

		public static bool operator <(VersionInfo lhs, VersionInfo rhs)
		{
			// Revision only decides when Major and Minor tie. For example, 1.2.9 < 1.3.0 is true
			// because the majors tie and 2 < 3.
			if(lhs.Major < rhs.Major)
				return true;

			if(rhs.Major == lhs.Major)
			{
				if(lhs.Minor < rhs.Minor)
					return true;

				if(rhs.Minor == lhs.Minor && lhs.Revision < rhs.Revision)
					return true;
			}

			return false;
		}

		public static bool operator >(VersionInfo lhs, VersionInfo rhs)
		{
			if(lhs.Major > rhs.Major)
				return true;

			if(rhs.Major == lhs.Major)
			{
				if(lhs.Minor > rhs.Minor)
					return true;

				if(rhs.Minor == lhs.Minor && lhs.Revision > rhs.Revision)
					return true;
			}

			return false;
		}

		public static bool operator <=(VersionInfo lhs, VersionInfo rhs)
		{
			// A version that is equal counts as within the bound; otherwise the strict operator
			// decides.
			if(lhs == rhs)
				return true;
			return lhs < rhs;
		}

		public static bool operator >=(VersionInfo lhs, VersionInfo rhs)
		{
			if(lhs == rhs)
				return true;
			return lhs > rhs;
		}
		
		public override bool Equals(object obj)
		{
			if (obj == null)return false;
			var my = obj as VersionInfo?;
			if ((object)my == null)
				return false;
			return my.Value.Major == this.Major &&  my.Value.Minor == this.Minor && my.Value.Revision == this.Revision;
		}

		public bool Equals(VersionInfo ver)
		{
			if ((object)ver == null)
				return false;

			return ver.Major == this.Major &&  ver.Minor == this.Minor && ver.Revision == this.Revision;
		}

		public static bool operator ==(VersionInfo a, VersionInfo b)
		{
			if (System.Object.ReferenceEquals(a, b))
			{
				return true;
			}

			if (((object)a == null) || ((object)b == null))
			{
				return false;
			}

			// Return true if the fields match:
			return a.Major == b.Major && a.Minor == b.Minor && a.Revision == b.Revision;
		}

		public static bool operator !=(VersionInfo a, VersionInfo b)
		{
			return !(a == b);
		}

		public override int GetHashCode()
		{
			// Equal versions give equal hashes, but different ones can collide: 1.2.3 and 3.2.1
			// both XOR to 0.
			return Major.GetHashCode () ^ Minor.GetHashCode () ^ Revision.GetHashCode ();
		}

		public static VersionInfo FromFile(string file)
		{
			string fileData = null;
			try
			{
				// Any read or parse failure, such as a missing file, falls through to the catch
				// and yields Zero.
				using (var strReader = new System.IO.StreamReader(file))
				{
					fileData = strReader.ReadToEnd();
				}
				return new VersionInfo(fileData);
			}
			catch
			{
				return VersionInfo.Zero;
			}
		}

		public static bool TryParse(string versionStr, out VersionInfo version)
		{
			try
			{
				version = new VersionInfo(versionStr);
				return true;
			}
			catch
			{
				version = Zero;
				return false;
			}
		}

		/// <summary>
		/// Lets callers skip the out form; it returns Zero when parsing fails.
		/// </summary>
		public static VersionInfo TryParse(string versionStr)
		{
			VersionInfo info;
			TryParse(versionStr, out info);
			return info;
		}

		public static VersionInfo Zero
		{
			get{ return new VersionInfo(0,0,0); }
		}

		/// <summary>
		/// Uses only the element's text, not this instance's fields.
		/// </summary>
		public VersionInfo FromXml(XElement xml)
		{
			try
			{
				return new VersionInfo(xml.Value);
			}
			catch
			{
				return VersionInfo.Zero;
			}
		}

		public object FillFromXml(XElement xml)
		{
			return FromXml (xml);
		}

		public XElement ToXml(string name = null)
		{
			var xml = new XElement ("Version");
			xml.AddNameTo (name);

			// Writes the text in ToString form, which the string constructor reads back in
			// FromXml.
			xml.Value = ToString ();

			return xml;
		}
	}
}
