using System;

namespace MidBoss.Attributes
{
	/// <summary>
	/// Class-only; Inherited is left at its default of true, so subclasses report it as well.
	/// </summary>
	[AttributeUsage (AttributeTargets.Class)]
	public class MasteryAttribute : Attribute
	{
		/// <summary>
		/// The model id of the mastery in models.cnk to use for its rotationless mobile avatar
		/// </summary>
		public string Name { get; set; }
	}
}
