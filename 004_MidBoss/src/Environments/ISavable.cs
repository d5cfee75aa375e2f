/*
 * Contract for objects saved to and loaded from an XElement, each naming its own save file.
 */
using System.Xml.Linq;

namespace MidBoss.Environments
{
	public interface ISavable
	{
		XElement Save();
		void Load(XElement xml);
		string GetSaveFilename();
	}
}
