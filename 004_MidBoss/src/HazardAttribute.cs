using System;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace MidBoss
{
	/// <summary>
	/// Informs other classes, notably the <code>WizardLord</code>, that a spawnable is intentionally part of an environmental hazard
	/// and therefore might count towards its hazard limits
	/// </summary>
	[AttributeUsage (AttributeTargets.Class, Inherited=false)]
	public class HazardAttribute : Attribute
	{
		/// <summary>
		/// The amount of hazard this spawnable counts for
		/// </summary>
		public readonly int Value;
		/// <summary>
		/// If set, this spawnable is considered a 'Gam Hazard', which shows a different message
		/// </summary>
		public bool Special { get; set; }
		public bool Variety { get; set; }
		public HazardAttribute(int hazard)
		{
			Value = hazard;
			Special = false;
		}
		
		public static string ExampleUsage {
			get { return "[Hazard(1, Special=true)]"; }
		}
	}
}
