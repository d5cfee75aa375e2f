using System;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace MidBoss.Attributes
{
	/// <summary>
	/// A class to correlate the analogous forms of characters
	/// </summary>
	[AttributeUsage (AttributeTargets.Class, Inherited=false, AllowMultiple=false)]
	public class IsFormAttribute : Attribute
	{
		public readonly Type Type;
		/// <summary>
		/// Creates a new IsFormAttribute
		/// </summary>
		/// <param name="type">Type.</param>
		public IsFormAttribute(Type type)
		{
			Type = type;
		}
	}
}
